using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The my_robot scene's firmware update dialog (NewFirmwareUpdate), the older firmware dialogs
	/// (FirmwareUpdateDialog, FirmwareUSBUpdate), and the config panel (ConfigWindow) with the
	/// robot's Wi-Fi settings (WiFiDialog), as the scene would hold them.
	/// </summary>
	public static class FirmwareParts
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(Build);
		}

		static void Build(MyRobotScene s)
		{
			s.myRobot.newFirmwareUpdate = NewFirmwareUpdate();
			FirmwareUpdateDialog legacy = LegacyDialog(s);
			LegacyUsb(s);
			Config(s, legacy);
		}

		/// <summary>
		/// The update dialog on its own canvas, hidden until opened. Screens: updateScreen 0 choose,
		/// 1 (unused), 2 installing, 3 success, 4 failure; usbScreen 0 power, 1 steps; wifiScreen 0
		/// credentials, 1 power, 2 download (old board), 3 join the robot's network, 4 power (new board).
		/// </summary>
		static NewFirmwareUpdate NewFirmwareUpdate()
		{
			var u = new GameObject("FirmwareUpdate").AddComponent<NewFirmwareUpdate>();
			GameObject canvas = Ui.Canvas("FirmwareCanvas");
			canvas.transform.SetParent(u.transform, false);
			canvas.SetActive(false);
			u.canvas = canvas.GetComponent<Canvas>();
			u.mainLabel = Ui.Text(canvas, "FirmwareTitle", "Firmware update");
			u.oldHelpButton = Ui.Object(canvas, "FirmwareOldHelp");
			u.newHelpButton = Ui.Object(canvas, "FirmwareNewHelp");
			u.backButton = Ui.Button(canvas, "FirmwareBack", u.HideDialog).gameObject;
			u.skipButton = Ui.Button(canvas, "FirmwareSkip", u.HideDialog).gameObject;

			u.updateScreen = new[] { "ChooseUpdate", "UpdateScreen1", "Installing", "UpdateSuccess", "UpdateFailed" }.Select(n => Ui.Inactive(canvas, n)).ToArray();
			u.usbScreen = new[] { "UsbPower", "UsbSteps" }.Select(n => Ui.Inactive(canvas, n)).ToArray();
			u.wifiScreen = new[] { "WiFiCredentials", "WiFiPower", "WiFiDownload", "JoinRobotWiFi", "RobotPower" }.Select(n => Ui.Inactive(canvas, n)).ToArray();

			GameObject choose = u.updateScreen[0];
			u.wifiUpdateButton = Ui.Button(choose, "WiFiUpdate", u.GoToWiFiPowerSource);
			Ui.Text(u.wifiUpdateButton.gameObject, "Label", "Wi-Fi Update");
			u.usbUpdateButton = Ui.Button(choose, "UsbUpdate", null);
			u.usbUpdateButton.onClick.AddPersistentListener(() => u.ShowScreen(u.usbScreen[0]));

			u.wifiProgress = Ui.Image(u.updateScreen[2], "UpdateProgress");
			u.wifiDot = Ui.Image(u.updateScreen[2], "UpdateDot");
			Ui.Button(u.updateScreen[3], "UpdateDone", u.HideDialog);
			Ui.Button(u.updateScreen[4], "TryAgain", u.TryAgain);

			// USB: on power, then the steps (mount, copy the file, unmount), the last with the start button.
			u.usbPowerSourceButton = Ui.Button(u.usbScreen[0], "UsbPowerReady", null);
			u.usbPowerSourceButton.onClick.AddPersistentListener(() => u.ShowScreen(u.usbScreen[1]));
			u.usbPages = Ui.Add<Pages>(u.usbScreen[1], "UsbPages");
			u.usbPages.dot = Ui.Sprite("dot");
			u.usbPages.indicatorContainer = Ui.Object(u.usbPages, "UsbDots").GetComponent<RectTransform>();
			u.usbPages.pages = new[] { "UsbMountPage", "UsbCopyPage", "UsbUnmountPage" }.Select(n => Ui.Object(u.usbPages, n).GetComponent<RectTransform>()).ToArray();
			u.usbPages.onPageChanged = new Pages.PageChangedEvent();
			u.usbPages.onPageChanged.AddPersistentListener(u.UsbPageChanged);
			Ui.Button(u.usbPages.pages[0].gameObject, "Mount", u.Mount);
			u.usbStartUpdateButton = Ui.Button(u.usbScreen[1], "UsbStartUpdate", u.Unmount);
			u.usbStartUpdateButton.onClick.AddPersistentListener(() => u.ShowScreen(u.updateScreen[2]));

			// Wi-Fi, old board: on power, then the robot joins the home network and downloads.
			u.wifiPowerSourceButton = Ui.Button(u.wifiScreen[1], "WiFiPowerReady", u.NextToWiFiScreen);
			Ui.Button(u.wifiScreen[1], "WiFiPowerBack", u.BackFromWiFiScreen);
			GameObject credentials = u.wifiScreen[0];
			u.wifiSSID = Ui.Input(credentials, "WiFiSSID");
			u.wifiPassword = Ui.Input(credentials, "WiFiPassword");
			u.wifiMessage = Ui.Text(credentials, "WiFiMessage");
			u.wifiSpinner = Ui.Inactive(credentials, "WiFiSpinner");
			u.wifiConnect = Ui.Button(credentials, "WiFiConnect", u.WiFiConnect);
			Ui.Button(credentials, "WiFiBack", u.BackFromWiFiScreen);
			u.wifiDownloadMessage = Ui.Text(u.wifiScreen[2], "WiFiDownloadMessage");
			u.wifiDownloadSlider = Ui.Slider(u.wifiScreen[2], "WiFiDownloadProgress", 0, 1);

			// Wi-Fi, new board: on power, then the phone joins the robot's network and uploads.
			u.wifiPowerSourceButton2 = Ui.Button(u.wifiScreen[4], "RobotPowerReady", u.NextToWiFiScreen);
			Ui.Button(u.wifiScreen[4], "RobotPowerBack", u.BackFromWiFiScreen);
			GameObject join = u.wifiScreen[3];
			u.wifiName = Ui.Text(join, "RobotWiFiName");
			Button settings = Ui.Button(join, "OpenWiFiSettings", u.OpenWiFiSettings);
			u.wifiNextPluginButton = Ui.Text(settings.gameObject, "Label");
			Ui.Button(join, "JoinBack", u.BackFromWiFi4Screen);
			return u;
		}

		/// <summary>The older dialogs: Wi-Fi (asked for by the robot), power source, update status.</summary>
		static FirmwareUpdateDialog LegacyDialog(MyRobotScene s)
		{
			FirmwareUpdateDialog d = Ui.Add<FirmwareUpdateDialog>(s.canvas, "LegacyFirmwareUpdate");
			GameObject root = d.gameObject;

			d.wifiDialog = Ui.Inactive(root, "LegacyWiFiDialog");
			d.wifiSSID = Ui.Input(d.wifiDialog, "LegacySSID");
			d.wifiPassword = Ui.Input(d.wifiDialog, "LegacyPassword");
			d.wifiMessage = Ui.Text(d.wifiDialog, "LegacyWiFiMessage");
			d.wifiSpinner = Ui.Inactive(d.wifiDialog, "LegacyWiFiSpinner");
			d.wifiConnect = Ui.Button(d.wifiDialog, "LegacyWiFiConnect", d.WiFiConnect);

			d.powerDialog = Ui.Inactive(root, "LegacyPowerDialog");
			d.powerOk = Ui.Button(d.powerDialog, "LegacyPowerOk", d.StartFirmwareUpdate);

			d.updateDialog = Ui.Inactive(root, "LegacyUpdateDialog");
			GameObject update = d.updateDialog;
			d.updateMessage = Ui.Text(update, "LegacyUpdateMessage");
			d.updateOk = Ui.Button(update, "LegacyUpdateOk", d.UpdateOk);
			d.updateCancel = Ui.Button(update, "LegacyUpdateCancel", d.Cancel);
			d.updateCloud = Ui.Object(update, "LegacyCloud");
			d.updateDownload = Ui.Object(update, "LegacyDownload");
			d.updateFail = Ui.Object(update, "LegacyFail");
			d.updateSuccess = Ui.Object(update, "LegacySuccess");
			d.updateIndicator = Ui.Object(update, "LegacyIndicator");
			d.updateProgress = Ui.Object(update, "LegacyProgress");
			d.updateFill = Ui.Image(d.updateProgress, "LegacyFill");
			return d;
		}

		/// <summary>The older USB update: mount, copy, unmount; a finish page slides in once updated.</summary>
		static void LegacyUsb(MyRobotScene s)
		{
			FirmwareUSBUpdate u = Ui.Add<FirmwareUSBUpdate>(s.canvas, "LegacyUsbUpdate");
			u.flow = Ui.Add<FlowLayout>(u.gameObject, "LegacyUsbFlow");
			GameObject main = Ui.Object(u.flow, "LegacyUsbMain");
			main.AddComponent<CanvasGroup>();
			u.flow.main = main.GetComponent<RectTransform>();
			u.mount = Ui.Button(main, "LegacyMount", u.Mount);
			Ui.Button(main, "LegacyUnmount", u.Unmount);
			GameObject finish = Ui.Inactive(u.flow.gameObject, "LegacyUsbFinish");
			finish.AddComponent<CanvasGroup>();
			u.finish = finish.GetComponent<RectTransform>();
			u.finishText = Ui.Text(finish, "LegacyUsbFinishText");
		}

		/// <summary>
		/// The config panel that slides up from the bottom of the connected screen: update, USB mount and
		/// the older update dialog (old boards only), the firmware and app versions, and the robot's Wi-Fi
		/// settings. Its items start once a robot is connected, so they know its firmware.
		/// </summary>
		static void Config(MyRobotScene s, FirmwareUpdateDialog legacy)
		{
			ConfigWindow c = Ui.Add<ConfigWindow>(s.connectedScreen, "ConfigWindow");
			GameObject panel = c.gameObject;
			panel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 600);
			Ui.Button(s.connectedScreen, "Config", null).onClick.AddPersistentListener(() => c.Show(true));
			c.tapToHide = Ui.Button(s.canvas, "ConfigTapToHide", null).gameObject;
			c.tapToHide.GetComponent<Button>().onClick.AddPersistentListener(() => c.Show(false));
			c.tapToHide.SetActive(false);

			Ui.Button(panel, "ConfigUpdate", c.UpdateCommand);
			c.usb = Ui.Button(panel, "ConfigMount", c.ToggleMountCommand).GetComponent<Image>();
			OldBoardOnly(c.usb.gameObject);
			Ui.Button(panel, "ConfigBugReport", c.BugReport);
			OldBoardOnly(Ui.Button(panel, "ConfigLaunchUpdate", legacy.Launch).gameObject);
			Ui.Text(panel, "FirmwareVersion").gameObject.AddComponent<FirmVersionLabel>();
			Ui.Text(panel, "AppVersion").gameObject.AddComponent<AppVersionLabel>();

			WiFiDialog w = Ui.Add<WiFiDialog>(panel, "RobotWiFi");
			w.ssidField = Ui.Input(w.gameObject, "RobotWiFiSSID");
			w.passwordField = Ui.Input(w.gameObject, "RobotWiFiPassword");
			w.wifiStatus = Ui.Text(w.gameObject, "RobotWiFiStatus");
			w.detailedStatus = Ui.Text(w.gameObject, "RobotWiFiDetails");
			Ui.Button(w.gameObject, "RobotWiFiSend", w.SendInfo);
			Ui.Button(w.gameObject, "RobotWiFiToggle", w.ToggleWiFi);
			Ui.Button(w.gameObject, "RobotWiFiRequestStatus", w.RequestStatus);
		}

		/// <summary>An item for boards before 2.x, hidden on a 2.x board.</summary>
		static void OldBoardOnly(GameObject item)
		{
			var firmware = item.AddComponent<ModuleVisibleFirmware>();
			firmware.longMessage = false;
			firmware.newBoard = false;
		}
	}
}
