/*
 * Drives the my_robot scene's network connection against the Rig's robot. Each test builds a Rig,
 * replaces any RoboNetwork left over from an earlier test, and waits until the app's network port
 * can be bound. It then taps NetworkButton and watches the button, the spinner and the robot. The
 * tests cover a full connection with its start-up requests and config report, the button coming
 * back when the link closes or nothing answers, and discovery reporting a broadcasting robot once
 * per scan.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
	public class NetworkTests : System.IDisposable
	{
		/// <summary>Ends the test's network link, so that the next test's frames go to its robot.</summary>
		public void Dispose()
		{
			// FindObjectsOfTypeAll also returns objects kept across scene loads and inactive ones.
			// Destroy only takes effect at the end of a frame, hence the Engine.Frame that
			// follows.
			foreach (RoboNetwork kept in Resources.FindObjectsOfTypeAll<RoboNetwork>()) Object.Destroy(kept.gameObject);
			Engine.Frame();
		}

		/// <summary>Loads my_robot with a fresh RoboNetwork: the one kept (DontDestroyOnLoad) from an earlier test lost its host to Engine.Reset.</summary>
		static ConnectionButtonNetwork Load(Rig rig)
		{
			foreach (RoboNetwork kept in Resources.FindObjectsOfTypeAll<RoboNetwork>()) Object.Destroy(kept.gameObject);
			Engine.Frame();
			// Another process (a concurrent start or test run) may hold RoboNetwork's port for a while.
			Assert.True(SpinWait.SpinUntil(PortFree, 30000), "port " + Robot.AppNetworkPort + " busy");
			rig.Load("my_robot");
			Engine.Frame();
			return Rig.Find<ConnectionButtonNetwork>();
		}

		/// <summary>
		/// Polled by SpinUntil for up to 30 000 ms. The 50 ms sleep on failure paces the polling.
		/// </summary>
		static bool PortFree()
		{
			// The port counts as free when a UDP socket can bind it on loopback. The probe socket
			// is disposed at once so that it does not hold the port itself.
			try { new UdpClient(new IPEndPoint(IPAddress.Loopback, Robot.AppNetworkPort)).Dispose(); return true; }
			catch (SocketException) { Thread.Sleep(50); return false; }
		}

		[Fact]
		public void ConnectsOverTheNetworkAndTakesTheRobotsReports()
		{
			var rig = new Rig("Rex");
			System.Array.Fill(RoboInterface.config_, (byte)0xFF);
			ConnectionButtonNetwork connection = Load(rig);

			Pointer.Tap(Rig.Named("NetworkButton"));
			Rig.Until(() => rig.Robot.NetworkConnected);
			Assert.False(connection.button.activeSelf);
			Assert.True(connection.spinner.activeSelf);

			// The start-up requests go over the link (Bluetooth is not connected); the config report shows the robot.
			MyRobot myRobot = Rig.Find<MyRobot>();
			Rig.Until(() => myRobot.connectedScreen.activeSelf);
			// Single fails on zero or repeated frames, so APPLICATION must arrive exactly once,
			// with body {1}.
			Assert.Equal(new byte[] { 1 }, rig.Robot.Received(Commands.RoboGui.APPLICATION).Single());
			Assert.Single(rig.Robot.Received(Commands.RoboGui.SET_TIME));
			Assert.Single(rig.Robot.Received(Commands.RoboCommand.FIRMWARE_VERSION_REQUEST));
			Assert.Single(rig.Robot.Received(Commands.RoboCommand.BATTERY_REQUEST));
			Assert.Single(rig.Robot.Received(Commands.RoboCommand.CONFIG_REQUEST));
			Assert.Equal(0.8f, myRobot.battery.fillAmount, 3);

			// After a later module report the connection is kept: once the blocks count updates,
			// the button is still hidden.
			var config = new byte[] { 0x43, 0, 1, 0, 0, 0, 0, 0 };
			rig.Robot.ChangeModules(config);
			Rig.Until(() => myRobot.blocks.text == "4");
			Assert.False(connection.button.activeSelf);
		}

		[Fact]
		public void GivesTheButtonBackWhenTheConnectionEndsOrNoRobotAnswers()
		{
			var rig = new Rig("Rex");
			ConnectionButtonNetwork connection = Load(rig);
			Pointer.Tap(Rig.Named("NetworkButton"));
			Rig.Until(() => rig.Robot.NetworkConnected);
			Engine.Run(0.5f);

			rig.Robot.CloseNetworkConnection();
			Rig.Until(() => connection.button.activeSelf);
			Assert.False(connection.spinner.activeSelf);

			// A port where no robot listens (a mistaken setting).
			string port = System.Environment.GetEnvironmentVariable("ROBO_NETWORK_PORT");
			try
			{
				// Port 0 lets the OS pick a free port. The socket is disposed straight away, so
				// nothing listens on the chosen port when the next scene is pointed at it.
				using (var nobody = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
					System.Environment.SetEnvironmentVariable("ROBO_NETWORK_PORT", ((IPEndPoint)nobody.Client.LocalEndPoint).Port.ToString(CultureInfo.InvariantCulture));
				rig.Load("my_robot");
				Engine.Frame();
				connection = Rig.Find<ConnectionButtonNetwork>();
			}
			finally
			{
				// Restored in finally, so a failed load does not leave the override in place for
				// later tests.
				System.Environment.SetEnvironmentVariable("ROBO_NETWORK_PORT", port);
			}
			Pointer.Tap(Rig.Named("NetworkButton"));
			Assert.True(connection.spinner.activeSelf);
			// Waits up to 30 seconds, longer than Until's default of 10, for the attempt to give
			// up.
			Rig.Until(() => connection.button.activeSelf, 30);
			Assert.False(connection.spinner.activeSelf);
			Assert.False(rig.Robot.NetworkConnected);
		}

		[Fact]
		public void FindsABroadcastingRobotOncePerScanAndConnectsToIt()
		{
			var rig = new Rig("Rex");
			Load(rig);
			RoboNetwork network = Rig.Find<RoboNetwork>();
			var found = new List<(string address, int port, string name)>();
			network.DeviceDiscoveredEvent += (address, port, name) => found.Add((address, port, name));

			network.StartScan();
			rig.Robot.Broadcast();
			// Two broadcasts within one scan must still yield one entry. The second StartScan
			// below shows that a new scan reports the same robot again.
			rig.Robot.Broadcast();
			Engine.Run(0.5f);
			Assert.Equal(new[] { ("127.0.0.1", Robot.NetworkPort, "Rex") }, found);

			network.StartScan();
			rig.Robot.Broadcast();
			Rig.Until(() => found.Count == 2);

			network.Connect(found[0].address, found[0].port);
			Rig.Until(() => rig.Robot.NetworkConnected);
		}
	}
}
