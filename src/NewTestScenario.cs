/*
 * Runs a test flow that first waits for the battery to report both mode 1 and some other mode. It
 * then pushes a bundled update.bin over HTTP and judges the result from firmware version reports.
 * The first report is stored as the starting version. A later differing report, or any report
 * after the upload finished, is judged against 2.3.0 as up to date, successful or failed. A pass
 * reveals the long-term test button, which starts that test and returns to the connection scene.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class NewTestScenario : MonoBehaviour {
    public GameObject chargingScreen;
    public GameObject otaScreen;
    public Button batteryButtonDone;
    public Text otaLabel;
    public Button longTermTestButton;
    public GameObject spinner;
    public Button wifiSettingsButton;


    private string oldVersion;
    private int batteryState;
    private Coroutine coroutine;
    private bool updateStarted = false;

    private void Start() {
        RoboInterface.BatteryEvent += RoboInterface_BatteryEvent;
        RoboInterface.FirmwareVersionEvent += RoboInterface_FirmwareVersionEvent;
        RoboInterface.RequestBattery();
        RoboInterface.RequestFirmwareVersion();
    }

    private void OnDestroy() {
        RoboInterface.BatteryEvent -= RoboInterface_BatteryEvent;
        RoboInterface.FirmwareVersionEvent -= RoboInterface_FirmwareVersionEvent;
    }

    /// <summary>
    /// Checked on every focus change; only the robot network name "ROBO-OTA" switches the label to
    /// updating and shows the spinner.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (RoboPlugin.GetWiFiSSID() == "ROBO-OTA") {
            otaLabel.text = "更新 - updating";
            spinner.SetActive(true);
        }
    }



    /// <summary>
    /// Bit 1 records a mode-1 report and bit 2 any other mode. Done is enabled only after both have
    /// been seen; for example, mode 1 and then mode 2 give 3.
    /// </summary>
    private void RoboInterface_BatteryEvent(byte capacity, byte mode) {
        if (mode == 1) {
            batteryState |= 1;
        } else {
            batteryState |= 2;
        }

        if (batteryState == 3) {
            batteryButtonDone.interactable = true;
        }
    }

    /// <summary>
    /// Any version report ends a running upload before the report is judged.
    /// </summary>
    private void RoboInterface_FirmwareVersionEvent(string version) {
        if (coroutine != null) {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        // The first report (oldVersion null) is the version before the update; a later different
        // version, or any version once the upload is done, is the result.
        if (oldVersion != version || updateStarted) {
            spinner.SetActive(false);
            // 2.3.0 on the first report means no update was needed; 2.3.0 after an earlier report
            // means the update succeeded. Any other version after an earlier report is a failure.
            if (version == "2.3.0") {
                if (oldVersion == null) {
                    otaLabel.text = "固件已经是最新的 - firmware already up to date";
                    wifiSettingsButton.gameObject.SetActive(false);
                } else {
                    otaLabel.text = "更新成功 - update successful";
                }
                longTermTestButton.gameObject.SetActive(true);
            } else if (oldVersion != null) {
                otaLabel.text = "更新不成功，请再试一次 - update not successful, try again!";
            }
            oldVersion = version;
        }
    }

    /// <summary>
    /// Switches from the charging screen to the update screen and starts the upload, keeping its
    /// handle so a version report can stop it.
    /// </summary>
    public void GoToOTAScreen() {
        chargingScreen.SetActive(false);
        otaScreen.SetActive(true);
        coroutine = StartCoroutine(PutCoroutine("update.bin"));
    }

    /// <summary>
    /// Requests a network update on the robot, hides the button and opens the phone's Wi-Fi
    /// settings.
    /// </summary>
    public void OpenWiFiSettings() {
        RoboInterface.FirmwareUpdate(forceStart: true, useLocalFile: false);
        wifiSettingsButton.gameObject.SetActive(false);
        RoboPlugin.OpenWiFiSettings();
    }

    /// <summary>
    /// Unlike the dialog's version, each attempt waits for completion with a 10-second timeout and
    /// retries on error. After a success it sets updateStarted so that the next version report
    /// counts as the result.
    /// </summary>
    IEnumerator PutCoroutine(string name) {
        string path = Path.Combine(Application.streamingAssetsPath, name);
        byte[] data;

        if (path.Contains("://")) {
            var www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            data = www.downloadHandler.data;
            www.Dispose();
        } else {
            data = File.ReadAllBytes(path);
        }

        while(true) {
            var www = UnityWebRequest.Put("http://192.168.4.1:8032", data);
            www.timeout = 10;
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError) {
                Debug.Log("error: " + www.error + " code: " + www.responseCode);
                www.Dispose();
            } else {
                Debug.Log("Put upload complete!");
                www.Dispose();
                break;
            }
        }

        otaLabel.text = "Updating...";

        updateStarted = true;
    }

    /// <summary>
    /// Starts the long test with 100, drops the connection and loads the connection scene.
    /// </summary>
    public void StartLongTermTest() {
        RoboInterface.StartLongTest(100);

        RoboPlugin.DisconnectDevice(false);
        SceneManager.LoadScene("connection");
    }
}
