/*
 * Drives the app against a simulated robot rig to check device discovery, the connection
 * handshake, and reconnecting after a lost link. Each test builds its own Rig and loads my_robot.
 * It moves time forward with Engine.Run or Rig.Until, then checks both the scene objects and the
 * command frames the robot recorded.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ConnectionTests
	{
		[Fact]
		public void FindsAndConnectsToARobot()
		{
			var rig = new Rig("Rex");
			rig.Plugin.AddDevice("Headphones");
			// A device with an empty name still gets an id, kept here so the test can check that
			// no button is made for it.
			string unnamed = rig.Plugin.AddDevice("");
			rig.Load("my_robot");

			Rig.Until(() => Rig.Named("Rex") != null);
			Engine.Run(2);
			// Unity names instantiated copies with a "(Clone)" suffix, so this keeps the
			// per-device buttons and leaves out any template button.
			var buttons = Resources.FindObjectsOfTypeAll<ConnectionButton>().Where(b => b.name.EndsWith("(Clone)")).ToList();
			Assert.Single(buttons, b => b.robo);
			// Only the robot's button is active; the headphones button exists but is hidden.
			Assert.All(buttons, b => Assert.Equal(b.robo, b.gameObject.activeSelf));
			Assert.DoesNotContain(buttons, b => b.deviceId == unnamed);

			rig.Connect();
			var sent = rig.Robot.Frames.Select(f => f.Command).ToList();
			// Connecting sends these five commands first, in this order; only the first five
			// frames are compared, so later traffic does not matter.
			Assert.Equal(new[] { (byte)Commands.RoboGui.APPLICATION, (byte)Commands.RoboGui.SET_TIME, (byte)Commands.RoboCommand.FIRMWARE_VERSION_REQUEST,
				(byte)Commands.RoboCommand.BATTERY_REQUEST, (byte)Commands.RoboCommand.CONFIG_REQUEST }, sent.Take(5));
			Assert.Equal(new byte[] { 1 }, rig.Robot.Received(Commands.RoboGui.APPLICATION)[0]);
			MyRobot my = Rig.Find<MyRobot>();
			Assert.Equal("Rex", my.name.text);
			Assert.False(my.disconnectedScreen.activeSelf);
		}

		[Fact]
		public void ReconnectsAfterADropAndGivesUpAfterTheTimeout()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			// The CONFIG_REQUEST count is a baseline, so a reconnect shows up as one more
			// handshake.
			int handshakes = rig.Robot.Received(Commands.RoboCommand.CONFIG_REQUEST).Count;

			rig.Robot.Drop();
			Engine.Run(1);
			Assert.Contains(Object.FindObjectsOfType<Notification>(), n => n.text.text == "Your robot was disconnected.");
			rig.Robot.ComeBack();
			Rig.Until(() => rig.Robot.Received(Commands.RoboCommand.CONFIG_REQUEST).Count > handshakes);
			Assert.Equal(2, rig.Robot.Received(Commands.RoboGui.APPLICATION).Count);
			MyRobot my = Rig.Find<MyRobot>();
			Assert.True(my.connectedScreen.activeSelf);

			rig.Robot.Drop();
			// Five seconds after the second drop the app still shows the connected screen; it
			// gives up only within the next ten seconds.
			Engine.Run(5);
			Assert.True(my.connectedScreen.activeSelf);
			Rig.Until(() => my.disconnectedScreen.activeSelf, 10);
			Assert.Equal(RoboPlugin.StateDisconnected, RoboPlugin.ConnectionState);
		}
	}
}
