/*
 * Shows the robot's firmware version in a Text, starting from the stored value and updating on
 * each FirmwareVersionEvent until destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmVersionLabel : MonoBehaviour {
    void Start() {
        RefreshVersion(RoboInterface.firmwareVersion);
        RoboInterface.FirmwareVersionEvent += RefreshVersion;
    }

    void OnDestroy() {
        RoboInterface.FirmwareVersionEvent -= RefreshVersion;
    }

    void RefreshVersion(string version) {
        Text text = GetComponent<Text>();
        text.text = version;
    }
}
