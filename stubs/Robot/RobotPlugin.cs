// Stand-in for the phone's Bluetooth plugin (a device, plain: it lets the project's code run): the activity that RoboPlugin calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The plugin activity. RoboPlugin calls its Java methods by name (setCallback, startScan, ...); it
/// answers through the callback proxy from one delivery thread, in order, as a phone does.
/// Robots are reported to scans as "RW_" + name; other devices keep their own names.
/// </summary>
public class RobotPlugin : AndroidJavaObject
{
	/// <summary>
	/// The wrapper of a Java byte array that the plugin hands out (onDataReceived, compressAudio).
	/// </summary>
	private class JavaData : AndroidJavaObject
	{
		public AndroidJavaObject array;

		public JavaData(byte[] bytes)
		{
			array = new AndroidJavaByteArray(bytes);
		}
	}

	private class Device
	{
		public string Id;
		public string Name;
		public Robot Robot;

		public string Advertised { get { return Robot != null ? "RW_" + Robot.Name : Name; } }
		public bool Visible { get { return Robot == null || Robot.Visible; } }
	}

	/// <summary>
	/// While scanning, the visible devices are reported again every second of engine time.
	/// </summary>
	private const float ScanInterval = 1f;

	private static RobotPlugin installed;
	private static readonly object installLock = new object();

	private readonly object sync = new object();
	private readonly List<Device> devices = new List<Device>();
	// System.Action: the project has a class of its own named Action.
	private readonly BlockingCollection<System.Action> jobs = new BlockingCollection<System.Action>();
	private AndroidJavaProxy callback;
	private Robot connected;
	private bool scanning;
	private float lastScan;
	private int generation;
	private int counter;
	private int nextId;

	/// <summary>
	/// Creates the plugin once per process, hands it out as the Unity player's current activity
	/// and returns it. Engine.Reset also resets it.
	/// </summary>
	public static RobotPlugin Install()
	{
		lock (installLock)
		{
			if (installed == null)
			{
				installed = new RobotPlugin();
				Engine.Resetting += installed.Reset;
			}
			AndroidJavaClass.CurrentActivity = installed;
			return installed;
		}
	}

	private RobotPlugin()
	{
		var thread = new Thread(DeliveryLoop);
		thread.Name = "Robot plugin callbacks";
		thread.IsBackground = true;
		thread.Start();
		Engine.AddUpdater(Rescan);
	}

	public Robot Connected { get { return connected; } }

	/// <summary>
	/// The name of the access point the phone is joined to (null: none).
	/// </summary>
	public string WiFiSSID { get; set; }

	/// <summary>
	/// How many times the phone's Wi-Fi settings were opened.
	/// </summary>
	public int WiFiSettingsOpened { get; private set; }

	/// <summary>
	/// Adds a robot in range of the phone; it gets an identifier unless it has one.
	/// </summary>
	public Robot AddRobot(Robot robot)
	{
		lock (sync)
		{
			if (robot.Id == null)
			{
				robot.Id = NextId();
			}
			robot.Plugin = this;
			devices.Add(new Device { Id = robot.Id, Robot = robot });
		}
		ReportIfScanning(robot.Id);
		return robot;
	}

	public Robot AddRobot(string name)
	{
		return AddRobot(new Robot(name));
	}

	/// <summary>
	/// Adds another device in range (not a robot: a plain or an empty name) and returns its identifier.
	/// </summary>
	public string AddDevice(string name)
	{
		string id;
		lock (sync)
		{
			id = NextId();
			devices.Add(new Device { Id = id, Name = name });
		}
		ReportIfScanning(id);
		return id;
	}

	/// <summary>
	/// For tests: drops the connection without a callback, stops scanning, discards the callbacks
	/// not yet delivered, forgets every device and robot (each robot is reset) and the phone's
	/// Wi-Fi. The callback proxy stays: RoboPlugin sets it once per process.
	/// </summary>
	public void Reset()
	{
		List<Device> old;
		lock (sync)
		{
			Interlocked.Increment(ref generation);
			connected = null;
			scanning = false;
			old = devices.ToList();
			devices.Clear();
		}
		foreach (Device device in old)
		{
			if (device.Robot != null)
			{
				device.Robot.Plugin = null;
				device.Robot.Reset();
			}
		}
		WiFiSSID = null;
		WiFiSettingsOpened = 0;
	}

	// The Java methods that RoboPlugin calls.

	public void setCallback(AndroidJavaProxy proxy)
	{
		callback = proxy;
	}

	public void startScan()
	{
		scanning = true;
		lastScan = Time.time;
		Report(null);
	}

	public void stopScan()
	{
		scanning = false;
	}

