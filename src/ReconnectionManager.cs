/*
 * Tries to restore a dropped robot connection. A disconnected state starts a scan with a deadline
 * of timeout seconds. Finding the last device stops the scan and connects to it. When
 * characteristics are discovered, the start-up requests are resent. If the deadline passes first,
 * the scan stops and MyRobot disconnects.
 */
using UnityEngine;
using System;

public class ReconnectionManager : MonoBehaviour {

	public Transform disconnectIcon;

	public float timeout = 10;

	private WorkspaceCode workspace;
	private MyRobot myRobot;

	private float deadline;
	private bool reconnecting = false;

	private int oldState;

	void Awake() {
		workspace = FindObjectOfType<WorkspaceCode>();
		myRobot = FindObjectOfType<MyRobot>();

		RoboPlugin.DeviceDiscoveredEvent += CheckDevice;
		RoboPlugin.CharacteristicsDiscoveredEvent += ReconnectionFinished;
		RoboPlugin.ConnectionStateChangedEvent += StateChanged;

		Debug.Log("connected to: " + RoboPlugin.LastDevice);

		// The starting state is captured so the first change is compared against a real previous
		// state.
		oldState = RoboPlugin.ConnectionState;
	}

	void OnDestroy() {
		RoboPlugin.DeviceDiscoveredEvent -= CheckDevice;
		RoboPlugin.CharacteristicsDiscoveredEvent -= ReconnectionFinished;
		RoboPlugin.ConnectionStateChangedEvent -= StateChanged;
	}

	void Update() {
		if (reconnecting && deadline < Time.time) {
			Debug.Log("reconnection timeout");

			RoboPlugin.StopScan();
			reconnecting = false;

			if (myRobot) {
				myRobot.Disconnect();
			}
		}
	}

	private void CheckDevice(string identifier, string name) {
		if (!enabled) {
			return;
		}

		Debug.Log("found: " + identifier);

		if (identifier.Equals(RoboPlugin.LastDevice)) {
			RoboPlugin.StopScan();
			RoboPlugin.ConnectDevice(identifier);
		}
	}

	private void ReconnectionFinished() {
		if (!reconnecting) {
			return;
		}
		// The reconnecting flag limits this to connections made by this recovery and not ordinary
		// connections.
		reconnecting = false;

		Debug.Log("reconnected!");

		RoboInterface.SetApplication(1);
		RoboInterface.SendTime();
		RoboInterface.RequestFirmwareVersion();
		RoboInterface.RequestBattery();
		RoboInterface.RequestRoboConfiguration();

		if (workspace && workspace.Running) {
			// Toggling twice stops and restarts a program that was running, so it resumes on the
			// restored link.
			workspace.ToggleRun();
			workspace.ToggleRun();
		}
	}

	private void StateChanged(int state) {
		if (enabled && state == RoboPlugin.StateDisconnected) {
			// Only a drop from StateConnected is announced, so failed reconnect attempts do not repeat
			// the message.
			if (oldState == RoboPlugin.StateConnected && disconnectIcon != null) {
				NotificationManager.Instance.Notify("Your robot was disconnected.", 2.0f, new Transform[] { disconnectIcon }, null);
			}

			Debug.Log("trying to reconnect");

			reconnecting = true;
			// Each disconnected state restarts the window: with timeout 10, a drop at t=3 sets the
			// deadline to 13, and a failed attempt at t=8 moves it to 18.
			deadline = Time.time + timeout;

			RoboPlugin.StartScan();
		}

		oldState = state;
	}
}
