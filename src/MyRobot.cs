/*
 * Drives the robot screen: a sliding strip of screens with navigation, the connected and
 * disconnected views, battery, module count, name editing, loudness and the firmware update check.
 * Start lays out the screens, subscribes to RoboInterface and ConnectionManager events, and fills
 * the views from the current state. OnDestroy removes the same handlers. Connecting and
 * disconnecting switch which of ConnectionManager and ReconnectionManager is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MyRobot : MonoBehaviour {

	public RectTransform container;
	public RectTransform[] screens;

	public RectTransform border;
	public GameObject navigation;
	public Button[] navigationButtons;

	public GameObject disconnectedScreen;
	public GameObject connectedScreen;

	public InputField name;
	public Image battery;
	public Text blocks;

	public GameObject showAllDevices;

	[Header("Loudness")]
	public Slider loudnessSlider;
	public Image loudnessButton;
	public GameObject[] loudnessWaves;
	public Sprite outlineCrossed;
	Sprite outlineRegular;
	public Transform loudnessBlock;

	ConnectionManager connectionManager;
    ReconnectionManager reconnectionManager;

	RectTransform rectTransform;

	public static int ScreenOnStartup = 0;

	public Text moduleUpdateText;
	bool moduleUpdateToggle = false;

	void Start() {
		rectTransform = GetComponent<RectTransform>();
		for (int i = 0; i < screens.Length; i++) {
			// Screen i is placed at (i + 0.5) widths and the container starts at -0.5 widths, so
			// screen 0 is centred. SelectScreen relies on this spacing.
			screens[i].localPosition = new Vector3((i + 0.5f) * rectTransform.rect.width, screens[i].localPosition.y, screens[i].localPosition.z);
		}
		container.localPosition = new Vector3(-0.5f * rectTransform.rect.width, 0, 0);
		// The starting sprite is stored before SetLoudness can swap in the crossed outline.
		outlineRegular = loudnessButton.sprite;
		Application.targetFrameRate = 60;
		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		RoboInterface.BatteryEvent += BatteryEvent;
		RoboInterface.FirmwareVersionEvent += FirmwareVersionEvent;
		RoboInterface.SoundLoudnessEvent += SoundLoudnessEvent;
		RoboInterface.ModuleUpdateEvent += ModuleUpdateEvent;
		connectionManager = FindObjectOfType<ConnectionManager>();
		reconnectionManager = FindObjectOfType<ReconnectionManager>();
		connectionManager.RoboConnectedEvent += OnRoboConnected;
		// When already connected, the handlers get the current configuration and battery state at
		// once. Otherwise the reconnection manager is switched off.
		if (RoboPlugin.ConnectionState == RoboPlugin.StateConnected) {
			connectionManager.enabled = false;
			RoboConfigurationEvent(RoboInterface.config);
			BatteryEvent(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
		} else {
            reconnectionManager.enabled = false;
        }
		ShowConnectedScreen(RoboPlugin.ConnectionState == RoboPlugin.StateConnected);
		SelectScreen(ScreenOnStartup, false);

		CompareFirmwareVersions();

		name.text = RoboPlugin.LastName;

		RefreshLoudness();
	}

	void ModuleUpdateEvent(byte address, byte index, byte status, byte type) {
		moduleUpdateText.text = type + "" + status;
	}

	public void ToggleModuleUpdate() {
		moduleUpdateToggle = !moduleUpdateToggle;
		moduleUpdateText.text = (moduleUpdateToggle) ? "Updating" : "...";
		RoboInterface.SetApplication(moduleUpdateToggle ? (byte) 2 : (byte) 1);
	}

	void OnDestroy() {
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
		RoboInterface.BatteryEvent -= BatteryEvent;
		RoboInterface.FirmwareVersionEvent -= FirmwareVersionEvent;
		RoboInterface.SoundLoudnessEvent -= SoundLoudnessEvent;
		RoboInterface.ModuleUpdateEvent -= ModuleUpdateEvent;
		connectionManager.RoboConnectedEvent -= OnRoboConnected;
	}

	void OnApplicationFocus(bool focus) {
		if (focus) {
			// Each time the app regains focus, the robot configuration is requested again.
			RoboInterface.RequestRoboConfiguration();
		}
	}

	void SoundLoudnessEvent(byte loudness) {
		SetLoudness(loudness);
	}

	public void LoudnessChanged(float value) {
		// Slider values are scaled by ten and rounded before SetLoudness, so a slider value of
		// 4.26 becomes 43.
		SetLoudness(Mathf.RoundToInt(value * 10));
	}

	void SetLoudness(int value) {
		loudnessSlider.value = value / 10;
		loudnessButton.sprite = value > 0 ? outlineRegular : outlineCrossed;
		for (int i = 0; i < loudnessWaves.Length; i++) {
			// Wave i appears when value exceeds i * 100 / the wave count in integer maths. With
			// four waves the thresholds are 0, 25, 50 and 75, so a value of 30 shows the first
			// two.
			loudnessWaves[i].SetActive(value > i * 100 / loudnessWaves.Length);
		}
	}

	bool loudnessVisible;
	public void ToggleLoudness() {
		loudnessVisible = !loudnessVisible;
		CanvasGroup group = loudnessSlider.GetComponent<CanvasGroup>();
		// Input is switched at the start of the toggle, so a slider that is fading out already
		// ignores clicks.
		group.blocksRaycasts = group.interactable = loudnessVisible;
		// Tweens from 0 to 1 when opening and from 1 to 0 when closing, over half a second. The
		// tween drives both the slider alpha and the block's y offset, which runs between 0 and
		// -210.
		TweenFactory.Tween(loudnessSlider, loudnessVisible ? 0f : 1f, loudnessVisible ? 1f : 0f, 0.5f, TweenScaleFunctions.QuarticEaseOut, (t) => {
			group.alpha = t.CurrentValue;
			Vector3 position = loudnessBlock.localPosition;
			position.y = -210 * t.CurrentValue;
			loudnessBlock.localPosition = position;
		});
	}

	void FirmwareVersionEvent(string version) {
		CompareFirmwareVersions();
	}

	void RoboConfigurationEvent(byte[] config) {
		int count = 0;
		// Counts the set bits across all 64 positions of configInt and shows the count as the
		// number of blocks.
		for (int i = 0; i < 64; i++) {
			if ((RoboInterface.configInt & 1L << i) != 0) {
				count++;
			}
		}
		blocks.text = count.ToString();
	}

	void BatteryEvent(byte capacity, byte mode) {
		// The fill steps in fifths, rounded up: capacity 45 gives Ceil(2.25) = 3, so 0.6. The
		// colour switches once capacity is 20 or below.
		battery.fillAmount = Mathf.Ceil(capacity / 20f) * 0.2f;
		battery.color = capacity > 20 ? new Color32(0x01, 0xA3, 0x7C, 0xFF) : new Color32(0xF1, 0x55, 0x58, 0xFF);
	}

	void OnRoboConnected() {
		// A new connection hands over from the connection manager to the reconnection manager and
		// refreshes the name, the view and the loudness.
		connectionManager.enabled = false;

		reconnectionManager.enabled = true;

		name.text = RoboPlugin.LastName;

		ShowConnectedScreen(true);

		RefreshLoudness();
	}


	void RefreshLoudness() {
		RoboInterface.SoundLoudness(false, 0);
	}

    public void SelectScreen(int index, bool animated) {
		HideDevices();
        for (int i = 0; i < screens.Length; i++) {
            // navigationButtons is indexed by screen, so it needs at least as many entries as
            // screens.
            navigationButtons[i].transform.localScale = (i == index) ? new Vector3(1.4f, 1.4f, 1) : Vector3.one;
        }
        border.localPosition = navigationButtons[index].transform.localPosition;
        // The negative offset centres the chosen screen. With width 1080 and index 1, the
        // container moves to -1620 while screen 1 sits at 1620.
        Vector3 position = new Vector3(-(index + 0.5f) * rectTransform.rect.width, 0, 0);
		if (animated) {
			TweenFactory.Tween(container, container.localPosition, position, 0.5f, TweenScaleFunctions.QuarticEaseInOut, (t) => {
				container.localPosition = t.CurrentValue;
			});
		} else {
			container.localPosition = position;
		}
	}

	public void SelectScreen(int index) {
		SelectScreen(index, true);
	}

	public void ShowConnectedScreen(bool connected) {
		HideDevices();
		disconnectedScreen.SetActive(!connected);
		connectedScreen.SetActive(connected);

		// Closing the loudness control here also resets loudnessVisible, so the control starts
		// hidden after reconnecting.
		if (!connected && loudnessVisible) {
			ToggleLoudness();
		}
	}

	void HideDevices() {
		showAllDevices.SetActive(true);
		connectionManager.ShowAllDevices(false);
	}

	public void SkipConnection() {
		SelectScreen(1);
		navigation.SetActive(true);
	}
	
	public void Disconnect() {
		reconnectionManager.enabled = false;
		connectionManager.enabled = true;
		ShowConnectedScreen(false);
		RoboPlugin.DisconnectDevice(true);
	}

	public void EndRename() {
		// An empty name reverts to the stored one. Only a changed name is sent to the robot and
		// saved, and then the robot is disconnected.
		if (name.text == string.Empty) {
			name.text = RoboPlugin.LastName;
		}
		name.ForceLabelUpdate();
		if (name.text != RoboPlugin.LastName) {
			RoboInterface.SetRoboName(name.text);
			RoboPlugin.LastName = name.text;
			Disconnect();
		}
	}

	public Text editButton;
	public Text editButtonLive;
	bool edit;
	bool editLive;

	public void ToggleEdit() {
		edit = !edit;
		// Edit mode toggles the cross on every CardCode currently in the scene. ToggleEdit2 does
		// the same for CardLive cards.
		CardCode[] cards = FindObjectsOfType<CardCode>();
		foreach (CardCode card in cards) {
			card.ShowCross(edit);
		}
		editButton.text = edit ? "Done" : "Edit";
	}

	public void ToggleEdit2() {
		editLive = !editLive;
		CardLive[] cards = FindObjectsOfType<CardLive>();
		foreach (CardLive card in cards) {
			card.ShowCross(editLive);
		}
		editButtonLive.text = editLive ? "Done" : "Edit";
	}

	public static string RemoteFirmwareVersion {
		get {
			return remoteFirmwareVersion;
		}
	}

	IEnumerator UpdateRemoteFirmwareVersion() {
		CompareFirmwareVersions();
		return null;
	}

	/// <summary>
	/// Shows the update dialog when the firmware is older than required. Robo_2 firmware is
	/// compared with 2.3.0 and other firmware with remoteFirmwareVersion, and firmware without
	/// long-message support counts as outdated. Any exception, such as an unparsable version
	/// string, is swallowed and shows nothing.
	/// </summary>
	void CompareFirmwareVersions() {
		bool newFirmware = false;
		try {
			if (RoboInterface.Robo_2) {
				Version version = new Version(RoboInterface.firmwareVersion);
				Version minVersion = new Version("2.3.0");
				newFirmware = version.CompareTo(minVersion) < 0;
			} else {
				// Without both a local and a remote version there is nothing to compare, so no
				// dialog is shown.
				if (RoboInterface.firmwareVersion == string.Empty || remoteFirmwareVersion == null) {
					return;
				}
				if (RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion)) {
					Version version = new Version(RoboInterface.firmwareVersion);
					Version minVersion = new Version(remoteFirmwareVersion);
					// For long-message firmware, the dialog also needs an active connection.
					newFirmware = version.CompareTo(minVersion) < 0 && RoboPlugin.ConnectionState == RoboPlugin.StateConnected;
				} else {
					newFirmware = true;
				}
				Debug.Log("firmware version=" + RoboInterface.firmwareVersion + " length=" + RoboInterface.firmwareVersion.Length);
				Debug.Log("remote version=" + remoteFirmwareVersion + " length=" + remoteFirmwareVersion.Length);
			}
			if (newFirmware) {
				newFirmwareUpdate.ShowDialog(false);
			}
		} catch {

		}
	}
	/// <summary>
	/// The minimum version for firmware other than Robo_2, also exposed through
	/// RemoteFirmwareVersion.
	/// </summary>
	static string remoteFirmwareVersion = "1.3.0";

	public NewFirmwareUpdate newFirmwareUpdate;

	static string showUpdateDialogOnce;

	readonly string FirmwareUrl = "http://firmware.example/firmware-check_1.4.3.html";
}