	/// <summary>
	/// A visible robot connects: state 1, state 2, services, characteristics. Anything else fails: state 0.
	/// </summary>
	public void connectDevice(string identifier)
	{
		Robot robot;
		lock (sync)
		{
			Device device = devices.FirstOrDefault(d => d.Id == identifier && d.Robot != null && d.Visible);
			robot = device != null ? device.Robot : null;
			connected = robot;
		}
		if (robot == null)
		{
			Callback("onConnectionStateChanged", 0);
			return;
		}
		robot.ClearInput();
		Callback("onConnectionStateChanged", 1);
		Callback("onConnectionStateChanged", 2);
		Callback("onServicesDiscovered");
		Callback("onCharacteristicsDiscovered");
	}

	public void disconnectDevice()
	{
		connected = null;
	}

	/// <summary>
	/// Hands the frame to the connected robot and returns the transmission's number, which
	/// onDataTransmitted confirms. Without a connection the frame is lost and 0 is returned.
	/// </summary>
	public int transmitData(byte[] data, int length)
	{
		Robot robot = connected;
		if (robot == null)
		{
			return 0;
		}
		int number = Interlocked.Increment(ref counter);
		Callback("onDataTransmitted", number);
		robot.Receive(data, length);
		return number;
	}

	public string getWiFiSSID()
	{
		return WiFiSSID;
	}

	/// <summary>
	/// The phone's audio encoder is not rebuilt: the samples come back as 16-bit little-endian PCM.
	/// </summary>
	public AndroidJavaObject compressAudio(float[] samples)
	{
		var bytes = new byte[samples.Length * 2];
		for (int i = 0; i < samples.Length; i++)
		{
			short value = (short)(Math.Max(-1f, Math.Min(1f, samples[i])) * short.MaxValue);
			bytes[2 * i] = (byte)value;
			bytes[2 * i + 1] = (byte)(value >> 8);
		}
		return new JavaData(bytes);
	}

	// Long messages need nothing of the robot stand-in.
	public void enableLongMessage()
	{
	}

	/// <summary>
	/// The phone joins that access point.
	/// </summary>
	public void connectToWiFi(string ssid)
	{
		WiFiSSID = ssid;
	}

	public void openWiFiSettings()
	{
		WiFiSettingsOpened++;
	}

	// Called by the robot.

	/// <summary>
	/// Hands a frame from the robot to the app, if that robot is connected.
	/// </summary>
	internal void Deliver(Robot robot, byte[] frame)
	{
		if (connected != robot)
		{
			return;
		}
		Callback("onDataReceived", new JavaData(frame));
	}

	internal void Dropped(Robot robot)
	{
		bool was;
		lock (sync)
		{
			was = connected == robot;
			if (was)
			{
				connected = null;
			}
		}
		if (was)
		{
			Callback("onConnectionStateChanged", 0);
		}
	}

	internal void ReportIfScanning(string id)
	{
		if (scanning)
		{
			Report(id);
		}
	}

	// Delivery.

	private string NextId()
	{
		nextId++;
		return "00:00:00:00:" + (nextId >> 8).ToString("X2") + ":" + (nextId & 0xFF).ToString("X2");
	}

	/// <summary>
	/// Reports the visible devices (or only the one with that identifier) as they are now.
	/// </summary>
	private void Report(string id)
	{
		List<KeyValuePair<string, string>> seen;
		lock (sync)
		{
			seen = devices.Where(d => d.Visible && (id == null || d.Id == id))
				.Select(d => new KeyValuePair<string, string>(d.Id, d.Advertised)).ToList();
		}
		foreach (var device in seen)
		{
			Callback("onDeviceDiscovered", device.Key, device.Value);
		}
	}

	/// <summary>
	/// An engine updater: repeats the scan report while scanning, as a phone keeps seeing the
	/// devices advertise.
	/// </summary>
	private void Rescan()
	{
		if (scanning && (Time.time - lastScan >= ScanInterval || Time.time < lastScan))
		{
			lastScan = Time.time;
			Report(null);
		}
	}

	/// <summary>
	/// Queues a call of the proxy's method; Reset discards the calls not yet made.
	/// </summary>
	private void Callback(string method, params object[] args)
	{
		int posted = Volatile.Read(ref generation);
		jobs.Add(() =>
		{
			AndroidJavaProxy proxy = callback;
			if (proxy != null && posted == Volatile.Read(ref generation))
			{
				proxy.Invoke(method, args);
			}
		});
	}

	private void DeliveryLoop()
	{
		foreach (System.Action job in jobs.GetConsumingEnumerable())
		{
			try
			{
				job();
			}
			catch (Exception e)
			{
				Debug.Log("Robot plugin: exception in a callback: " + e);
			}
		}
	}
}
