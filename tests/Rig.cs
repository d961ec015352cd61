using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>The engine, the robot stand-in and the example's scenes, fresh for each test.</summary>
	public class Rig
	{
		public readonly RobotPlugin Plugin;
		public readonly Robot Robot;

		public Rig(string robotName = "Rex")
		{
			string data = Path.Combine(Path.GetTempPath(), "robo-tests", Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("ROBO_DATA_PATH", data);
			Plugin = RobotPlugin.Install();
			if (RoboPlugin.ConnectionState != RoboPlugin.StateDisconnected) RoboPlugin.DisconnectDevice();
			Engine.Reset();
			Plugin.Reset();
			// What a test chose (a project, tutorial, challenge or workshop) outlives the scenes.
			ProjectCode.current = null;
			ProjectLive.current = null;
			TutorialSelector.current = ChallengeSelector.current = WorkshopSelector.current = -1;
			TutorialProjects.animateBadge = -1;
			// So do the last robot's reports: a robot of today's firmware reports again.
			byte[] version = System.Text.Encoding.ASCII.GetBytes(Robot.DefaultFirmware);
			RoboInterface.ReceiveData(new byte[] { (byte)Commands.RoboCommand.FIRMWARE_VERSION, (byte)version.Length }.Concat(version).ToArray(), version.Length + 2);
			Engine.Run(0.2f);
			Robot = Plugin.AddRobot(robotName);
			Example.Scenes.Register();
		}

		public void Load(string scene)
		{
			SceneManager.LoadScene(scene);
			Engine.Frame();
		}

		public static void Until(Func<bool> condition, float seconds = 10)
		{
			Assert.True(Engine.RunUntil(condition, seconds), "condition not met in time");
		}

		public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

		public static GameObject Named(string name) { return Example.Program.Find(name); }

		/// <summary>Connects to the robot as a user does: waits for its button and taps it.</summary>
		public void Connect()
		{
			Until(() => Named(Robot.Name) != null);
			UnityEngine.EventSystems.Pointer.Tap(Named(Robot.Name));
			Until(() => Find<MyRobot>().connectedScreen.activeSelf && Robot.Received(Commands.RoboCommand.CONFIG_REQUEST).Count > 0);
			Engine.Run(0.5f);
		}
	}
}
