using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VersionLabel : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Shows the version already known at start, then follows later changes.
        RefreshVersion(RoboInterface.firmwareVersion);
        RoboInterface.FirmwareVersionEvent += RefreshVersion;
    }

    void OnDestroy () {
        // Unsubscribes from the static event; without this, the event would keep calling into a
        // destroyed label.
        RoboInterface.FirmwareVersionEvent -= RefreshVersion;
    }

    void RefreshVersion (string version) {
        Text text = GetComponent<Text>();
        text.text = "FW: " + version + " App: " + Application.version;
    }
}
