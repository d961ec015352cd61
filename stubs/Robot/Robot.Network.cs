// Stand-in for the robot (a device, plain: it lets the project's code run): its endpoint on the local
// network, which the app reaches through NetworkTransport (RoboNetwork).
//
// One endpoint per process: a UDP socket on 127.0.0.1 at the port ROBO_NETWORK_PORT names, or at a free
// port that it then puts in ROBO_NETWORK_PORT. It speaks NetworkTransport's wire format (see the top of
// stubs/UnityEngine/Networking.cs) and answers for the robot made or reset last. It accepts one
// connection (a new one replaces it); the frames received over it go through the robot's Receive, as
// those from the plugin do, and while it is open the robot's reports go over it instead of Bluetooth.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public partial class Robot
{
	/// <summary>The port of RoboNetwork's host, where broadcasts go (RoboNetwork.Port).</summary>
	public const int AppNetworkPort = 32123;

	// The broadcast credentials that RoboNetwork.StartScan listens for (key, version, subversion).
	private const int BroadcastKey = 0;
	private const int BroadcastVersion = 1;
	private const int BroadcastSubVersion = 0;

	private static readonly object networkLock = new object();
	private static UdpClient networkSocket;
	private static Robot networkRobot;
	private static IPEndPoint networkPeer;

	/// <summary>The endpoint's port on 127.0.0.1.</summary>
	public static int NetworkPort { get; private set; }

	/// <summary>The app holds a network connection to this robot.</summary>
	public bool NetworkConnected
	{
		get { lock (networkLock) return networkRobot == this && networkPeer != null; }
	}

	[Feature]
	private void SetUpNetwork()
	{
		lock (networkLock)
		{
			networkRobot = this;
			networkPeer = null;
		}
		StartNetwork();
	}

	/// <summary>
	/// Broadcasts the robot's name (UTF-8) with RoboNetwork's credentials from the endpoint to that port
	/// of 127.0.0.1, so the sender's address and port are where the app connects.
	/// </summary>
	public void Broadcast(int port = AppNetworkPort)
	{
		byte[] name = Encoding.UTF8.GetBytes(Name);
		byte[] packet = new[] { (byte)4 }
			.Concat(BitConverter.GetBytes(BroadcastKey))
			.Concat(BitConverter.GetBytes(BroadcastVersion))
			.Concat(BitConverter.GetBytes(BroadcastSubVersion))
			.Concat(name).ToArray();
		SendPacket(new IPEndPoint(IPAddress.Loopback, port), packet);
	}

	/// <summary>
	/// The robot closes the network connection: the app gets a DisconnectEvent.
	/// </summary>
	public void CloseNetworkConnection()
	{
		IPEndPoint peer;
		lock (networkLock)
		{
			if (networkRobot != this || networkPeer == null)
			{
				return;
			}
			peer = networkPeer;
			networkPeer = null;
		}
		SendPacket(peer, new byte[] { 3 });
	}

	/// <summary>
	/// Sends a frame over the open network connection (data on channel 0); false if none is open.
	/// </summary>
	private bool SendOverNetwork(byte[] frame)
	{
		IPEndPoint peer;
		lock (networkLock)
		{
			peer = networkRobot == this ? networkPeer : null;
		}
		if (peer == null)
		{
			return false;
		}
		SendPacket(peer, new byte[] { 2, 0 }.Concat(frame).ToArray());
		return true;
	}

	private static void SendPacket(IPEndPoint to, byte[] packet)
	{
		try
		{
			networkSocket.Send(packet, packet.Length, to);
		}
		catch (SocketException e)
		{
			Debug.Log("Robot network endpoint: send to " + to + " failed: " + e.Message);
		}
	}

	private static void StartNetwork()
	{
		lock (networkLock)
		{
			if (networkSocket != null)
			{
				return;
			}
			string setting = Environment.GetEnvironmentVariable("ROBO_NETWORK_PORT");
			int port = string.IsNullOrEmpty(setting) ? 0 : int.Parse(setting, CultureInfo.InvariantCulture);
			networkSocket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			NetworkPort = ((IPEndPoint)networkSocket.Client.LocalEndPoint).Port;
			Environment.SetEnvironmentVariable("ROBO_NETWORK_PORT", NetworkPort.ToString(CultureInfo.InvariantCulture));
			var thread = new Thread(ServeNetwork);
			thread.Name = "Robot network endpoint";
			thread.IsBackground = true;
			thread.Start();
		}
	}

	/// <summary>
	/// [1][0] connect: accepted with [1][1]; [2][channel][bytes] data: to the robot; [3] disconnect.
	/// Datagrams from anyone but the connected app are dropped, except connect requests.
	/// </summary>
	private static void ServeNetwork()
	{
		while (true)
		{
			IPEndPoint from = null;
			byte[] packet;
			try
			{
				packet = networkSocket.Receive(ref from);
			}
			catch (SocketException)
			{
				continue;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			Robot robot;
			bool connected;
			lock (networkLock)
			{
				robot = networkRobot;
				connected = from.Equals(networkPeer);
				if (packet.Length >= 2 && packet[0] == 1 && packet[1] == 0)
				{
					networkPeer = from;
				}
				else if (packet.Length >= 1 && packet[0] == 3 && connected)
				{
					networkPeer = null;
				}
			}
			if (packet.Length >= 2 && packet[0] == 1 && packet[1] == 0)
			{
				if (!connected)
				{
					robot.ClearInput();
				}
				SendPacket(from, new byte[] { 1, 1 });
			}
			else if (packet.Length >= 2 && packet[0] == 2 && connected)
			{
				robot.Receive(packet.Skip(2).ToArray(), packet.Length - 2);
			}
		}
	}
}
