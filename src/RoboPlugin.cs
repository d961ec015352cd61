/*
 * Bridges to an Android plugin reached through Unity's current activity. Outgoing calls go through
 * activity.Call. The Java side calls back on its own thread into the PluginCallback proxy, which
 * forwards to the static on* handlers. These update shared state and queue the matching C# event
 * on UnityThreadRunner, so subscribers run in a later main-thread Update. Discovered names are
 * cached per identifier under a lock, and LastName reads the entry for the device last passed to
 * ConnectDevice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using AOT;

public static class RoboPlugin
{

	/// <summary>
	/// Java invokes these methods by name, so each name and signature must match the Java callback
	/// interface.
	/// </summary>
	private class PluginCallback : AndroidJavaProxy
	{
		public PluginCallback() : base("com.quarovio.plugin.PluginCallback") {}

		public void onDeviceDiscovered(string identifier, string name) { RoboPlugin.onDeviceDiscovered(identifier, name); }
		public void onServicesDiscovered() { RoboPlugin.onServicesDiscovered(); }
		public void onCharacteristicsDiscovered() { RoboPlugin.onCharacteristicsDiscovered(); }
		public void onConnectionStateChanged(int state) { RoboPlugin.onConnectionStateChanged(state); }
		public void onDataReceived(AndroidJavaObject data) { 
			// The received object's "array" field holds the bytes; the whole converted array is
			// passed on, with its length as the size.
			var array = data.Get<AndroidJavaObject>("array");
            var raw = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(array.GetRawObject());
            RoboPlugin.onDataReceived(raw, raw.Length);
		}
		public void onDataTransmitted(int counter) { RoboPlugin.onDataTransmitted(counter); }
	}
	
	
	
	/// <summary>
	/// RoboNetwork raises its connection event with these values too.
	/// </summary>
	public const int StateDisconnected = 0;
	public const int StateConnecting = 1;
	public const int StateConnected = 2;
	
	
	
	public delegate void DeviceDiscoveredEventHandler(string identifier, string name);
	public static event DeviceDiscoveredEventHandler DeviceDiscoveredEvent;

	public delegate void ServicesDiscoveredEventHandler();
	public static event ServicesDiscoveredEventHandler ServicesDiscoveredEvent;

	public delegate void CharacteristicsDiscoveredEventHandler();
	public static event CharacteristicsDiscoveredEventHandler CharacteristicsDiscoveredEvent;

	public delegate void ConnectionStateChangedEventHandler(int state);
	public static event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;

	/// <summary>
	/// SizeParamIndex = 1 ties the array's length to the size argument.
	/// </summary>
	public delegate void DataReceivedEventHandler([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]byte[] data, int size);
	public static event DataReceivedEventHandler DataReceivedEvent;

	public delegate void DataTransmittedEventHandler(int counter);
	public static event DataTransmittedEventHandler DataTransmittedEvent;
	
	
	
	private static int connectionState = StateDisconnected;
	public static int ConnectionState { get { return connectionState; }}
	
	/// <summary>
	/// Written on the callback thread and read through LastName, so every access takes the lock.
	/// </summary>
	private static Dictionary<string, string> names = new Dictionary<string, string>();

	private static AndroidJavaObject activity;
	
	/// <summary>
	/// Runs on first use of the class, on the main thread: readies the main-thread runner before any
	/// callback can arrive on the Java thread, registers the callback with the current activity and
	/// creates a helper object.
	/// </summary>
	static RoboPlugin()
	{
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(UnityThreadRunner).TypeHandle);

		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		}
		activity.Call("setCallback", new PluginCallback());

		var helper = new GameObject();
		helper.AddComponent<RoboPluginHelper>();
	}
	

	[MonoPInvokeCallback(typeof(DeviceDiscoveredEventHandler))]
	public static void onDeviceDiscovered(string identifier, string name)
	{
		lock (names)
		{
			if (!names.ContainsKey(identifier))
			{
				// Only the first name seen for an identifier is kept, and an "RW_" prefix is
				// stripped, so "RW_Alpha" is stored as "Alpha". The event below still passes the
				// raw name.
				names[identifier] = name.StartsWith("RW_") ? name.Substring(3) : name;
			}
		}

		// No command is queued when there are no subscribers at callback time.
		if (DeviceDiscoveredEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { DeviceDiscoveredEvent(identifier, name); });
        }
	}

	[MonoPInvokeCallback(typeof(ServicesDiscoveredEventHandler))]
	public static void onServicesDiscovered()
	{
		if (ServicesDiscoveredEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { ServicesDiscoveredEvent(); });
		}
	}
	
	[MonoPInvokeCallback(typeof(CharacteristicsDiscoveredEventHandler))]
	public static void onCharacteristicsDiscovered()
	{
		if (CharacteristicsDiscoveredEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { CharacteristicsDiscoveredEvent(); });
		}
	}

	[MonoPInvokeCallback(typeof(ConnectionStateChangedEventHandler))]
	public static void onConnectionStateChanged(int state)
	{
		// Stored at once, so ConnectionState shows the new value before subscribers run on a later
		// frame.
		connectionState = state;
		if (ConnectionStateChangedEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { ConnectionStateChangedEvent(state); });
		}
	}

	[MonoPInvokeCallback(typeof(DataReceivedEventHandler))]
	public static void onDataReceived(byte[] data, int size)
	{
		// Null or empty payloads are dropped before any handler sees them.
		if (data == null || size <= 0) return;
		
		// RoboInterface gets the bytes directly on the calling thread, while DataReceivedEvent
		// receives the same array later on the main thread.
		RoboInterface.ReceiveData(data, size);
		
		if (DataReceivedEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { DataReceivedEvent(data, size); });
		}
	}

	[MonoPInvokeCallback(typeof(DataTransmittedEventHandler))]
	public static void onDataTransmitted(int counter)
	{
		if (DataTransmittedEvent != null)
		{
			UnityThreadRunner.AddCommand(() => { DataTransmittedEvent(counter); });
		}
	}
	
	/// <summary>
	/// Feeds the handlers a connect and a services discovery as if from the plugin, then yields
	/// once. The queued events fire on the runner's next Update.
	/// </summary>
	public static IEnumerator ImitateConnection()
	{
		onConnectionStateChanged(StateConnected);
		onServicesDiscovered();
		yield return null;
	}
	
	
	
	public static void StartScan()
	{
		activity.Call("startScan");
	}

	public static void StopScan()
	{
		activity.Call("stopScan");
	}

	private static string lastDevice = null;
	public static string LastDevice
	{
		get { return lastDevice; }
	}
	
	public static string LastName
	{
        // Falls back to "Robo" when no device has been chosen or no name was discovered for it.
        get { lock (names) return lastDevice != null && names.ContainsKey(lastDevice) ? names[lastDevice] : "Robo"; }
		// ConnectDevice must have set lastDevice first, since Dictionary rejects a null key.
		set { lock (names) names[lastDevice] = value; }
	}
	
	public static void ConnectDevice(string identifier)
	{
		// Recorded before the Java call, so LastDevice and LastName point at this device straight
		// away.
		lastDevice = identifier;
		
		activity.Call("connectDevice", identifier);
	}

	public static void DisconnectDevice(bool notify = false)
	{
        activity.Call("disconnectDevice");
        connectionState = StateDisconnected;
        // With notify, the event runs synchronously on the caller's thread rather than through
        // UnityThreadRunner.
        if (notify && ConnectionStateChangedEvent != null)
        {
            ConnectionStateChangedEvent(StateDisconnected);
        }
	}


	public static int TransmitData(byte[] data)
	{
		// Returns whatever int the Java transmitData gives back.
		return activity.Call<int>("transmitData", data, data.Length);
	}
	
	public static string GetWiFiSSID()
	{
		return activity.Call<string>("getWiFiSSID");
	}
	

	public static byte[] CompressAudio(float[] input)
	{
		// The result's "array" field is converted to a managed byte array, the same way as in
		// onDataReceived.
		var output = activity.Call<AndroidJavaObject>("compressAudio", input);
		AndroidJavaObject array = output.Get<AndroidJavaObject>("array"); 
		byte[] data = AndroidJNIHelper.ConvertFromJNIArray<byte[]>(array.GetRawObject());
		return data;

	}
	
	public static void EnableLongMessage()
	{
		activity.Call("enableLongMessage");
	}
	
	public static bool CanConnectToWiFi()
	{
		// Always reports true, whatever the device.
		return true;
	}
	
	public static void ConnectToWiFi(string ssid)
	{
		activity.Call("connectToWiFi", ssid);
	}
	
	public static void OpenWiFiSettings()
	{
		activity.Call("openWiFiSettings");
	}
	
	public static void KillPlugin()
	{
		
	}

}
