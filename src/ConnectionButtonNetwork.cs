using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for connecting over the network; a connected state runs the connection manager's start-up
/// sequence, a disconnected state restores the button.
/// </summary>
public class ConnectionButtonNetwork : MonoBehaviour {

	public string address;
	public int port;

	public GameObject button;
	public GameObject spinner;

	private RoboNetwork network;

	void Start() {
		// Expects a RoboNetwork in the scene; without one Start and OnDestroy throw.
		network = FindObjectOfType<RoboNetwork>();
		network.ConnectionStateChangedEvent += RefreshConnectionState;
	}

	void OnDestroy() {
		network.ConnectionStateChangedEvent -= RefreshConnectionState;
	}

	public void Connect() {
		network.Connect(address, port);

		button.SetActive(false);
		spinner.SetActive(true);
	}

	private void RefreshConnectionState(int state) {
		if (state == RoboPlugin.StateDisconnected) {
			button.SetActive(true);
			spinner.SetActive(false);
		} else if (state == RoboPlugin.StateConnected) {
			FindObjectOfType<ConnectionManager>().CharacteristicsDiscovered();
		}
	}
}
