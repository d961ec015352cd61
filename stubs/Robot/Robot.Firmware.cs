// Stand-in for the robot (a device, plain: it lets the project's code run): its firmware update (over its
// access point, over the home Wi-Fi, over USB) and its Wi-Fi.
//
// Its HTTP endpoint stands for the robot's port 8032 on its access point (192.168.4.1): one per process,
// on 127.0.0.1 at the port ROBO_ROBOT_HTTP_PORT names, or at a free port that it then puts in
// ROBO_ROBOT_HTTP_PORT, so UnityWebRequest's setting sends the app's PUT there. The PUT reaches a robot
// only while that robot's access point is open and the phone is joined to it (the plugin's Wi-Fi);
// else the connection fails, as an unreachable address does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public partial class Robot
{
	// FIRMWARE_UPDATE statuses (FirmwareUpdateDialog.cs: UpToDate ... FirmwareUpdateFailed).
	public const byte UpdateUpToDate = 0;
	public const byte UpdateChecking = 1;
	public const byte UpdateDownloading = 2;
	public const byte UpdateAvailable = 3;
	public const byte UpdateBatteryNotInRange = 5;
	public const byte UpdateCheckingError = 6;
	public const byte UpdateFailed = 8;

	// WIFI_STATUS values.
	public const byte WiFiDisconnected = 1;
	public const byte WiFiConnecting = 2;
	public const byte WiFiConnected = 3;
	public const byte WiFiCredentialsError = 4;

	public const string DefaultNetwork = "Home";
	public const string DefaultNetworkPassword = "robo1234";

	/// <summary>Seconds (engine time) each step of a download, a Wi-Fi connection or an install takes.</summary>
	public const float StepSeconds = 0.5f;
	/// <summary>The size of the update package that the robot reports while downloading it.</summary>
	public const uint PackageSize = 2 * 1024 * 1024;

	private class Pending
	{
		public Robot Robot;
		public int Generation;
		public float At;
		public System.Action Action;
	}

	private static readonly List<Pending> pending = new List<Pending>();
	private static bool ticking;
	private static TcpListener endpoint;
	private static Robot accessPointOwner;

	private int firmwareGeneration;
	// The update image it holds for the install step: uploaded, downloaded or copied over USB (null: none).
	private byte[] image;

	/// <summary>The one network the robot knows, and its password.</summary>
	public string Network { get; set; }
	public string NetworkPassword { get; set; }

	/// <summary>The SSID and password last sent by the app.</summary>
	public string SSID { get; private set; }
	public string Password { get; private set; }

	public bool WiFiEnabled { get; private set; }
	/// <summary>Its Wi-Fi state (WIFI_STATUS values); set it to WiFiConnected for a robot already on its network.</summary>
	public byte WiFiStatus { get; set; }
	public bool UsbMounted { get; private set; }

	/// <summary>
	/// The version an update installs (null: 2.3.0 on a new board, 1.3.0 on an old one). Set it to
	/// the current version for an update that changes nothing.
	/// </summary>
	public string NewFirmware { get; set; }

	/// <summary>The bytes of the last update image PUT to the robot (null: none).</summary>
	public byte[] Uploaded { get; private set; }

	/// <summary>How many requests to its endpoint found no phone joined to its open access point.</summary>
	public int UploadsRefused { get; private set; }

	/// <summary>A new board (major version 2 or more) updates over its own access point.</summary>
	public bool NewBoard
	{
		get { return Major(FirmwareVersion) >= 2; }
	}

	/// <summary>The name of its access point: "ROBO-OTA" below firmware 2.2.0, then "Robo WiFi".</summary>
	public string AccessPoint
	{
		get { return Compare(FirmwareVersion, "2.2.0") < 0 ? "ROBO-OTA" : "Robo WiFi"; }
	}

	[Feature]
	private void SetUpFirmware()
	{
		StartEndpoint();
		firmwareGeneration++;
		if (accessPointOwner == this)
		{
			accessPointOwner = null;
		}
		Network = DefaultNetwork;
		NetworkPassword = DefaultNetworkPassword;
		SSID = string.Empty;
		Password = string.Empty;
		WiFiEnabled = false;
		WiFiStatus = WiFiDisconnected;
		UsbMounted = false;
		NewFirmware = null;
		Uploaded = null;
		image = null;
		UploadsRefused = 0;

		On(Commands.RoboGui.SET_SSID, body => SSID = Encoding.ASCII.GetString(body, 1, body[0]));
		On(Commands.RoboGui.SET_PASSWORD, body => Password = Encoding.ASCII.GetString(body, 1, body[0]));
		// [0] leaves the network; [1] joins the network set, which works only for the one it knows.
		On(Commands.RoboGui.WIFI_ENABLE, body =>
		{
			WiFiEnabled = body[0] != 0;
			if (!WiFiEnabled)
			{
				ReportWiFi(WiFiDisconnected);
				return;
			}
			ReportWiFi(WiFiConnecting);
			After(StepSeconds, () =>
			{
				if (WiFiEnabled)
				{
					ReportWiFi(SSID == Network && Password == NetworkPassword ? WiFiConnected : WiFiCredentialsError);
				}
			});
		});
		On(Commands.RoboGui.GET_WIFI_STATUS, body => ReportWiFi(WiFiStatus));
		On(Commands.RoboGui.MOUNT_USB, body => UsbMounted = body[0] != 0);
		// [start, local]: start 0 cancels; local 1 installs the image the robot holds (downloaded or
		// copied over USB); else a robot on Wi-Fi downloads the package, a new board off Wi-Fi opens
		// its access point for the PUT, and an old one cannot reach the server.
		On(Commands.RoboGui.FIRMWARE_UPDATE, body =>
		{
			firmwareGeneration++;
			if (body[0] == 0)
			{
				CloseAccessPoint();
			}
			else if (body[1] == 1)
			{
				Install();
			}
			else if (WiFiStatus == WiFiConnected)
			{
				Download();
			}
			else if (NewBoard)
			{
				accessPointOwner = this;
			}
			else
			{
				SendStatus(UpdateCheckingError);
			}
		});
	}

	/// <summary>
	/// The user copies an update image onto the robot while it is mounted as USB storage; unmounted, nothing is copied.
	/// </summary>
	public void CopyImage(byte[] data)
	{
		if (UsbMounted)
		{
			image = data;
		}
	}

	/// <summary>
	/// The robot asks the app for Wi-Fi credentials (GET_WIFI_INFO).
	/// </summary>
	public void AskForWiFi()
	{
		Send(Commands.RoboCommand.GET_WIFI_INFO);
	}

	/// <summary>
	/// The user joins the robot's access point in the phone's Wi-Fi settings and comes back to the
	/// app.
	/// </summary>
	public void JoinAccessPoint()
	{
		Engine.Focus(false);
		Plugin.connectToWiFi(AccessPoint);
		Engine.Focus(true);
	}

	private void ReportWiFi(byte status)
	{
		WiFiStatus = status;
		string text;
		switch (status)
		{
			case WiFiConnecting: text = "Connecting to " + SSID; break;
			case WiFiConnected: text = "Connected to " + SSID; break;
			case WiFiCredentialsError: text = "Cannot join " + SSID + ": wrong SSID or password"; break;
			default: text = "Disconnected"; break;
		}
		Send(Commands.RoboCommand.WIFI_STATUS, status);
		Send(Commands.RoboCommand.WIFI_STATUS_STRING, Encoding.ASCII.GetBytes(text));
	}

	private string UpdateVersion
	{
		get { return NewFirmware ?? (NewBoard ? "2.3.0" : "1.3.0"); }
	}

	/// <summary>
	/// The robot fetches the package over its Wi-Fi: checking, downloading (with its progress), then
	/// downloaded (the app then asks for the install); or up to date.
	/// </summary>
	private void Download()
	{
		SendStatus(UpdateChecking);
		if (UpdateVersion == FirmwareVersion)
		{
			After(StepSeconds, () => SendStatus(UpdateUpToDate));
			return;
		}
		After(StepSeconds, () => SendStatus(UpdateDownloading));
		for (uint i = 0; i <= 4; i++)
		{
			uint current = PackageSize / 4 * i;
			After(StepSeconds * (2 + i), () =>
				Send(Commands.RoboCommand.DOWNLOAD_PROGRESS, BitConverter.GetBytes(PackageSize).Concat(BitConverter.GetBytes(current)).ToArray()));
		}
		After(StepSeconds * 7, () =>
		{
			image = new byte[PackageSize];
			SendStatus(UpdateAvailable);
		});
	}

	/// <summary>
	/// Without an image the install fails (status 8); unless on power (mode 2 or 3) with 30 % or more,
	/// the robot refuses (status 5); else it flashes, reboots and reports its new version.
	/// </summary>
	private void Install()
	{
		CloseAccessPoint();
		if (image == null)
		{
			SendStatus(UpdateFailed);
			return;
		}
		if (BatteryMode != 2 && BatteryMode != 3 || Battery < 30)
		{
			SendStatus(UpdateBatteryNotInRange);
			return;
		}
		After(StepSeconds * 4, () =>
		{
			FirmwareVersion = UpdateVersion;
			Send(Commands.RoboCommand.FIRMWARE_VERSION, Encoding.ASCII.GetBytes(FirmwareVersion));
		});
	}

	private void SendStatus(byte status)
	{
		Send(Commands.RoboCommand.FIRMWARE_UPDATE, status);
	}

	private void CloseAccessPoint()
	{
		if (accessPointOwner == this)
		{
			accessPointOwner = null;
		}
	}

	private static int Major(string version)
	{
		int major;
		return int.TryParse(version.Split('.')[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major) ? major : 0;
	}

	private static int Compare(string a, string b)
	{
		Version va, vb;
		if (!Version.TryParse(a, out va) || !Version.TryParse(b, out vb))
		{
			return 0;
		}
		return va.CompareTo(vb);
	}

	// Timed steps, in engine time; a Reset or a new FIRMWARE_UPDATE request drops the robot's pending ones.

	private void After(float seconds, System.Action action)
	{
		lock (pending)
		{
			if (!ticking)
			{
				ticking = true;
				Engine.AddUpdater(RunPending);
			}
			pending.Add(new Pending { Robot = this, Generation = firmwareGeneration, At = Time.time + seconds, Action = action });
		}
	}

	private static void RunPending()
	{
		List<Pending> due;
		lock (pending)
		{
			due = pending.Where(p => p.At <= Time.time + 1e-4f).ToList();
			pending.RemoveAll(p => due.Contains(p));
		}
		foreach (Pending p in due)
		{
			if (p.Generation == p.Robot.firmwareGeneration)
			{
				p.Action();
			}
		}
	}

	// The HTTP endpoint: a plain HTTP/1.1 server, one request per connection.

	private static void StartEndpoint()
	{
		lock (pending)
		{
			if (endpoint != null)
			{
				return;
			}
			string setting = Environment.GetEnvironmentVariable("ROBO_ROBOT_HTTP_PORT");
			int port = string.IsNullOrEmpty(setting) ? 0 : int.Parse(setting, CultureInfo.InvariantCulture);
			endpoint = new TcpListener(IPAddress.Loopback, port);
			endpoint.Start();
			if (port == 0)
			{
				port = ((IPEndPoint)endpoint.LocalEndpoint).Port;
				Environment.SetEnvironmentVariable("ROBO_ROBOT_HTTP_PORT", port.ToString(CultureInfo.InvariantCulture));
			}
			var thread = new Thread(Serve);
			thread.Name = "Robot HTTP endpoint";
			thread.IsBackground = true;
			thread.Start();
		}
	}

	private static void Serve()
	{
		while (true)
		{
			TcpClient client = endpoint.AcceptTcpClient();
			new Thread(() => Handle(client)) { IsBackground = true, Name = "Robot HTTP request" }.Start();
		}
	}

	/// <summary>
	/// A PUT from the phone joined to the open access point: the robot keeps the body, answers 200
	/// and installs it; another method gets 405. A phone not joined to it gets no answer: the
	/// connection is reset.
	/// </summary>
	private static void Handle(TcpClient client)
	{
		using (client)
		{
			Robot robot = accessPointOwner;
			if (robot == null || robot.Plugin == null || robot.Plugin.WiFiSSID != robot.AccessPoint)
			{
				if (robot != null)
				{
					robot.UploadsRefused++;
				}
				client.LingerState = new LingerOption(true, 0);
				return;
			}
			try
			{
				NetworkStream stream = client.GetStream();
				string method = null;
				int length = 0;
				string line;
				while ((line = ReadLine(stream)) != string.Empty)
				{
					if (method == null)
					{
						method = line.Split(' ')[0];
					}
					else if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
					{
						length = int.Parse(line.Substring(15).Trim(), CultureInfo.InvariantCulture);
					}
				}
				var body = new byte[length];
				for (int read = 0; read < length; )
				{
					int n = stream.Read(body, read, length - read);
					if (n == 0)
					{
						throw new IOException("the request ended early");
					}
					read += n;
				}
				string status = method == "PUT" ? "200 OK" : "405 Method Not Allowed";
				byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
				stream.Write(answer, 0, answer.Length);
				if (method == "PUT")
				{
					lock (robot.sync)
					{
						robot.Uploaded = robot.image = body;
						Debug.Log("Robot: received an update image of " + body.Length + " bytes");
						robot.Install();
					}
				}
			}
			catch (Exception e)
			{
				Debug.Log("Robot HTTP endpoint: " + e.Message);
			}
		}
	}

	private static string ReadLine(Stream stream)
	{
		var line = new StringBuilder();
		int c;
		while ((c = stream.ReadByte()) >= 0 && c != '\n')
		{
			if (c != '\r')
			{
				line.Append((char)c);
			}
		}
		if (c < 0)
		{
			throw new IOException("the request ended early");
		}
		return line.ToString();
	}
}
