/*
 * Shows the robot's Wi-Fi state and sends Wi-Fi settings to it. Status events update two labels
 * and are subscribed in `Start` and removed in `OnDestroy`. The public methods toggle the Wi-Fi
 * manager, send the SSID and password, and request a fresh status.
 */
using UnityEngine;
using UnityEngine.UI;

public class WiFiDialog : MonoBehaviour {

	public InputField ssidField;
	public InputField passwordField;

	public Text detailedStatus;
	public Text wifiStatus;

	// Use this for initialization
	void Start () {
		// Restore SSID in case we are coming back from another activity.
		string ssid = RoboPlugin.GetWiFiSSID();
		if (ssid != null) {
			ssidField.text = ssid;
		}

		RoboInterface.WiFiStatusStringEvent += RoboInterface_WiFiStatusStringEvent;
		RoboInterface.WiFiStatusEvent += RoboInterface_WiFiStatusEvent;
	}

	void RoboInterface_WiFiStatusEvent (byte status)
	{
		switch (status) {
		case 0:
			wifiStatus.text = "unknown";
			break;
		case 1:
			wifiStatus.text = "disconnected";
			break;
		case 2:
			wifiStatus.text = "connecting";
			break;
		case 3:
			wifiStatus.text = "connected";
			break;
		case 4:
			wifiStatus.text = "error";
			break;
		default:
			// Status codes outside 0 to 4 are shown as their raw number.
			wifiStatus.text = "" + status;
			break;
		}
	}

	void RoboInterface_WiFiStatusStringEvent (string status)
	{
		detailedStatus.text = status;
	}

	void OnDestroy () {
		RoboInterface.WiFiStatusStringEvent -= RoboInterface_WiFiStatusStringEvent;
		RoboInterface.WiFiStatusEvent -= RoboInterface_WiFiStatusEvent;
	}

	bool wifiEnabled = false;
	public void ToggleWiFi() {
		// The flag lives only in this dialog and starts false, so the first toggle always sends
		// On, whatever state the robot is in.
		wifiEnabled = !wifiEnabled;
		RoboInterface.SetWiFiManager((byte)(wifiEnabled ? WiFiManager.On : WiFiManager.Off));
	}

	public void SendInfo() {
		RoboInterface.SetWiFiSSID(ssidField.text);
		RoboInterface.SetWiFiPassword(passwordField.text);
	}

	public void RequestStatus() {
		RoboInterface.RequestWiFiStatus();
	}
}
