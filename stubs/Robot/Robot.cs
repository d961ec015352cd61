// Stand-in for the robot (a device, plain: it lets the project's code run): its state, the frames it receives and its answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// The robot. It reads the app's frames ([command byte][body length][body], split or joined in
/// any way), keeps every frame it received, and answers from its state through a handler table
/// (command byte to handler).
///
/// Feature files (Robot.Sounds.cs, ...) are further parts of this class. Each marks one method
/// [Feature]: that method runs when the robot is made and on every Reset; it sets the feature's
/// state to its defaults and registers the feature's handlers with On(...). (A plain Action means
/// the project's own Action class here: write System.Action.)
///
/// Settings for the example, read by FromEnvironment (environment variables):
///   ROBO_NAME      the robot's name (default "Rex")
///   ROBO_FIRMWARE  its firmware version (default "2.3.0")
///   ROBO_BATTERY   its battery capacity in percent (default 80)
///   ROBO_CONFIG    its 8 config bytes (its modules) as 16 hex digits, byte 0 first
///                  (default "FF7F030000000000": every module of a basic kit)
/// </summary>
public partial class Robot
{
	[AttributeUsage(AttributeTargets.Method)]
	protected class FeatureAttribute : Attribute
	{
	}

	/// <summary>
	/// A frame the robot received.
	/// </summary>
	public class Frame
	{
		public readonly byte Command;
		public readonly byte[] Body;

		public Frame(byte command, byte[] body)
		{
			Command = command;
			Body = body;
		}
	}

	public const string DefaultName = "Rex";
	public const string DefaultFirmware = "2.3.0";
	public const byte DefaultBattery = 80;
	public const string DefaultConfig = "FF7F030000000000";
	public const byte DefaultLoudness = 50;

	private static readonly MethodInfo[] features = typeof(Robot)
		.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
		.Where(m => m.IsDefined(typeof(FeatureAttribute), false))
		.OrderBy(m => m.Name)
		.ToArray();

	private readonly object sync = new object();
	private readonly string initialName;
	private readonly List<Frame> frames = new List<Frame>();
	private readonly List<byte> input = new List<byte>();
	private readonly Dictionary<byte, Action<byte[]>> handlers = new Dictionary<byte, Action<byte[]>>();

	public Robot(string name = DefaultName)
	{
		initialName = name;
		Reset();
	}

	/// <summary>
	/// The Bluetooth identifier; the plugin gives one when the robot is added, unless it has one.
	/// </summary>
	public string Id { get; set; }

	public string Name { get; set; }
	public string FirmwareVersion { get; set; }
	/// <summary>Capacity in percent.</summary>
	public byte Battery { get; set; }
	/// <summary>2 or 3: on power.</summary>
	public byte BatteryMode { get; set; }
	/// <summary>8 bytes, one bit per module (RoboInterface.configInt).</summary>
	public byte[] Config { get; set; }
	public byte Loudness { get; set; }

	/// <summary>In range of the phone (see Drop and ComeBack).</summary>
	public bool Visible { get; private set; }

	public RobotPlugin Plugin { get; internal set; }

	public bool Connected
	{
		get { return Plugin != null && Plugin.Connected == this; }
	}

	/// <summary>
	/// Makes a robot from the settings (see the class comment).
	/// </summary>
	public static Robot FromEnvironment()
	{
		var robot = new Robot(Setting("ROBO_NAME", DefaultName));
		robot.FirmwareVersion = Setting("ROBO_FIRMWARE", DefaultFirmware);
		robot.Battery = byte.Parse(Setting("ROBO_BATTERY", DefaultBattery.ToString()), CultureInfo.InvariantCulture);
		robot.Config = ParseConfig(Setting("ROBO_CONFIG", DefaultConfig));
		return robot;
	}

	private static string Setting(string name, string fallback)
	{
		string value = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(value) ? fallback : value;
	}

