/*
 * Opens a single-peer host on Unity's low-level NetworkTransport with one reliable channel, and
 * polls it once per frame in Update. Received data goes to RoboInterface.ReceiveData. Connect and
 * disconnect events set the static link and raise ConnectionStateChangedEvent with RoboPlugin's
 * state constants. Broadcast events report each new sender address once through
 * DeviceDiscoveredEvent. Start assigns hostId and channelId, so it must run before StartScan,
 * Connect or Send.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class RoboNetwork : MonoBehaviour
{
	private const int Port = 32123;
	private const int BroadcastKey = 0;
	private const int BroadcastVersion = 1;
	private const int BroadcastSubVersion = 0;
		
	
	private int hostId;
	private int channelId;
	private int connectionId;

	
	public delegate void ConnectionStateChangedEventHandler(int state);
	public event ConnectionStateChangedEventHandler ConnectionStateChangedEvent;

	public delegate void DeviceDiscoveredEventHandler(string address, int port, string name);
	public event DeviceDiscoveredEventHandler DeviceDiscoveredEvent;
	
	private Dictionary<string, int> devices = new Dictionary<string, int>();
	
	// The connected link, through which RoboInterface sends its frames; null while none is connected.
	public static RoboNetwork link;
	
	
	
	void Start() 
	{
		NetworkTransport.Init();
		ConnectionConfig config = new ConnectionConfig();
		channelId = config.AddChannel(QosType.Reliable);
		// Allowing at most one connection means this host serves one peer at a time.
		HostTopology topology = new HostTopology(config, 1);
		hostId = NetworkTransport.AddHost(topology, Port);
		
		// Keeps the host and the static link alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
	
	void Update()
	{
		int connection, channel;
		
		// The event payload is read into this buffer, and count tells how many bytes of it are
		// filled.
		byte[] buffer = new byte[1024];
		int count;
		byte error;
		
		// Only one event is taken per call, so a burst of events is handled over several frames.
		switch (NetworkTransport.ReceiveFromHost(hostId, out connection, out channel, buffer, buffer.Length, out count, out error))
		{
			case NetworkEventType.Nothing:
				break;
			case NetworkEventType.DataEvent:
				RoboInterface.ReceiveData(buffer, count);
				Debug.Log("DataEvent");
				break;
			case NetworkEventType.ConnectEvent:
				Debug.Log("ConnectEvent");
				link = this;
				ConnectionStateChangedEvent(RoboPlugin.StateConnected);
				break;
			case NetworkEventType.DisconnectEvent:
				Debug.Log("DisconnectEvent");
				link = null;
				ConnectionStateChangedEvent(RoboPlugin.StateDisconnected);
				break;
			case NetworkEventType.BroadcastEvent:
				// The broadcast payload reuses the buffer and is decoded below as UTF-8 for the
				// device name.
				NetworkTransport.GetBroadcastConnectionMessage(hostId, buffer, buffer.Length, out count, out error);
				string address; int port;
				NetworkTransport.GetBroadcastConnectionInfo(hostId, out address, out port, out error);
				
				// A repeat broadcast from a known address is ignored until StartScan clears the
				// dictionary.
				if (!devices.ContainsKey(address))
				{
					devices.Add(address, port);
					DeviceDiscoveredEvent(address, port, Encoding.UTF8.GetString(buffer, 0, count));
					Debug.Log(address + " " + port + " " + Encoding.UTF8.GetString(buffer, 0, count));
				}


				break;
		}
	}
	
	public void StartScan()
	{
		devices.Clear();
		byte error;
		// Setting the credentials lets this host receive broadcasts sent with the matching key,
		// version and subversion.
		NetworkTransport.SetBroadcastCredentials(hostId, BroadcastKey, BroadcastVersion, BroadcastSubVersion, out error);
		Debug.Log ("network scan started");
	}
	
	public void StopScan()
	{
		NetworkTransport.StopBroadcastDiscovery();
		Debug.Log ("network scan stoped");
	}
	
	public void Connect(string address, int port)
	{
		byte error;
		// The returned connectionId is kept so that Send targets this peer.
		connectionId = NetworkTransport.Connect(hostId, address, port, 0, out error);
	}
	
	public void Send(byte[] data)
	{
		byte error;
		// Sends on the reliable channel to the connection stored by the last Connect.
		NetworkTransport.Send(hostId, connectionId, channelId, data, data.Length, out error);
	}
}
