/*
 * Shows a low-battery notification whenever RoboInterface raises BatteryAlertEvent, subscribing in
 * Start and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class SystemAlerts : MonoBehaviour {
	public Transform batteryIcon;
	public Transform updateIcon;

	void Start() {
		RoboInterface.BatteryAlertEvent += OnBatteryAlert;
	}

	void OnDestroy() {
		RoboInterface.BatteryAlertEvent -= OnBatteryAlert;
	}

	void OnBatteryAlert() {
		NotificationManager.Instance.Notify("Robo battery is low, please connect to the charger.", 2, new Transform[]{ batteryIcon });
	}

	void OnFirmwareUpdate(byte status) {
		// Only status 1 produces a notification; other values are ignored.
		if(status == 1) {
			NotificationManager.Instance.Notify("New firmware update is available. Check robot's menu to update.", 2, new Transform[]{ updateIcon });
		}
	}
}
