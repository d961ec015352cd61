using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The my_robot hub: status, rename, pages, loudness, module updates, alerts and workshop builds.</summary>
	public class MyRobotTests
	{
		static void Tap(string name)
		{
			GameObject target = Rig.Named(name);
			Assert.NotNull(target);
			Pointer.Tap(target);
			Engine.Run(0.2f);
		}

		static Rig Connected(params byte[] config)
		{
			var rig = new Rig("Rex");
			if (config.Length > 0) rig.Robot.Config = config;
			rig.Load("my_robot");
			rig.Connect();
			return rig;
		}

		static string[] Children(Transform parent, bool activeOnly = true)
		{
			return parent.Cast<Transform>().Where(t => !activeOnly || t.gameObject.activeSelf).Select(t => t.name).ToArray();
		}

		[Fact]
		public void J4_StatusShowsModulesBatteryAndChargingBlocksTheScreens()
		{
			var rig = new Rig("Rex");
			rig.Robot.Battery = 41;
			rig.Load("my_robot");
			RobotStatus status = Rig.Find<RobotStatus>();
			Assert.Equal("No robo connected", status.name.text);
			Assert.False(status.modules.activeSelf);
			rig.Robot.Config = new byte[] { 0x43, 0, 1, 0, 0, 0, 0, 0 };
			rig.Connect();

			MyRobot my = Rig.Find<MyRobot>();
			GameObject screens = my.transform.parent.gameObject;
			Assert.Equal("4", my.blocks.text);
			Assert.Equal(new Color32(0x01, 0xA3, 0x7C, 0xFF), (Color32)my.battery.color);
			Assert.Equal(0.6f, my.battery.fillAmount, 3);
			Assert.Equal(new[] { "Motor1Module", "Motor2Module", "Led1Module", "UltrasonicModule" }, Children(status.modules.transform));
			Assert.Equal("Rex", status.name.text);
			Assert.Equal(0.41f, status.batteryCapacity.fillAmount, 3);
			Assert.Equal("41%", status.batteryLevel.text);
			Assert.False(status.charging.gameObject.activeSelf);

			ChargingScreen charging = Rig.Find<ChargingScreen>();
			rig.Robot.ChangeBattery(41, 2);
			Rig.Until(() => charging.canvas.gameObject.activeSelf);
			Assert.False(screens.activeSelf);
			Assert.True(status.charging.gameObject.activeSelf);
			Engine.Run(1);
			Assert.Equal("Rex", charging.name.text);
			Assert.True(charging.canvas.gameObject.activeSelf);

			rig.Robot.ChangeBattery(45, 0);
			Rig.Until(() => !charging.canvas.gameObject.activeSelf);
			Assert.True(screens.activeSelf);
			Assert.False(status.charging.gameObject.activeSelf);
		}

		[Fact]
		public void J5_RenameSendsTheNameCutTo16AndDropsTheConnection()
		{
			var rig = Connected();
			MyRobot my = Rig.Find<MyRobot>();

			my.name.Submit("");
			Engine.Run(0.5f);
			Assert.Equal("Rex", my.name.text);
			Assert.Empty(rig.Robot.Received(Commands.RoboGui.SET_ROBO_NAME));
			Assert.True(rig.Robot.Connected);

			my.name.Submit("Rexy the explorer robot");
			Rig.Until(() => !rig.Robot.Connected);
			Assert.Equal("Rexy the explore", Encoding.ASCII.GetString(rig.Robot.Received(Commands.RoboGui.SET_ROBO_NAME).Single()));
			Assert.Equal("Rexy the explore", rig.Robot.Name);
			Assert.True(my.disconnectedScreen.activeSelf);
		}

		[Fact]
		public void J5_RenameFromTheStatusPanelReturnsToTheConnectionScreenThatListsTheNewName()
		{
			var rig = Connected();
			Tap("Status");
			Tap("EditName");
			Rig.Named("StatusName").GetComponent<InputField>().Submit("Rexy");
			Rig.Until(() => SceneManager.GetActiveScene().name == "connection" && Rig.Named("Rexy") != null);
			Assert.Equal("Rexy", Encoding.ASCII.GetString(rig.Robot.Received(Commands.RoboGui.SET_ROBO_NAME).Single()));
			Assert.False(rig.Robot.Connected);
		}

		[Fact]
		public void J6_DisconnectSkipConnectionAndPageTaps()
		{
			var rig = Connected();
			MyRobot my = Rig.Find<MyRobot>();
			// Once connected, the page buttons reach the pages.
			Tap("Projects");
			Engine.Run(0.5f);
			Assert.Equal(-2.5f * my.GetComponent<RectTransform>().rect.width, my.container.localPosition.x, 1);

			Tap("Disconnect");
			Rig.Until(() => !rig.Robot.Connected);
			Assert.Equal(RoboPlugin.StateDisconnected, RoboPlugin.ConnectionState);
			Assert.True(my.disconnectedScreen.activeSelf);
			Assert.False(my.connectedScreen.activeSelf);

			Tap("SkipConnection");
			Engine.Run(0.5f);
			Assert.True(my.navigation.activeSelf);
			Assert.Equal(1.4f, my.navigationButtons[1].transform.localScale.x);
			Assert.Equal(-1.5f * my.GetComponent<RectTransform>().rect.width, my.container.localPosition.x, 1);

			Tap("Live");
			Engine.Run(0.5f);
			Assert.Equal(new[] { 1f, 1f, 1f, 1.4f }, my.navigationButtons.Select(b => b.transform.localScale.x));
			Assert.Equal(my.navigationButtons[3].transform.localPosition, my.border.localPosition);
			Assert.Equal(-3.5f * my.GetComponent<RectTransform>().rect.width, my.container.localPosition.x, 1);
		}

		[Fact]
		public void J7_LoudnessIsSentOnReleaseAndFollowsTheRobot()
		{
			var rig = new Rig("Rex");
			rig.Robot.Loudness = 20;
			rig.Load("my_robot");
			rig.Connect();
			MyRobot my = Rig.Find<MyRobot>();
			Slider slider = my.loudnessSlider;
			Assert.Equal(2, slider.value);

			// A tap in the middle of the slider moves it to 5 and sends 50 on release.
			Tap("Loudness");
			Assert.True(slider.GetComponent<CanvasGroup>().interactable);
			Pointer.Tap(slider.gameObject);
			Rig.Until(() => rig.Robot.Loudness == 50);
			Assert.Equal(new byte[] { 1, 50 }, rig.Robot.Received(Commands.RoboCommand.LONGSENSORMODE).Last());

			rig.Robot.Send(Commands.RoboCommand.LONGSENSORMODE, 30);
			Rig.Until(() => slider.value == 3);
			Assert.Equal(new[] { true, true, false, false }, my.loudnessWaves.Select(w => w.activeSelf));
			Assert.NotSame(my.outlineCrossed, my.loudnessButton.sprite);

			rig.Robot.Send(Commands.RoboCommand.LONGSENSORMODE, 0);
			Rig.Until(() => slider.value == 0);
			Assert.All(my.loudnessWaves, w => Assert.False(w.activeSelf));
			Assert.Same(my.outlineCrossed, my.loudnessButton.sprite);
		}

		[Fact]
		public void J10_ModuleUpdateUpdatesEachWaitingModuleInTurn()
		{
			var rig = Connected();
			FirmwareUpdateModule update = Rig.Find<FirmwareUpdateModule>();
			GameObject screens = Rig.Find<MyRobot>().transform.parent.gameObject;
			// The toggle asks the robot for module updates (APPLICATION 2) and shows each update report.
			Tap("ToggleModuleUpdate");
			Assert.Equal(new byte[] { 2 }, rig.Robot.Received(Commands.RoboGui.APPLICATION).Last());
			Text shown = Rig.Find<MyRobot>().moduleUpdateText;
			Assert.Equal("Updating", shown.text);

			rig.Robot.ReportOutdatedModule(0x21, 0, (byte)ModuleType.Motor);
			rig.Robot.ReportOutdatedModule(0x30, 6, (byte)ModuleType.LedRgb);
			Rig.Until(() => update.canvas.gameObject.activeSelf);
			Assert.Equal("Some of the connected modules need an update!", update.message.text);
			Assert.False(screens.activeSelf);
			Assert.Empty(rig.Robot.Received(Commands.RoboCommand.MODULE_UPDATE));

			Tap("UpdateModules");
			Rig.Until(() => update.message.text == "You are all set!");
			Assert.Equal(new[] { new byte[] { 0x21, 1 }, new byte[] { 0x30, 3 } }, rig.Robot.Received(Commands.RoboCommand.MODULE_UPDATE));
			Assert.Equal((byte)ModuleType.LedRgb + "" + Robot.ModuleDone, shown.text);
			Assert.Empty(rig.Robot.OutdatedModules);
			Assert.True(update.icons[2].activeSelf);
			Rig.Until(() => !update.canvas.gameObject.activeSelf, 5);
			Assert.True(screens.activeSelf);
		}

		[Fact]
		public void J10_AModuleTakenOffLeavesTheQueueAndOnlyTheHeadsDoneMovesOn()
		{
			var rig = Connected();
			FirmwareUpdateModule update = Rig.Find<FirmwareUpdateModule>();
			rig.Robot.ReportOutdatedModule(0x21, 0, (byte)ModuleType.Motor);
			rig.Robot.ReportOutdatedModule(0x22, 1, (byte)ModuleType.Motor);
			Rig.Until(() => update.canvas.gameObject.activeSelf);

			// Motor 0 is taken off: only motor 1 is left to update.
			rig.Robot.ChangeModules(0xFE, 0x7F, 3, 0, 0, 0, 0, 0);
			Engine.Run(0.5f);
			Assert.True(update.canvas.gameObject.activeSelf);
			Tap("UpdateModules");
			Rig.Until(() => update.message.text == "You are all set!");
			Assert.Equal(new[] { new byte[] { 0x22, 1 } }, rig.Robot.Received(Commands.RoboCommand.MODULE_UPDATE));

			// A done report from a module that is not being updated changes nothing.
			rig.Robot.ReportOutdatedModule(0x22, 1, (byte)ModuleType.Motor);
			Rig.Until(() => update.button.gameObject.activeSelf);
			rig.Robot.Send(Commands.RoboCommand.MODULE_UPDATE, 0x23, 2, Robot.ModuleDone, (byte)ModuleType.Motor);
			Engine.Run(0.5f);
			Assert.Equal("Some of the connected modules need an update!", update.message.text);

			// The last module taken off hides the overlay.
			rig.Robot.ChangeModules(0xFC, 0x7F, 3, 0, 0, 0, 0, 0);
			Rig.Until(() => !update.canvas.gameObject.activeSelf);
		}

		[Fact]
		public void J20_NewModulesAndLowBatteryAreAnnounced()
		{
			var rig = Connected(0x03, 0, 0, 0, 0, 0, 0, 0);
			Engine.Run(0.2f);
			Assert.Empty(Object.FindObjectsOfType<Notification>());

			rig.Robot.ChangeModules(0x03, 0, 1, 0, 0, 0, 0, 0);
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 1);
			Notification notice = Object.FindObjectOfType<Notification>();
			Assert.Equal(new[] { "UltrasonicModule(Clone)", "Message", "SoundTrigger(Clone)", "ObstacleTrigger(Clone)" }, Children(notice.layout));
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 0, 5);

			rig.Robot.AlertBatteryLow();
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 1);
			notice = Object.FindObjectOfType<Notification>();
			Assert.Equal("Robo battery is low, please connect to the charger.", notice.text.text);
			Assert.Equal(new[] { "BatteryIcon(Clone)", "Message" }, Children(notice.layout));
		}

		[Fact]
		public void J20_MotorsAreAnnouncedWithTheirIndexAndTwoMotorsBringDriveAndTurn()
		{
			var rig = Connected(0x01, 0, 0, 0, 0, 0, 0, 0);
			rig.Robot.ChangeModules(0x02, 0, 0, 0, 0, 0, 0, 0);
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 1);
			Notification notice = Object.FindObjectOfType<Notification>();
			Assert.Equal(new[] { "MotorModule(Clone)", "Message", "MotorAction(Clone)" }, Children(notice.layout));
			Assert.Equal("2", notice.layout.Find("MotorAction(Clone)").GetComponentInChildren<Text>().text);
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 0, 5);

			rig.Robot.ChangeModules(0x03, 0, 0, 0, 0, 0, 0, 0);
			Rig.Until(() => Object.FindObjectsOfType<Notification>().Length == 1);
			notice = Object.FindObjectOfType<Notification>();
			Assert.Equal(new[] { "MotorModule(Clone)", "Message", "MotorAction(Clone)", "DriveAction(Clone)", "TurnAction(Clone)" }, Children(notice.layout));
			Assert.Equal("1", notice.layout.Find("MotorAction(Clone)").GetComponentInChildren<Text>().text);
		}

		[Fact]
		public void J25_ABuildCountsTheMissingBlocksAndOpensItsCodeOnceAllAreAttached()
		{
			var rig = Connected(0x40, 0, 0, 0, 0, 0, 0, 0);
			WorkshopSelector.current = -1;
			RobotWorkshop workshop = Rig.Find<RobotWorkshop>();

			Tap("Build2");
			Assert.Equal("Build 2", workshop.caption.text);
			Assert.Equal("(2 blocks to go)", workshop.underButton.text);
			Assert.False(workshop.codeButton.interactable);
			Assert.Equal(new[] { "ledBlocks", "buttonBlocks", "ultrasonicBlocks", "connectorBlock" }, Children(workshop.blocks.transform));
			Assert.Equal("x1", workshop.buttonBlocks.GetComponentInChildren<Text>().text);
			Tap("WorkshopCode");
			Assert.Equal("my_robot", SceneManager.GetActiveScene().name);

			rig.Robot.ChangeModules(0x40, 0x08, 0, 0, 0, 0, 0, 0);
			Rig.Until(() => workshop.underButton.text == "(1 block to go)");
			rig.Robot.ChangeModules(0x40, 0x08, 1, 0, 0, 0, 0, 0);
			Rig.Until(() => workshop.codeButton.interactable);
			Assert.Equal("(go to code)", workshop.underButton.text);
			Assert.All(workshop.builds[1].GetComponentsInChildren<RobotPart>().Where(p => p.checkmark != null), p => Assert.True(p.checkmark.activeSelf));

			Tap("WorkshopCode");
			Rig.Until(() => SceneManager.GetActiveScene().name == "workspace");
			Assert.Equal(1, WorkshopSelector.current);
			// Its program, which the workshop's button restores.
			Engine.Run(0.5f);
			Assert.True(Object.FindObjectsOfType<State>().Length >= 2);
			Assert.True(Rig.Named("Restore").activeSelf);
		}
	}
}
