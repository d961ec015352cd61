// Stand-in for the robot (a device, plain): its program part. It runs the app's program steps: PROGRAM_START,
// the Robo_1_1 actions (answered with ACTION_RESPONSE once played) and triggers (armed, answered once a reading meets their
// condition), and answers the sensor requests from settable readings.
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Robot
{
	/// <summary>
	/// A trigger the app armed: its command, id, module index, condition and value.
	/// </summary>
	public class ArmedTrigger
	{
		public byte Command;
		public byte Id;
		public byte Index;
		public byte Condition;
		public int Value;
	}

	private readonly List<ArmedTrigger> armed = new List<ArmedTrigger>();
	private ushort lightLevel;
	private byte soundLevel;
	private uint distance;
	private bool motion;
	private bool onLine;
	private bool putDown;
	private bool pickUp;
	private bool movement;

	/// <summary>Seconds (engine time) the robot takes to play an action, such as a drive or a sound.</summary>
	public const float PlaySeconds = 0.5f;

	/// <summary>The raw light reading (LIGHT_LEVEL); the app's 50 % is 1831.</summary>
	public ushort LightLevel { get { return lightLevel; } set { lock (sync) { lightLevel = value; CheckTriggers(); } } }

	/// <summary>The sound reading (SOUND_LEVEL).</summary>
	public byte SoundLevel { get { return soundLevel; } set { lock (sync) { soundLevel = value; CheckTriggers(); } } }

	/// <summary>The ultrasonic distance in cm (ULTRASONIC).</summary>
	public uint Distance { get { return distance; } set { lock (sync) { distance = value; CheckTriggers(); } } }

	/// <summary>The motion sensor (MOTION_DETECTOR).</summary>
	public bool Motion { get { return motion; } set { lock (sync) { motion = value; CheckTriggers(); } } }

	/// <summary>
	/// The line tracker sees the line (LINETRACKER); a change answers the rising (seen) or falling trigger.
	/// </summary>
	public bool OnLine
	{
		get { return onLine; }
		set
		{
			lock (sync)
			{
				if (onLine == value) return;
				onLine = value;
				Answer(t => t.Command == (byte)Commands.Robo_1_1_Command.T_LINETRACKER && t.Condition == (value ? 1 : 0));
			}
		}
	}

	/// <summary>The accelerometer's flags (ACCELERATION; triggers 0 put down, 1 pick up, 2 movement).</summary>
	public void SetAccelerometer(bool putDown, bool pickUp, bool movement)
	{
		lock (sync)
		{
			this.putDown = putDown;
			this.pickUp = pickUp;
			this.movement = movement;
			CheckTriggers();
		}
	}

	/// <summary>
	/// The robot's button is clicked (pressed and released) that many times: it answers the armed button
	/// triggers of that button for press (0), release (255) or that number of clicks.
	/// </summary>
	public void PressButton(int index, int clicks = 1)
	{
		lock (sync)
		{
			Answer(t => t.Command == (byte)Commands.Robo_1_1_Command.T_BUTTON && t.Index == index
				&& (t.Condition == 0 || t.Condition == 255 || t.Condition == clicks));
		}
	}

	[Feature]
	private void SetUpProgram()
	{
		armed.Clear();
		lightLevel = 0;
		soundLevel = 0;
		distance = 100;
		motion = false;
		onLine = false;
		putDown = pickUp = movement = false;

		// A new program step starts with PROGRAM_START 0: the armed triggers are dropped.
		On(Commands.RoboCommand.PROGRAM_START, body =>
		{
			armed.Clear();
		});
		foreach (Commands.Robo_1_1_Command action in new[] {
			Commands.Robo_1_1_Command.MOTOR, Commands.Robo_1_1_Command.DRIVE, Commands.Robo_1_1_Command.SERVO,
			Commands.Robo_1_1_Command.LED, Commands.Robo_1_1_Command.LED_SCREEN, Commands.Robo_1_1_Command.SOUND,
			Commands.Robo_1_1_Command.RECORDED_SOUND, Commands.Robo_1_1_Command.LED_SCREEN_TEXT1,
			Commands.Robo_1_1_Command.LINETRACKER })
		{
			On(action, body => After(PlaySeconds, () => Send(Commands.RoboCommand.ACTION_RESPONSE, body[0], 1)));
		}
		// Triggers: [id, index, condition, value...] (the light value is 16 bits, low byte first).
		On(Commands.Robo_1_1_Command.T_BUTTON, body => Arm(Commands.Robo_1_1_Command.T_BUTTON, body, 0));
		On(Commands.Robo_1_1_Command.T_LIGHT, body => Arm(Commands.Robo_1_1_Command.T_LIGHT, body, body[3] | body[4] << 8));
		On(Commands.Robo_1_1_Command.T_PROXIMITY, body => Arm(Commands.Robo_1_1_Command.T_PROXIMITY, body, body[3]));
		On(Commands.Robo_1_1_Command.T_SOUND, body => Arm(Commands.Robo_1_1_Command.T_SOUND, body, body[3]));
		On(Commands.Robo_1_1_Command.T_MOTION, body => Arm(Commands.Robo_1_1_Command.T_MOTION, body, 0));
		On(Commands.Robo_1_1_Command.T_LINETRACKER, body => Arm(Commands.Robo_1_1_Command.T_LINETRACKER, body, 0));
		On(Commands.Robo_1_1_Command.T_ACCELEROMETER, body => Arm(Commands.Robo_1_1_Command.T_ACCELEROMETER, body, 0));

		// Sensor requests carry the module index, which the report repeats.
		On(Commands.RoboCommand.LIGHT_REQUEST, body =>
			Send(Commands.RoboCommand.LIGHT_LEVEL, (byte)lightLevel, (byte)(lightLevel >> 8), body[0]));
		On(Commands.RoboCommand.SOUND_REQUEST, body => Send(Commands.RoboCommand.SOUND_LEVEL, soundLevel, body[0]));
		On(Commands.RoboCommand.ULTRASONIC_REQUEST, body =>
		{
			byte[] report = new byte[5];
			BitConverter.GetBytes(distance).CopyTo(report, 0);
			report[4] = body[0];
			Send(Commands.RoboCommand.ULTRASONIC, report);
		});
		On(Commands.RoboCommand.MOTION_REQUEST, body => Send(Commands.RoboCommand.MOTION_DETECTOR, (byte)(motion ? 1 : 0), body[0]));
		On(Commands.RoboCommand.BUTTON_REQUEST, body => Send(Commands.RoboCommand.BUTTON, 0, body[0]));
		On(Commands.RoboCommand.LINETRACKER_REQUEST, body =>
		{
			ushort level = (ushort)(onLine ? 900 : 100);
			byte seen = (byte)(onLine ? 1 : 0);
			Send(Commands.RoboCommand.LINETRACKER, (byte)level, (byte)(level >> 8), (byte)level, (byte)(level >> 8),
				(byte)level, (byte)(level >> 8), body[0], seen, seen, seen);
		});
		On(Commands.RoboCommand.ACCELERATION_REQUEST, body => Send(Commands.RoboCommand.ACCELERATION,
			(byte)(putDown ? 1 : 0), (byte)(pickUp ? 1 : 0), (byte)(movement ? 1 : 0), body[0]));
	}

	private void Arm(Commands.Robo_1_1_Command command, byte[] body, int value)
	{
		armed.RemoveAll(t => t.Id == body[0]);
		armed.Add(new ArmedTrigger { Command = (byte)command, Id = body[0], Index = body[1], Condition = body[2], Value = value });
		CheckTriggers();
	}

	/// <summary>
	/// Answers every armed level trigger whose reading meets its condition (0 less, 1 more).
	/// </summary>
	private void CheckTriggers()
	{
		Answer(t =>
		{
			switch ((Commands.Robo_1_1_Command)t.Command)
			{
				case Commands.Robo_1_1_Command.T_LIGHT: return Compare(t, lightLevel);
				case Commands.Robo_1_1_Command.T_PROXIMITY: return Compare(t, distance);
				case Commands.Robo_1_1_Command.T_SOUND: return Compare(t, soundLevel);
				case Commands.Robo_1_1_Command.T_MOTION: return motion == (t.Condition != 0);
				case Commands.Robo_1_1_Command.T_ACCELEROMETER:
					return t.Condition == 0 ? putDown : t.Condition == 1 ? pickUp : t.Condition == 2 && movement;
				default: return false;
			}
		});
	}

	private static bool Compare(ArmedTrigger t, long reading)
	{
		return t.Condition == 0 ? reading < t.Value : reading > t.Value;
	}

	/// <summary>
	/// Answers the armed triggers that match with ACTION_RESPONSE(id, 1); each is answered once.
	/// </summary>
	private void Answer(Func<ArmedTrigger, bool> met)
	{
		foreach (ArmedTrigger t in armed.Where(met).ToList())
		{
			armed.Remove(t);
			Send(Commands.RoboCommand.ACTION_RESPONSE, t.Id, 1);
		}
	}
}
