/*
 * Runs device scanning while the component is enabled and keeps one ConnectionButton per device
 * identifier. Robot devices, whose names start with "RW_", are always shown, and other devices
 * only when ShowAllDevices is on. A button not reported again within 5 s is destroyed. The scan
 * restarts every 10 s while disconnected. When the robot's configuration arrives, scanning stops
 * and RoboConnectedEvent is raised.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ConnectionManager : MonoBehaviour {
	public delegate void RoboConnectedEventHandler();
	public event RoboConnectedEventHandler RoboConnectedEvent;

	public Transform layout;
	public GameObject spinner;

	public ConnectionButton buttonPrefab;

	private Dictionary<string, ConnectionButton> buttons = new Dictionary<string, ConnectionButton>();
	private bool showAllDevices = false;

	private bool scanning = false;
	private float startScanTime;

	void Awake() {
		RoboPlugin.DeviceDiscoveredEvent += AddDevice;
		RoboPlugin.CharacteristicsDiscoveredEvent += CharacteristicsDiscovered;
		RoboInterface.RoboConfigurationEvent += RoboInterface_RoboConfigurationEvent;
	}

	void RoboInterface_RoboConfigurationEvent(byte[] config) {
		if (!enabled) {
			return;
		}

		StopScan();

		if (RoboConnectedEvent != null) {
			RoboConnectedEvent();
		}
	}

	void OnDestroy() {
		RoboPlugin.DeviceDiscoveredEvent -= AddDevice;
		RoboPlugin.CharacteristicsDiscoveredEvent -= CharacteristicsDiscovered;
		RoboInterface.RoboConfigurationEvent -= RoboInterface_RoboConfigurationEvent;

		StopScan();
	}

	void OnEnable() {
		// The scan start is handed to UnityThreadRunner instead of being called here directly.
		UnityThreadRunner.AddCommand(() => { StartScan(); });
	}

	void OnDisable() {
		StopScan();

		ConnectionButton[] active = buttons.Values.ToArray();

		foreach (ConnectionButton button in active) {
			Destroy(button.gameObject);
		}

		buttons.Clear();
	}

	public void ShowAllDevices(bool show) {
		showAllDevices = show;

		foreach (var button in buttons.Values) {
			if (!button.robo) {
				button.gameObject.SetActive(showAllDevices);
			}
		}
	}

	private void AddDevice(string identifier, string name) {
		if (!enabled) {
			return;
		}

		if (name == null || name.Length == 0) {
			return;
		}

		Debug.Log("AddDevice: " + identifier + " name: " + name);

		ConnectionButton button;

		// A device reported again reuses its button, so the dictionary holds at most one button
		// per identifier.
		if (buttons.ContainsKey(identifier)) {
			button = buttons[identifier];
		} else {
			button = Instantiate(buttonPrefab);
			button.transform.SetParent(layout, false);

			button.deviceId = identifier;
			buttons.Add(identifier, button);
		}

		// For example "RW_Rover" marks the button as a robot and shows "Rover". The robo flag is
		// never cleared once set.
		if (name.StartsWith("RW_")) {
			button.robo = true;
			name = name.Substring(3);
		}

		if (!button.robo && !showAllDevices) {
			button.gameObject.SetActive(false);
		}

		// Names longer than 16 characters are cut to 16 followed by "...".
		button.GetComponentInChildren<Text>(true).text = name.Length > 16 ? name.Substring(0, 16) + "..." : name;
		// Refreshing this time keeps the button alive; Update destroys it once 5 s pass without a
		// new report.
		button.time = Time.time;

		if (spinner) {
			if (button.robo || showAllDevices) {
				spinner.SetActive(false);
			}
		}
	}

	// Also run by ConnectionButtonNetwork once its network link connects.
	public void CharacteristicsDiscovered() {
		if (!enabled) {
			return;
		}

		// Start-up sequence: set the application mode, sync time, then request firmware, battery
		// and configuration. The configuration reply triggers
		// RoboInterface_RoboConfigurationEvent.
		RoboInterface.SetApplication(1);
		RoboInterface.SendTime();
		RoboInterface.RequestFirmwareVersion();
		RoboInterface.RequestBattery();
		RoboInterface.RequestRoboConfiguration();
	}

	public void StartScan() {
		// The scanning flag makes StartScan and StopScan idempotent, so the plugin is never
		// started or stopped twice in a row.
		if (scanning) {
			return;
		}
		scanning = true;

		startScanTime = Time.time;
		RoboPlugin.StartScan();
	}

	public void StopScan() {
		if (!scanning) {
			return;
		}
		scanning = false;

		RoboPlugin.StopScan();
	}

	// Update is called once per frame
	void Update() {
		// Restarting only while disconnected keeps the scan from being cycled during an active
		// connection.
		if (scanning && Time.time - startScanTime >= 10 && RoboPlugin.ConnectionState == RoboPlugin.StateDisconnected) {
			StopScan();
			StartScan();

			Debug.Log("Restarting scan");
		}

		// The values are copied first because the loop removes entries from the dictionary, which
		// would break direct enumeration.
		ConnectionButton[] active = buttons.Values.ToArray();

		foreach (ConnectionButton button in active) {
			if (Time.time - button.time >= 5) {
				buttons.Remove(button.deviceId);
				Destroy(button.gameObject);
			}
		}

		// With no devices shown the spinner shows again.
		if (!buttons.Values.Any(b => b.robo || showAllDevices) && spinner) {
			spinner.SetActive(true);
		}
	}
}