	private static byte[] ParseConfig(string hex)
	{
		if (hex.Length != 16)
		{
			throw new FormatException("ROBO_CONFIG needs 16 hex digits: " + hex);
		}
		var config = new byte[8];
		for (int i = 0; i < 8; i++)
		{
			config[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
		return config;
	}

	/// <summary>
	/// Back to the defaults: state, handlers, visible; the received frames are forgotten. It
	/// connects nothing.
	/// </summary>
	public void Reset()
	{
		lock (sync)
		{
			frames.Clear();
			input.Clear();
			handlers.Clear();
			Name = initialName;
			FirmwareVersion = DefaultFirmware;
			Battery = DefaultBattery;
			BatteryMode = 0;
			Config = ParseConfig(DefaultConfig);
			Loudness = DefaultLoudness;
			Visible = true;
			SetUpCore();
			foreach (MethodInfo feature in features)
			{
				feature.Invoke(this, null);
			}
		}
	}

	private void SetUpCore()
	{
		On(Commands.RoboGui.SET_ROBO_NAME, body => Name = Encoding.ASCII.GetString(body));
		On(Commands.RoboCommand.FIRMWARE_VERSION_REQUEST, body =>
			Send(Commands.RoboCommand.FIRMWARE_VERSION, Encoding.ASCII.GetBytes(FirmwareVersion)));
		On(Commands.RoboCommand.BATTERY_REQUEST, body =>
			Send(Commands.RoboCommand.BATTERY, Battery, BatteryMode));
		On(Commands.RoboCommand.CONFIG_REQUEST, body =>
			Send(Commands.RoboCommand.ROBO_CONFIG, (byte[])Config.Clone()));
		// [1, v] sets the loudness, [0] asks for it; both are answered with the loudness.
		On(Commands.RoboCommand.LONGSENSORMODE, body =>
		{
			if (body.Length >= 2 && body[0] == 1)
			{
				Loudness = body[1];
			}
			Send(Commands.RoboCommand.LONGSENSORMODE, Loudness);
		});
	}

	// The handler table: the handler gets the frame's body.

	public void On(byte command, Action<byte[]> handler)
	{
		lock (sync)
		{
			handlers[command] = handler;
		}
	}

	public void On(Commands.RoboCommand command, Action<byte[]> handler) { On((byte)command, handler); }
	public void On(Commands.RoboGui command, Action<byte[]> handler) { On((byte)command, handler); }
	public void On(Commands.Robo_1_1_Command command, Action<byte[]> handler) { On((byte)command, handler); }

	/// <summary>
	/// Bytes from the app. Complete frames are kept and handled in order; a partial frame waits
	/// for the rest.
	/// </summary>
	public void Receive(byte[] data, int length)
	{
		lock (sync)
		{
			input.AddRange(data.Take(length));
			while (input.Count >= 2 && input.Count >= 2 + input[1])
			{
				byte command = input[0];
				byte[] body = input.Skip(2).Take(input[1]).ToArray();
				input.RemoveRange(0, 2 + body.Length);
				frames.Add(new Frame(command, body));

				Action<byte[]> handler;
				if (handlers.TryGetValue(command, out handler))
				{
					try
					{
						handler(body);
					}
					catch (Exception e)
					{
						Debug.Log("Robot: exception handling command " + command.ToString("X2") + ": " + e);
					}
				}
			}
		}
	}

	internal void ClearInput()
	{
		lock (sync)
		{
			input.Clear();
		}
	}

	/// <summary>
	/// Every frame received, in order.
	/// </summary>
	public IList<Frame> Frames
	{
		get { lock (sync) return frames.ToList(); }
	}

	/// <summary>
	/// The bodies of the frames received with that command, in order.
	/// </summary>
	public IList<byte[]> Received(byte command)
	{
		lock (sync)
		{
			return frames.Where(f => f.Command == command).Select(f => f.Body).ToList();
		}
	}

	public IList<byte[]> Received(Commands.RoboCommand command) { return Received((byte)command); }
	public IList<byte[]> Received(Commands.RoboGui command) { return Received((byte)command); }
	public IList<byte[]> Received(Commands.Robo_1_1_Command command) { return Received((byte)command); }

	/// <summary>
	/// Sends a report to the app: over its network connection while one is open (Robot.Network.cs), else if this robot is connected (else it is lost).
	/// </summary>
	public void Send(byte command, params byte[] body)
	{
		if (body.Length > 255)
		{
			throw new ArgumentException("A body holds at most 255 bytes", "body");
		}
		var frame = new byte[2 + body.Length];
		frame[0] = command;
		frame[1] = (byte)body.Length;
		body.CopyTo(frame, 2);
		if (!SendOverNetwork(frame) && Plugin != null)
		{
			Plugin.Deliver(this, frame);
		}
	}

	public void Send(Commands.RoboCommand command, params byte[] body) { Send((byte)command, body); }

	/// <summary>
	/// The robot goes out of range: a connection to it drops (state 0) and scans no longer see it.
	/// </summary>
	public void Drop()
	{
		Visible = false;
		if (Plugin != null)
		{
			Plugin.Dropped(this);
		}
	}

	/// <summary>
	/// The robot is in range again: scans see it.
	/// </summary>
	public void ComeBack()
	{
		Visible = true;
		if (Plugin != null)
		{
			Plugin.ReportIfScanning(Id);
		}
	}
}
