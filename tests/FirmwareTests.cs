/*
 * Exercises the firmware update flows against a simulated robot. It covers the new update dialog
 * over the robot's access point, the home Wi-Fi and USB, the older dialogs, the robot Wi-Fi panel
 * and the board test scene. Each test starts from Connected, which sets the robot's firmware,
 * battery mode and the phone's Wi-Fi before loading my_robot and connecting. It then taps scene
 * objects by name and checks what the robot received, mostly FIRMWARE_UPDATE bodies gathered by
 * Updates. Taps and waits advance the engine, so the assertions follow the app's own timing.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class FirmwareTests
	{
		/// <summary>
		/// Fails with the object's name if it is not in the scene, then gives the app a tenth of a
		/// second to react to the tap.
		/// </summary>
		static void Tap(string name)
		{
			GameObject go = Rig.Named(name);
			Assert.True(go != null, name + " not found");
			Pointer.Tap(go);
			Engine.Run(0.1f);
		}

		/// <summary>
		/// An object counts as shown when Rig.Named finds it.
		/// </summary>
		static bool Active(string name) { return Rig.Named(name) != null; }

		/// <summary>
		/// Every FIRMWARE_UPDATE body the robot received, in arrival order. In these tests {1, 0}
		/// is sent when an update starts, {1, 1} asks the robot to install, and {0, 0} cancels.
		/// </summary>
		static byte[][] Updates(Rig rig) { return rig.Robot.Received(Commands.RoboGui.FIRMWARE_UPDATE).ToArray(); }

		/// <summary>
		/// The update image is read from disk on every access, so it can be compared byte for byte
		/// with what the robot got.
		/// </summary>
		static byte[] Image { get { return File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "update.bin")); } }

		/// <summary>A robot with that firmware, on power, connected in my_robot; the phone on that Wi-Fi.</summary>
		static Rig Connected(string firmware, string phoneWiFi = null, byte batteryMode = 2)
		{
			var rig = new Rig("Rex");
			rig.Robot.FirmwareVersion = firmware;
			rig.Robot.BatteryMode = batteryMode;
			// A null SSID leaves the phone without a known Wi-Fi network.
			rig.Plugin.WiFiSSID = phoneWiFi;
			rig.Load("my_robot");
			rig.Connect();
			return rig;
		}

		/// <summary>
		/// The older dialogs alone, as in the app versions before the new update dialog and the
		/// charging overlay (both also answer the robot's Wi-Fi and update reports).
		/// </summary>
		static FirmwareUpdateDialog OlderDialogsOnly()
		{
			// Both newer components also answer the robot's reports, so they are destroyed to
			// leave FirmwareUpdateDialog as the only one reacting.
			Object.Destroy(Rig.Find<NewFirmwareUpdate>().gameObject);
			Object.Destroy(Resources.FindObjectsOfTypeAll<ChargingScreen>().Single().gameObject);
			// Unity's Destroy takes effect at the end of a frame, so one frame runs before the
			// dialog is looked up.
			Engine.Frame();
			return Rig.Find<FirmwareUpdateDialog>();
		}

		[Fact]
		public void UpdatesANewBoardOverItsAccessPoint()
		{
			var rig = Connected("2.1.0");
			var update = Rig.Find<NewFirmwareUpdate>();
			Assert.True(update.canvas.gameObject.activeSelf);
			Assert.Equal("Robo OTA", update.wifiName.text);
			// The config panel shows the robot's firmware, without the old boards' items.
			Text version = Rig.Named("FirmwareVersion").GetComponent<Text>();
			Assert.Equal("2.1.0", version.text);
			// Firmware 2.1.0 hides the mount and launch items that the 1.2.0 boards in later tests
			// still use.
			Assert.False(Active("ConfigMount") || Active("ConfigLaunchUpdate"));

			Tap("WiFiUpdate");
			Tap("RobotPowerReady");
			Assert.True(Active("JoinRobotWiFi"));
			// Confirming power sends the start request {1, 0} before the user joins the robot's
			// network.
			Assert.Equal(new byte[] { 1, 0 }, Updates(rig).Single());
			Tap("OpenWiFiSettings");
			Assert.Equal(1, rig.Plugin.WiFiSettingsOpened);

			rig.Robot.JoinAccessPoint();
			Assert.True(Active("Installing"));
			// The upload may take many seconds of simulated time, so the wait is raised to 300.
			Rig.Until(() => rig.Robot.Uploaded != null, 300);
			Assert.Equal(Image, rig.Robot.Uploaded);
			Rig.Until(() => Active("UpdateSuccess"));
			// After installing, the robot reports its new version, and the app puts it into both
			// RoboInterface.firmwareVersion and the config panel text.
			Assert.Equal("2.3.0", RoboInterface.firmwareVersion);
			Assert.Equal("2.3.0", version.text);
		}

		[Fact]
		public void WaitsForPowerRetriesTheUploadAndFailsOnAnUnchangedVersion()
		{
			var rig = Connected("2.1.0");
			// The robot keeps reporting 2.1.0 after the upload, which the app must treat as a
			// failed update.
			rig.Robot.NewFirmware = "2.1.0";
			// A capacity of 29 in mode 2 keeps the power step open; at 30 in mode 3 its ready
			// button becomes usable.
			rig.Robot.ChangeBattery(29, 2);
			Tap("WiFiUpdate");
			Tap("RobotPowerReady");
			Assert.True(Active("RobotPower"));
			rig.Robot.ChangeBattery(30, 3);
			Rig.Until(() => Rig.Find<NewFirmwareUpdate>().wifiPowerSourceButton2.interactable);
			Tap("RobotPowerReady");

			// Off the robot's network the upload fails and is sent again.
			Rig.Until(() => rig.Robot.UploadsRefused >= 2, 300);
			// The refused uploads leave nothing stored on the robot.
			Assert.Null(rig.Robot.Uploaded);
			rig.Robot.JoinAccessPoint();
			Rig.Until(() => Active("UpdateFailed"), 300);
			Assert.NotNull(rig.Robot.Uploaded);
			// Try Again goes back to the power step, not straight to a new upload.
			Tap("TryAgain");
			Assert.True(Active("RobotPower"));
		}

		[Fact]
		public void UpdatesAnOldBoardOverTheHomeWiFi()
		{
			var rig = Connected("1.2.0", "Home");
			var u = Rig.Find<NewFirmwareUpdate>();
			// The old-board path uses the object named "Wi-Fi Update" and WiFiPowerReady, not
			// WiFiUpdate and RobotPowerReady.
			Tap("Wi-Fi Update");
			Tap("WiFiPowerReady");
			Assert.Equal("Home", u.wifiSSID.text);
			u.wifiPassword.Submit(Robot.DefaultNetworkPassword);
			Tap("WiFiConnect");

			// Old boards connect through the home network: Wi-Fi is switched off, the SSID and
			// password are set, and Wi-Fi is switched on again.
			byte wifiEnable = (byte)Commands.RoboGui.WIFI_ENABLE, ssid = (byte)Commands.RoboGui.SET_SSID, password = (byte)Commands.RoboGui.SET_PASSWORD;
			var sent = rig.Robot.Frames.Where(f => f.Command == wifiEnable || f.Command == ssid || f.Command == password).ToList();
			Assert.Equal(new[] { wifiEnable, ssid, password, wifiEnable }, sent.Select(f => f.Command));
			Assert.Equal(new byte[] { 0 }, sent[0].Body);
			// SSID and password bodies start with a length byte followed by the ASCII text; "Home"
			// is sent as {4, 'H', 'o', 'm', 'e'}.
			Assert.Equal("Home", Encoding.ASCII.GetString(sent[1].Body, 1, sent[1].Body[0]));
			Assert.Equal(Robot.DefaultNetworkPassword, Encoding.ASCII.GetString(sent[2].Body, 1, sent[2].Body[0]));
			Assert.Equal(new byte[] { 1 }, sent[3].Body);

			Rig.Until(() => Active("WiFiDownload"));
			// The download slider reaches 1 before the installing screen appears.
			Rig.Until(() => u.wifiDownloadSlider.value == 1);
			Rig.Until(() => Active("Installing"));
			Rig.Until(() => Active("UpdateSuccess"));
			// (The older dialog in the same scene asks for the install too.)
			Assert.Equal(new[] { new byte[] { 1, 0 }, new byte[] { 1, 1 } }, Updates(rig).Take(2));
		}

		[Fact]
		public void TheWiFiPathRemembersThePasswordForThatNetworkAndShowsAWrongOne()
		{
			var rig = Connected("1.2.0", "Home");
			var u = Rig.Find<NewFirmwareUpdate>();
			Tap("Wi-Fi Update");
			Tap("WiFiPowerReady");
			// The first visit to the network offers no stored password.
			Assert.Equal("", u.wifiPassword.text);
			u.wifiPassword.Submit("wrong");
			Tap("WiFiConnect");
			// The connect button is disabled while the attempt runs and enabled again once the
			// error message appears.
			Assert.False(u.wifiConnect.interactable);
			Rig.Until(() => u.wifiMessage.text == "Wrong Password or SSID, Please try again!");
			Assert.True(u.wifiConnect.interactable);
			// A rejected password starts no update.
			Assert.Empty(Updates(rig));

			Tap("WiFiBack");
			Tap("Wi-Fi Update");
			Tap("WiFiPowerReady");
			// The rejected password is still remembered for the same SSID.
			Assert.Equal("wrong", u.wifiPassword.text);

			rig.Plugin.WiFiSSID = "Cafe";
			Tap("WiFiBack");
			Tap("Wi-Fi Update");
			Tap("WiFiPowerReady");
			// A different phone network replaces the SSID and clears the password remembered for
			// Home.
			Assert.Equal("Cafe", u.wifiSSID.text);
			Assert.Equal("", u.wifiPassword.text);
		}

		[Fact]
		public void UpdatesAnOldBoardOverUsb()
		{
			var rig = Connected("1.2.0");
			Tap("UsbUpdate");
			Tap("UsbPowerReady");
			Tap("Mount");
			// Mounting sends MOUNT_USB with body {1}; unmounting, when the update starts, sends
			// {0}.
			Assert.Equal(new byte[] { 1 }, rig.Robot.Received(Commands.RoboGui.MOUNT_USB).Single());
			// The start item appears only on the last USB page, which is why the test selects page
			// 2 directly.
			Assert.False(Active("UsbStartUpdate"));
			// The user copies the image onto the mounted robot and swipes to the last step.
			rig.Robot.CopyImage(Image);
			Rig.Find<NewFirmwareUpdate>().usbPages.SelectPage(2, true);
			Tap("UsbStartUpdate");

			Assert.Equal(new byte[] { 0 }, rig.Robot.Received(Commands.RoboGui.MOUNT_USB)[1]);
			Assert.True(Active("Installing"));
			// The install request is not sent in the first 3.5 seconds after unmounting, only
			// later.
			Engine.Run(3.5f);
			Assert.Empty(Updates(rig));
			Rig.Until(() => Updates(rig).Length == 1);
			Assert.Equal(new byte[] { 1, 1 }, Updates(rig)[0]);
			Rig.Until(() => Active("UpdateSuccess"));
		}

		[Fact]
		public void TheUpdateDialogShowsEachUpdateStatus()
		{
			var rig = Connected("2.3.0", batteryMode: 0);
			var u = Rig.Find<NewFirmwareUpdate>();
			// Indexed by status byte; entry 3 is null because status 3 is skipped in the loop and
			// checked separately below.
			string[] expected = { "No update available.", "Connecting to the ", "Downloading the update.", null, "Update successfully installed!",
				"Your Robo is not connected to power source, please connect it!", "Unable to connect to the ", "Download interrupted, please try again!",
				"Failed to install update, please try again!" };
			foreach (byte status in new byte[] { 0, 1, 2, 4, 5, 6, 7, 8 })
			{
				rig.Robot.Send(Commands.RoboCommand.FIRMWARE_UPDATE, status);
				// Prefixes are compared because some messages, such as "Connecting to the ",
				// continue with more text.
				Rig.Until(() => u.wifiDownloadMessage.text.StartsWith(expected[status]));
			}
			Assert.Empty(Updates(rig));

			// Downloaded: the robot is told to install its copy.
			rig.Robot.Send(Commands.RoboCommand.FIRMWARE_UPDATE, 3);
			Rig.Until(() => Updates(rig).Length == 1);
			Assert.Equal(new byte[] { 1, 1 }, Updates(rig)[0]);
			// Status 3 also switches the dialog to its third update screen.
			Assert.True(u.updateScreen[2].activeSelf);
		}

		[Fact]
		public void TheOlderDialogAsksForWiFiAndInstallsOnlyOnPower()
		{
			var rig = Connected("1.2.0", "Home");
			FirmwareUpdateDialog d = OlderDialogsOnly();
			// The robot asks for Wi-Fi on its own, which opens the older dialog with the phone's
			// SSID filled in.
			rig.Robot.AskForWiFi();
			Rig.Until(() => Active("LegacyWiFiDialog"));
			Assert.Equal("Home", d.wifiSSID.text);
			d.wifiPassword.Submit(Robot.DefaultNetworkPassword);
			Tap("LegacyWiFiConnect");
			Rig.Until(() => !Active("LegacyWiFiDialog"));
			Assert.Equal(Robot.WiFiConnected, rig.Robot.WiFiStatus);

			Tap("Config");
			Tap("ConfigLaunchUpdate");
			Tap("LegacyPowerOk");
			Rig.Until(() => d.updateMessage.text == "Downloading the update (1.0/2.0MB)");
			// Mode 1 counts as unplugged and pauses the update, whatever the capacity.
			rig.Robot.ChangeBattery(80, 1);
			Rig.Until(() => d.updateMessage.text.StartsWith("Your Robo has been unplugged"));
			// Back on power at 29 in mode 2 is still too low: no install request follows.
			rig.Robot.ChangeBattery(29, 2);
			Engine.Run(1);
			Assert.Single(Updates(rig));

			// At 30 in mode 2 the install request {1, 1} goes out and the update completes.
			rig.Robot.ChangeBattery(30, 2);
			Rig.Until(() => d.updateMessage.text == "Update successfully installed!");
			Assert.Equal(new[] { new byte[] { 1, 0 }, new byte[] { 1, 1 } }, Updates(rig));
			Assert.True(d.updateSuccess.activeSelf);
			Tap("LegacyUpdateOk");
			Assert.False(d.gameObject.activeSelf);
		}

		[Fact]
		public void TheOlderDialogShowsEachUpdateStatusAndCancels()
		{
			var rig = Connected("1.2.0", batteryMode: 0);
			FirmwareUpdateDialog d = OlderDialogsOnly();
			Tap("Config");
			Tap("ConfigLaunchUpdate");
			string[] expected = { "No update available.", "Connecting to the ", "Downloading the update.", "Your Robo has been unplugged",
				"Update successfully installed!", "Your Robo is not connected to power source", "Unable to connect to the ",
				"Download interrupted, please try again!", "Failed to install update, please try again!" };
			// Cancel is shown only for statuses 1, 2, 3 and 7; the next check asserts Ok is shown
			// exactly when Cancel is not.
			bool[] cancel = { false, true, true, true, false, false, false, true, false };
			for (byte status = 0; status <= 8; status++)
			{
				rig.Robot.Send(Commands.RoboCommand.FIRMWARE_UPDATE, status);
				Rig.Until(() => d.updateMessage.text.StartsWith(expected[status]));
				Assert.Equal(cancel[status], d.updateCancel.gameObject.activeSelf);
				Assert.NotEqual(cancel[status], d.updateOk.gameObject.activeSelf);
			}
			Assert.Empty(Updates(rig));

			rig.Robot.Send(Commands.RoboCommand.FIRMWARE_UPDATE, 7);
			Rig.Until(() => d.updateCancel.gameObject.activeSelf);
			Tap("LegacyUpdateCancel");
			// Cancelling sends {0, 0} and closes the dialog.
			Assert.Equal(new byte[] { 0, 0 }, Updates(rig).Single());
			Assert.False(d.gameObject.activeSelf);
		}

		[Fact]
		public void TheOlderUsbPanelAndTheConfigPanelMountAndInstall()
		{
			var rig = Connected("1.2.0");
			FirmwareUpdateDialog d = OlderDialogsOnly();
			var usb = Rig.Find<FirmwareUSBUpdate>();
			Assert.True(usb.mount.interactable);
			// Nothing copied: the robot has no image to install.
			Tap("LegacyMount");
			Tap("LegacyUnmount");
			// Mount and unmount send {1} then {0}.
			Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 0 } }, rig.Robot.Received(Commands.RoboGui.MOUNT_USB));
			Rig.Until(() => d.updateMessage.text == "Failed to install update, please try again!");
			// Unmounting asks for the install even with no image copied, and the robot then
			// reports failure.
			Assert.Equal(new byte[] { 1, 1 }, Updates(rig).Single());
			// A failed install leaves the finish panel hidden.
			Assert.False(usb.finish.gameObject.activeSelf);
			Tap("LegacyUpdateOk");
			Tap("LegacyMount");
			rig.Robot.CopyImage(Image);
			Tap("LegacyUnmount");
			// With the image copied, the same mount and unmount sequence reaches the finish panel.
			Rig.Until(() => usb.finish.gameObject.activeSelf);
			Assert.Equal(new byte[] { 1, 1 }, Updates(rig)[1]);
			Assert.Equal("Your Robo is now up to date!", usb.finishText.text);

			Tap("Config");
			var config = Rig.Find<ConfigWindow>();
			Tap("ConfigMount");
			// The config panel's USB indicator turns green while the robot is mounted.
			Assert.Equal(Color.green, config.usb.color);
			Assert.True(rig.Robot.UsbMounted);
			// ConfigMount toggles: a second tap unmounts.
			Tap("ConfigMount");
			Assert.False(rig.Robot.UsbMounted);
			// ConfigUpdate sends a third install request on its own, without mounting.
			Tap("ConfigUpdate");
			Assert.Equal(new byte[] { 1, 1 }, Updates(rig)[2]);
		}

		[Fact]
		public void PutsTheRobotOnWiFi()
		{
			var rig = Connected("2.3.0", "Home", 0);
			var w = Rig.Find<WiFiDialog>();
			Assert.Equal("Home", w.ssidField.text);
			Tap("Config");
			// The password is only sent with RobotWiFiSend; the toggle then switches the robot's
			// Wi-Fi.
			w.passwordField.Submit("wrong");
			Tap("RobotWiFiSend");
			Tap("RobotWiFiToggle");
			Rig.Until(() => w.wifiStatus.text == "error");
			Assert.Equal("Cannot join Home: wrong SSID or password", w.detailedStatus.text);
			// The robot keeps the SSID and password that were sent, even though they failed.
			Assert.Equal("Home", rig.Robot.SSID);
			Assert.Equal("wrong", rig.Robot.Password);

			w.passwordField.Submit(Robot.DefaultNetworkPassword);
			Tap("RobotWiFiSend");
			Tap("RobotWiFiToggle");
			Rig.Until(() => w.wifiStatus.text == "disconnected");
			Tap("RobotWiFiToggle");
			Rig.Until(() => w.wifiStatus.text == "connected");
			Assert.Equal("Connected to Home", w.detailedStatus.text);
			// Each toggle flips the state: on (error), off, then on again.
			Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 0 }, new byte[] { 1 } }, rig.Robot.Received(Commands.RoboGui.WIFI_ENABLE));

			Tap("RobotWiFiRequestStatus");
			// Requesting status sends one GET_WIFI_STATUS, and the answer keeps the label at
			// "connected".
			Assert.Single(rig.Robot.Received(Commands.RoboGui.GET_WIFI_STATUS));
			Rig.Until(() => w.wifiStatus.text == "connected");
		}

		[Fact]
		public void RunsTheBoardTest()
		{
			var rig = Connected("2.1.0", batteryMode: 1);
			rig.Load(Example.BoardTestScene.Name);
			var t = Rig.Find<NewTestScenario>();
			// One battery request comes from connecting; the board test scene sends a second.
			Rig.Until(() => rig.Robot.Received(Commands.RoboCommand.BATTERY_REQUEST).Count == 2);
			Engine.Run(0.5f);
			// Battery mode 1 keeps the Done button disabled; a report in mode 2 enables it.
			Assert.False(t.batteryButtonDone.interactable);
			rig.Robot.ChangeBattery(80, 2);
			Rig.Until(() => t.batteryButtonDone.interactable);

			Tap("BatteryDone");
			Tap("OtaWiFiSettings");
			// As in the update dialog, opening the Wi-Fi settings sends the start request {1, 0}.
			Assert.Equal(new byte[] { 1, 0 }, Updates(rig).Single());
			Assert.Equal(1, rig.Plugin.WiFiSettingsOpened);
			rig.Robot.JoinAccessPoint();
			Assert.Equal("更新 - updating", t.otaLabel.text);
			Rig.Until(() => rig.Robot.Uploaded != null, 300);
			Rig.Until(() => Active("LongTermTest"));
			Assert.Equal("更新成功 - update successful", t.otaLabel.text);

			Tap("LongTermTest");
			// The long-term test is started with body {100}, and the app then returns to the
			// connection scene.
			Assert.Equal(new byte[] { 100 }, rig.Robot.Received(Commands.RoboGui.LONG_TEST).Single());
			Assert.Equal("connection", Engine.ActiveScene);
		}

		[Fact]
		public void TheBoardTestTellsOfAnUpdateThatLeftTheOldVersion()
		{
			var rig = Connected("2.1.0", batteryMode: 1);
			rig.Robot.NewFirmware = "2.1.0";
			rig.Load(Example.BoardTestScene.Name);
			var t = Rig.Find<NewTestScenario>();
			Engine.Run(0.5f);
			rig.Robot.ChangeBattery(80, 2);
			Rig.Until(() => t.batteryButtonDone.interactable);
			Tap("BatteryDone");
			Tap("OtaWiFiSettings");
			rig.Robot.JoinAccessPoint();
			// The spinner shows while the upload runs and hides once the result is known.
			Assert.True(t.spinner.activeSelf);
			Rig.Until(() => rig.Robot.Uploaded != null, 300);
			Rig.Until(() => !t.spinner.activeSelf);
			Assert.Equal("更新不成功，请再试一次 - update not successful, try again!", t.otaLabel.text);
			// A failed update does not offer the long-term test.
			Assert.False(Active("LongTermTest"));
		}
	}
}
