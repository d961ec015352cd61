// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest over files and HttpClient, and
// the low-level NetworkTransport over real UDP on the loopback address).
// Settings (environment variables), read by the default UnityWebRequest.MapUrl and by NetworkTransport.Connect:
//   ROBO_ROBOT_HOST        replaces the robot's address 192.168.4.1 (default 127.0.0.1).
//   ROBO_ROBOT_HTTP_PORT   when set, replaces port 8032 of a URL on the robot's address.
// Host API:
//   UnityWebRequest.MapUrl (Func<string,string>)   maps each URL before it is sent.
//
// NetworkTransport wire format: one UDP datagram per message, first byte the kind, then its body.
//   [1][0]                   connect request. The receiver adds the sender as a connection (ConnectEvent,
//                            unless already connected) and always answers [1][1].
//   [1][1]                   connect accept. Completes a connection made with Connect (ConnectEvent).
//   [2][channel][payload]    data on a channel of the connection (DataEvent).
//   [3]                      disconnect (DisconnectEvent); sent to every peer when a host closes.
//   [4][key][version][subversion][payload]   broadcast; key, version and subversion are 32-bit
//                            little-endian ints. Only a host whose SetBroadcastCredentials match receives
//                            it (BroadcastEvent); the sender's address and port are where Connect goes.
// A connection is known by the peer's address and port; datagrams from unknown peers are dropped
// (except connect requests and broadcasts).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; } = new byte[0];

		// The data as UTF-8, without a byte order mark.
		public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		readonly UnityWebRequest request;

		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			this.request = request;
		}

		public override bool isDone { get { return request.isDone; } }
	}

	// A file path or file:// URL reads (GET) or writes (PUT) the file; http and https go through HttpClient.
	// The work runs on a background task; isDone turns true when it has finished. Dispose lets go of the download handler.
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		// Host API: maps each URL before it is sent; by default only the robot's address changes.
		public static Func<string, string> MapUrl = RobotUrl;

		readonly string url, method;
		readonly byte[] body;
		UnityWebRequestAsyncOperation operation;
		volatile bool done;

		UnityWebRequest(string url, string method, byte[] body)
		{
			this.url = url;
			this.method = method;
			this.body = body;
			downloadHandler = new DownloadHandler();
		}

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", null); }

		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", bodyData ?? new byte[0]); }

		public DownloadHandler downloadHandler { get; private set; }

		// null on success.
		public string error { get; private set; }

		public bool isDone { get { return done; } }

		// The connection failed: no such file, no answer, or timeout.
		public bool isNetworkError { get; private set; }

		public bool isHttpError { get { return responseCode >= 400; } }

		public long responseCode { get; private set; }

		// Seconds; 0 waits without limit.
		public int timeout { get; set; }

		public void Dispose() { downloadHandler = null; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (operation == null)
			{
				operation = new UnityWebRequestAsyncOperation(this);
				Task.Run(Work);
			}
			return operation;
		}

		async Task Work()
		{
			try
			{
				string target = MapUrl == null ? url : MapUrl(url);
				if (!target.Contains("://") || target.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = target.Contains("://") ? new Uri(target).LocalPath : target;
					if (method == "PUT")
						File.WriteAllBytes(path, body);
					else
						downloadHandler.data = File.ReadAllBytes(path);
					responseCode = 200;
				}
				else
				{
					using (CancellationTokenSource cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
					using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), target))
					{
						if (body != null)
						{
							request.Content = new ByteArrayContent(body);
							request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
						}
						using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
						{
							downloadHandler.data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
							if ((int)response.StatusCode >= 400)
								error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
							responseCode = (int)response.StatusCode;
						}
					}
				}
			}
			catch (Exception e)
			{
				error = e is OperationCanceledException ? "Request timeout" : e.Message;
				isNetworkError = true;
			}
			done = true;
		}

		// Sends what goes to 192.168.4.1 to ROBO_ROBOT_HOST (default 127.0.0.1), and its port 8032 to
		// ROBO_ROBOT_HTTP_PORT when that is set.
		static string RobotUrl(string url)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host != "192.168.4.1")
				return url;
			UriBuilder mapped = new UriBuilder(uri) { Host = NetworkTransport.RobotHost };
			string port = Environment.GetEnvironmentVariable("ROBO_ROBOT_HTTP_PORT");
			if (uri.Port == 8032 && !string.IsNullOrEmpty(port))
				mapped.Port = int.Parse(port);
			return mapped.Uri.ToString();
		}
	}

	public enum QosType
	{
		Reliable = 3
	}

	public enum NetworkEventType
	{
		DataEvent = 0,
		ConnectEvent = 1,
		DisconnectEvent = 2,
		Nothing = 3,
		BroadcastEvent = 4
	}

	public class ConnectionConfig
	{
		byte channels;

		// Channel ids 0, 1, ...
		public byte AddChannel(QosType value)
		{
			return channels++;
		}
	}

	public class HostTopology
	{
		// The connection limit is not enforced.
		public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
		{
		}
	}

	// UNET's low-level API over UDP on 127.0.0.1 (wire format at the top of this file). Error bytes as in
	// UNET: 0 Ok, 1 WrongHost, 2 WrongConnection, 6 Timeout, 7 MessageToLong, 11 DNSFailure. Engine.Reset closes every host.
	// As in UNET (10 attempts 2 s apart), a Connect without an accept ends after 20 s of engine time: DisconnectEvent, error 6.
	public static class NetworkTransport
	{
		class Peer
		{
			public IPEndPoint endPoint;
			public bool connected;
			public float deadline;
		}

		class Message
		{
			public NetworkEventType type;
			public int connection, channel;
			public byte[] data;
			public IPEndPoint from;
			public byte error;
		}

		class Host
		{
			public UdpClient udp;
			public volatile bool closed;
			public readonly Queue<Message> events = new Queue<Message>();
			public readonly Dictionary<int, Peer> peers = new Dictionary<int, Peer>();
			public int nextConnection = 1;
			public bool discovery;
			public int key, version, subversion;
			public Message broadcast;
		}

		static readonly object gate = new object();
		static readonly List<Host> hosts = new List<Host>();

		static NetworkTransport()
		{
			Engine.Resetting += CloseAll;
		}

		internal static string RobotHost
		{
			get
			{
				string host = Environment.GetEnvironmentVariable("ROBO_ROBOT_HOST");
				return string.IsNullOrEmpty(host) ? "127.0.0.1" : host;
			}
		}

		public static void Init()
		{
		}

		// Binds 127.0.0.1:port (0 = any free port); -1 if that fails.
		public static int AddHost(HostTopology topology, int port)
		{
			Host host = new Host();
			try
			{
				host.udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
			}
			catch (SocketException e)
			{
				Debug.Log("NetworkTransport.AddHost(" + port + "): " + e.Message);
				return -1;
			}
			int id;
			lock (gate)
			{
				hosts.Add(host);
				id = hosts.Count - 1;
			}
			new Thread(() => ReceiveLoop(host)) { IsBackground = true, Name = "NetworkTransport host " + id }.Start();
			return id;
		}


		public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
		{
			lock (gate)
			{
				Host host = Find(hostId, out error);
				if (host == null)
					return;
				host.discovery = true;
				host.key = key;
				host.version = version;
				host.subversion = subversion;
			}
		}

		// Hosts stop taking broadcasts until SetBroadcastCredentials is called again.
		public static void StopBroadcastDiscovery()
		{
			lock (gate)
			{
				foreach (Host host in hosts)
					host.discovery = false;
			}
		}

		// Sends a connect request; the ConnectEvent comes with the peer's accept. The robot's address
		// 192.168.4.1 goes to ROBO_ROBOT_HOST.
		public static int Connect(int hostId, string address, int port, int exeptionConnectionId, out byte error)
		{
			lock (gate)
			{
				Host host = Find(hostId, out error);
				if (host == null)
					return 0;
				if (address == "192.168.4.1")
					address = RobotHost;
				IPAddress ip;
				try
				{
					ip = IPAddress.TryParse(address, out ip) ? ip : Dns.GetHostAddresses(address).First(a => a.AddressFamily == AddressFamily.InterNetwork);
				}
				catch (Exception)
				{
					error = 11;
					return 0;
				}
				IPEndPoint endPoint = new IPEndPoint(ip, port);
				int id = FindPeer(host, endPoint);
				if (id == 0)
				{
					id = host.nextConnection++;
					host.peers[id] = new Peer { endPoint = endPoint };
				}
				host.peers[id].deadline = Time.time + 20;
				SendTo(host, endPoint, new byte[] { 1, 0 });
				return id;
			}
		}

		public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
		{
			lock (gate)
			{
				Host host = Find(hostId, out error);
				if (host == null)
					return false;
				Peer peer;
				if (!host.peers.TryGetValue(connectionId, out peer))
				{
					error = 2;
					return false;
				}
				byte[] packet = new byte[2 + size];
				packet[0] = 2;
				packet[1] = (byte)channelId;
				Array.Copy(buffer, 0, packet, 2, size);
				SendTo(host, peer.endPoint, packet);
				return true;
			}
		}

		// Takes the next event of the host; data longer than the buffer is cut (error 7).
		public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			connectionId = 0;
			channelId = 0;
			receivedSize = 0;
			lock (gate)
			{
				Host host = Find(hostId, out error);
				foreach (int id in host == null ? new List<int>() : host.peers.Where(p => !p.Value.connected && Time.time >= p.Value.deadline).Select(p => p.Key).ToList())
				{
					host.peers.Remove(id);
					host.events.Enqueue(new Message { type = NetworkEventType.DisconnectEvent, connection = id, error = 6 });
				}
				if (host == null || host.events.Count == 0)
					return NetworkEventType.Nothing;
				Message message = host.events.Dequeue();
				error = message.error;
				connectionId = message.connection;
				channelId = message.channel;
				if (message.type == NetworkEventType.BroadcastEvent)
					host.broadcast = message;
				else if (message.data != null)
				{
					receivedSize = Math.Min(message.data.Length, bufferSize);
					Array.Copy(message.data, buffer, receivedSize);
					if (receivedSize < message.data.Length)
						error = 7;
				}
				return message.type;
			}
		}

		// The payload of the broadcast last taken by ReceiveFromHost.
		public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
		{
			receivedSize = 0;
			lock (gate)
			{
				Host host = Find(hostId, out error);
				if (host == null || host.broadcast == null)
					return;
				receivedSize = Math.Min(host.broadcast.data.Length, bufferSize);
				Array.Copy(host.broadcast.data, buffer, receivedSize);
				if (receivedSize < host.broadcast.data.Length)
					error = 7;
			}
		}

		// The sender of the broadcast last taken by ReceiveFromHost.
		public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
		{
			address = null;
			port = 0;
			lock (gate)
			{
				Host host = Find(hostId, out error);
				if (host == null || host.broadcast == null)
					return;
				address = host.broadcast.from.Address.ToString();
				port = host.broadcast.from.Port;
			}
		}

		static Host Find(int hostId, out byte error)
		{
			bool ok = hostId >= 0 && hostId < hosts.Count && !hosts[hostId].closed;
			error = (byte)(ok ? 0 : 1);
			return ok ? hosts[hostId] : null;
		}

		static int FindPeer(Host host, IPEndPoint endPoint)
		{
			foreach (KeyValuePair<int, Peer> pair in host.peers)
				if (pair.Value.endPoint.Equals(endPoint))
					return pair.Key;
			return 0;
		}

		static void SendTo(Host host, IPEndPoint endPoint, byte[] packet)
		{
			try
			{
				host.udp.Send(packet, packet.Length, endPoint);
			}
			catch (SocketException e)
			{
				Debug.Log("NetworkTransport: send to " + endPoint + " failed: " + e.Message);
			}
		}

		static void ReceiveLoop(Host host)
		{
			while (!host.closed)
			{
				IPEndPoint from = null;
				byte[] packet;
				try
				{
					packet = host.udp.Receive(ref from);
				}
				catch (SocketException)
				{
					continue;
				}
				catch (ObjectDisposedException)
				{
					return;
				}
				if (packet.Length > 0)
					lock (gate)
						if (!host.closed)
							Handle(host, packet, from);
			}
		}

		static void Handle(Host host, byte[] packet, IPEndPoint from)
		{
			int id = FindPeer(host, from);
			switch (packet[0])
			{
				case 1:
					bool accept = packet.Length > 1 && packet[1] == 1;
					if (!accept && id == 0)
					{
						id = host.nextConnection++;
						host.peers[id] = new Peer { endPoint = from };
					}
					if (id != 0 && !host.peers[id].connected)
					{
						host.peers[id].connected = true;
						host.events.Enqueue(new Message { type = NetworkEventType.ConnectEvent, connection = id });
					}
					if (!accept)
						SendTo(host, from, new byte[] { 1, 1 });
					break;
				case 2:
					if (id != 0 && packet.Length >= 2)
						host.events.Enqueue(new Message { type = NetworkEventType.DataEvent, connection = id, channel = packet[1], data = packet.Skip(2).ToArray() });
					break;
				case 3:
					if (id != 0)
					{
						host.peers.Remove(id);
						host.events.Enqueue(new Message { type = NetworkEventType.DisconnectEvent, connection = id });
					}
					break;
				case 4:
					if (host.discovery && packet.Length >= 13 && BitConverter.ToInt32(packet, 1) == host.key
						&& BitConverter.ToInt32(packet, 5) == host.version && BitConverter.ToInt32(packet, 9) == host.subversion)
						host.events.Enqueue(new Message { type = NetworkEventType.BroadcastEvent, data = packet.Skip(13).ToArray(), from = from });
					break;
			}
		}

		// Engine.Reset: tells the peers and closes every socket.
		static void CloseAll()
		{
			lock (gate)
			{
				foreach (Host host in hosts)
				{
					if (host.closed)
						continue;
					foreach (Peer peer in host.peers.Values)
						if (peer.connected)
							SendTo(host, peer.endPoint, new byte[] { 3 });
					host.closed = true;
					host.udp.Close();
				}
				hosts.Clear();
			}
		}
	}
}
