/*
 * A scan-list button that connects to one discovered device and shows a spinner while connecting.
 * On disconnection it retries, restoring the button only after three attempts have failed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectionButton : MonoBehaviour {

	public string deviceId;
	public float time;

	public bool robo;

	public GameObject button;
	public GameObject spinner;

	private int attempts = 0;

	void Start() {
		RoboPlugin.ConnectionStateChangedEvent += RefreshConnectionState;
	}

	void OnDestroy() {
		RoboPlugin.ConnectionStateChangedEvent -= RefreshConnectionState;
	}

	public void Connect() {
		// Trace: 3 → a disconnect drops it to 2 and retries → 1 and retries → 0 restores the
		// button, making three connect calls in all.
		attempts = 3;
		RoboPlugin.ConnectDevice(deviceId);

		button.SetActive(false);
		spinner.SetActive(true);
	}

	private void RefreshConnectionState(int state) {
		if (state == RoboPlugin.StateDisconnected) {
			attempts--;

			if (attempts > 0) {
				RoboPlugin.ConnectDevice(deviceId);
			} else {
				button.SetActive(true);
				spinner.SetActive(false);
			}
		}
	}
}
