/*
 * Shows "FW: <firmware> App: <app version>" in the Text on this object and rewrites it whenever
 * RoboInterface raises FirmwareVersionEvent.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class VersionLabel : MonoBehaviour {

	// Use this for initialization
	void Start () {
        RefreshVersion(RoboInterface.firmwareVersion);
        RefreshVersion(string.Empty);
        RoboInterface.FirmwareVersionEvent += RefreshVersion;
    }

    void OnDestroy () {
        // Unsubscribing keeps the static event from calling into a destroyed label.
        RoboInterface.FirmwareVersionEvent -= RefreshVersion;
    }

    void RefreshVersion (string version) {
        Text text = GetComponent<Text>();
        text.text = "FW: " + version + " App: " + Application.version;
    }
}
