/*
 * Shows a charging overlay while the robot is connected and reports battery mode 2 or 3, and hides
 * the other screen-space overlay canvases meanwhile. CheckThings recomputes this on battery
 * events, on disconnect, and on enable and disable. The help button shown depends on
 * RoboInterface.Robo_2.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChargingScreen : MonoBehaviour {
    public Canvas canvas;

    public InputField name;

    public Image batteryLevel;

    public Text batteryLabel;

    public GameObject oldHelpButton;

    public GameObject newHelpButton;

    Canvas[] hide;

    void Start() {
        // Overlay canvases are collected once, so canvases created later are not hidden.
        hide = FindObjectsOfType<Canvas>().Where(x => x.renderMode == RenderMode.ScreenSpaceOverlay).ToArray();

        RoboInterface.BatteryEvent += RoboInterface_BatteryEvent;
        RoboPlugin.ConnectionStateChangedEvent += RoboPlugin_ConnectionStateChangedEvent;

        batteryLevel.color = new Color32(0x01, 0xA3, 0x7C, 0xFF);

        CheckThings();
    }

    void OnDestroy() {
        RoboInterface.BatteryEvent -= RoboInterface_BatteryEvent;
        RoboPlugin.ConnectionStateChangedEvent -= RoboPlugin_ConnectionStateChangedEvent;
    }

    /// <summary>
    /// Each frame copies the robot name. Repeat wraps time into 0–5 seconds and Ceil steps it, so
    /// the fill climbs by 0.2 each second up to 1.0: at 7.3 s it is 3/5 = 0.6.
    /// </summary>
    void Update() {
        name.text = RoboPlugin.LastName;

        // Blink.
        batteryLevel.fillAmount = Mathf.Ceil(Mathf.Repeat(Time.time, 5)) / 5;
    }

    void RoboInterface_BatteryEvent(byte capacity, byte mode) { CheckThings(); }

    void RoboPlugin_ConnectionStateChangedEvent(int state) { if (state == RoboPlugin.StateDisconnected) CheckThings(); }

    void OnEnable() { CheckThings(); }

    void OnDisable() { CheckThings(); }

    void CheckThings() {
        var show = (RoboInterface.batteryMode == 2 || RoboInterface.batteryMode == 3) && RoboPlugin.ConnectionState == RoboPlugin.StateConnected;

        canvas.gameObject.SetActive(show);

        // OnEnable runs before Start, so hide can still be null on the first check.
        if (hide != null) {
            // So that we don't disable the entire prviewer.
            foreach (var hider in hide) {
                // Once this object is inactive, activeSelf is false and the overlays come back
                // even while show holds.
                if (hider) hider.gameObject.SetActive(!show || !gameObject.activeSelf);
            }
        }

        if (show) {
            oldHelpButton.SetActive(!RoboInterface.Robo_2);
            newHelpButton.SetActive(RoboInterface.Robo_2);
        }
    }

    public void Disconnect() {
        RoboPlugin.DisconnectDevice(false);
        SceneManager.LoadScene("my_robot");
    }
}
