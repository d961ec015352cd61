/*
 * Runs a firmware update dialog for the robot with three paths: a USB path that installs from a
 * local file, a Wi-Fi path where the robot downloads the update itself, and a Robo_2 path where
 * the app pushes the bundled update.bin over HTTP. Robot and plugin events subscribed in Start
 * move the dialog between screens. Wi-Fi status 3 starts the download, and firmware-update status
 * 3 starts the install. A firmware version report that arrives while updateStarted is set picks
 * the result screen. ShowDialog and HideDialog switch the charging screen, notifications and the
 * reconnection timeout together, so they are meant to be called in pairs.
 */
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using DigitalRuby.Tween;

public class NewFirmwareUpdate : MonoBehaviour {
    public Canvas canvas;
    public GameObject oldHelpButton;
    public GameObject newHelpButton;

    [Header("Screens")]
    public GameObject[] updateScreen;
    public GameObject[] usbScreen;
    /// <summary>
    /// Used by index: [0] is the credentials form, [1] the power-source step for older models, [2]
    /// the download screen once the robot is connected, [3] the Robo_2 waiting screen, and [4] the
    /// Robo_2 power-source step.
    /// </summary>
    public GameObject[] wifiScreen;

    public GameObject backButton;
    public GameObject skipButton;
    public Text mainLabel;

    [Header("USB")]
    public Button usbUpdateButton;
    public Button usbPowerSourceButton;
    public Button usbStartUpdateButton;
    public Pages usbPages;

    [Header("Wi-Fi")]
    public Button wifiUpdateButton;
    public InputField wifiSSID;
    public InputField wifiPassword;
    public Text wifiMessage;
    public GameObject wifiSpinner;
    public Button wifiConnect;
    public Button wifiPowerSourceButton;
    public Button wifiPowerSourceButton2;
    public Text wifiDownloadMessage;
    public Slider wifiDownloadSlider;
    public Text wifiNextPluginButton;
    public Image wifiProgress;
    public Image wifiDot;
    public Text wifiName;

    [Header("Small Screen")]
    public RectTransform[] topTransforms;
    public RectTransform[] bottomTransforms;

    private ChargingScreen chargingScreen;
    private NotificationManager notificationManager;
    private ReconnectionManager reconnectionManager;

    private Coroutine coroutine;
    /// <summary>
    /// Set whenever an install or upload is triggered; the next firmware version report then
    /// selects a result screen and clears the flag.
    /// </summary>
    private bool updateStarted = false;
    /// <summary>
    /// Set by WiFiConnect so that a status 1 arriving before status 2 leaves the spinner and the
    /// disabled Connect button in place; the first status 2 clears it.
    /// </summary>
    private bool ignoreFirstDisconnected = false;


    /// <summary>
    /// The three managers must exist in the scene; ShowDialog and HideDialog use them without null
    /// checks, so a missing one throws there.
    /// </summary>
    private void Awake() {
        chargingScreen = FindObjectOfType<ChargingScreen>();
        notificationManager = FindObjectOfType<NotificationManager>();
        reconnectionManager = FindObjectOfType<ReconnectionManager>();
    }

    private void Start() {
        RoboInterface.FirmwareVersionEvent += FirmwareVersionChanged;
        RoboInterface.BatteryEvent += BatteryChanged;
        RoboInterface.WiFiStatusEvent += WiFiStatusChanged;
        RoboInterface.FirmwareUpdateEvent += FirmwareUpdateStatusChanged;
        RoboInterface.DownloadProgressEvent += DownloadProgressChanged;

        RoboPlugin.ConnectionStateChangedEvent += ConnectionStateChanged;
        RoboPlugin.CharacteristicsDiscoveredEvent += CharacteristicsDiscovered;

        // Applies the current version and battery values right away, so the buttons are set up
        // without waiting for the first event.
        FirmwareVersionChanged(RoboInterface.firmwareVersion);
        BatteryChanged(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
    }

    /// <summary>
    /// Re-sends the update request when characteristics are discovered while the download screen
    /// (wifiScreen[2]) is showing.
    /// </summary>
    private void CharacteristicsDiscovered() {
        if (wifiScreen[2].activeSelf)
            StartFirmwareUpdate();
    }

    /// <summary>
    /// Only the connected state is handled; it re-enables Connect and hides the spinner.
    /// </summary>
    private void ConnectionStateChanged(int state) {
        if (state == RoboPlugin.StateConnected) {
            wifiConnect.interactable = true;
            wifiSpinner.SetActive(false);
        }
    }

    private void OnDestroy() {
        RoboInterface.FirmwareVersionEvent -= FirmwareVersionChanged;
        RoboInterface.BatteryEvent -= BatteryChanged;
        RoboInterface.WiFiStatusEvent -= WiFiStatusChanged;
        RoboInterface.FirmwareUpdateEvent -= FirmwareUpdateStatusChanged;
        RoboInterface.DownloadProgressEvent -= DownloadProgressChanged;

        RoboPlugin.ConnectionStateChangedEvent -= ConnectionStateChanged;
        RoboPlugin.CharacteristicsDiscoveredEvent -= CharacteristicsDiscovered;
    }


    // Plugin
    private void OnApplicationFocus(bool hasFocus) {
        // Runs on every focus change. The dialog moves to the progress screen only when focus
        // returns while the Robo_2 waiting screen (wifiScreen[3]) is up and the phone is on one of
        // the two robot SSIDs. In that case the display is also kept awake.
        string ssid = RoboPlugin.GetWiFiSSID();
        Debug.Log("Connected to ssid: " + ssid);
        if (hasFocus && wifiScreen[3].activeSelf) {
            if (ssid == "ROBO-OTA" || ssid == "Robo WiFi") {
                ShowScreen(updateScreen[2]);
                FakeProgress();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
            }
        }
    }

    /// <summary>
    /// The ring follows a timed tween rather than real progress: it eases from 0 to 0.9 over 40
    /// seconds and stops at 90% until a version report swaps the screen. At 20 seconds the cubic
    /// ease-out is about 0.875 of the range, so the ring shows about 79%.
    /// </summary>
    private void FakeProgress() {
        ChangeUpdateProgress(0);
        TweenFactory.Tween(null, 0.0f, 0.9f, 40, TweenScaleFunctions.CubicEaseOut, t => ChangeUpdateProgress(t.CurrentValue), null);
    }

    /// <summary>
    /// Returns at once if the dialog is already open, so repeated calls do not reset the screen.
    /// Both values of user show Back and hide Skip.
    /// </summary>
    public void ShowDialog(bool user) {
        if (canvas.gameObject.activeSelf)
            return;

        if (user) {
            backButton.SetActive(true);
            skipButton.SetActive(false);
        } else {
            backButton.SetActive(true);
            skipButton.SetActive(false);
        }

        ShowScreen(updateScreen[0]);

        wifiNextPluginButton.text = "Next";

        usbStartUpdateButton.gameObject.SetActive(false);

        canvas.gameObject.SetActive(true);

        chargingScreen.gameObject.SetActive(false);
        notificationManager.enabled = false;

        // Raised while the dialog is open; HideDialog sets it back to 10.
        reconnectionManager.timeout = 99999;

        // Firmware below 2.2.0 shows "Robo OTA" as the network name and anything else shows "Robo
        // WiFi"; for example, 2.1.9 compares lower than 2.2.0. System.Version throws if the
        // reported string is not a dotted number.
        var firmwareVersion = new System.Version(RoboInterface.firmwareVersion);
        var firstVersion = new System.Version("2.2.0");
        if (firmwareVersion.CompareTo(firstVersion) < 0) {
			wifiName.text = "Robo OTA";
		} else {
		    wifiName.text = "Robo WiFi";
		}
    }

    public void HideDialog() {
        canvas.gameObject.SetActive(false);

        chargingScreen.gameObject.SetActive(true);
        notificationManager.enabled = true;

        reconnectionManager.timeout = 10;
    }

    public void BackFromWiFiScreen() {
        ShowScreen(updateScreen[0]);
    }

    /// <summary>
    /// Stops the running upload and clears updateStarted, so a later version report is not taken as
    /// an update result.
    /// </summary>
    public void BackFromWiFi4Screen() {
        StopCoroutine(coroutine);
        coroutine = null;
        ShowScreen(wifiScreen[1]);
        updateStarted = false;
    }

    /// <summary>
    /// Robo_2 goes straight to the waiting screen and starts pushing the file; other models reset
    /// the credentials form first.
    /// </summary>
    public void NextToWiFiScreen() {
        if (RoboInterface.Robo_2) {
            ShowScreen(wifiScreen[3]);
            StartNewRoboUpdate();
        } else {
            WiFiScreenReset();
            ShowScreen(wifiScreen[0]);
        }
    }

    public void OpenWiFiSettings() {
        RoboPlugin.OpenWiFiSettings();
    }


    #region New Robo OTA

    /// <summary>
    /// Asks the robot to start a network update and then keeps uploading update.bin. The flag set
    /// here makes the next version report choose a result screen.
    /// </summary>
    private void StartNewRoboUpdate() {
        RoboInterface.FirmwareUpdate(forceStart: true, useLocalFile: false);
        coroutine = StartCoroutine(PutCoroutine("update.bin"));
        updateStarted = true;
    }

    /// <summary>
    /// Reads the bundled file from StreamingAssets, through UnityWebRequest when the path is a URL
    /// (such as a jar: path on Android) and with File.ReadAllBytes otherwise. It then PUTs the
    /// bytes to a fixed local address and polls every frame. On a network or HTTP error it starts a
    /// new request, so it retries until one request completes or the coroutine is stopped from
    /// outside.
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
            www.SendWebRequest();

            while (true) {
                // Errors are checked before isDone because a failed request also reports done;
                // checking isDone first would end the loop as if the upload had succeeded.
                if (www.isNetworkError || www.isHttpError) {
                    Debug.Log("error: " + www.error + " code: " + www.responseCode);
                    www.Dispose();
                    break;
                }

                if (www.isDone) {
                    Debug.Log("Put upload complete!");
                    www.Dispose();
                    yield break;
                }

                yield return null;
            }
        }
    }

    /// <summary>
    /// Fills the ring and turns the dot clockwise by the same fraction; 0.5 fills half the ring and
    /// rotates the dot -180 degrees about Z.
    /// </summary>
    private void ChangeUpdateProgress(float progress) {
        wifiProgress.fillAmount = progress;
        wifiDot.transform.localRotation = Quaternion.Euler(0, 0, -360f * progress);
    }

    /// <summary>
    /// Every version report refreshes which update buttons are shown for the model. Only when
    /// updateStarted is set does it also pick a result screen and clear the flag, so an ordinary
    /// report never changes the current screen.
    /// </summary>
    private void FirmwareVersionChanged(string version) {
        wifiUpdateButton.interactable = RoboInterface.SupportLongMessage(RoboInterface.firmwareVersion);
        wifiUpdateButton.GetComponentInChildren<Text>(true).text = RoboInterface.Robo_2 ? "Update" : "Wi-Fi Update";
        usbUpdateButton.gameObject.SetActive(!RoboInterface.Robo_2);
        oldHelpButton.SetActive(!RoboInterface.Robo_2);
        newHelpButton.SetActive(RoboInterface.Robo_2);

		if (updateStarted) {
		    updateStarted = false;

            Debug.Log("Firmware version changed, should go to another screen or...");
            Screen.sleepTimeout = SleepTimeout.SystemSetting;

            if (RoboInterface.Robo_2) {
                StopCoroutine(coroutine);
                coroutine = null;

                // For this model, reaching exactly LastRoboVersion selects updateScreen[3], any
                // other version updateScreen[4].
                if (version == RoboInterface.LastRoboVersion) {
                    ShowScreen(updateScreen[3]);
                } else {
                    ShowScreen(updateScreen[4]);
                }
            } else {
                // Other models compare the reported version with MyRobot.RemoteFirmwareVersion. A
                // version that is still lower, such as 2.1.0 against 2.2.0, shows updateScreen[4];
                // an equal or higher one shows updateScreen[3].
                var oldVersion = new System.Version(RoboInterface.firmwareVersion);
                var newVersion = new System.Version(MyRobot.RemoteFirmwareVersion);

                if (oldVersion.CompareTo(newVersion) < 0) {
                    ShowScreen(updateScreen[4]);
                } else {
                    ShowScreen(updateScreen[3]);
                }
            }
		}
    }

    /// <summary>
    /// The power-source buttons are enabled only when mode is 2 or 3 and capacity is at least 30.
    /// Mode 2 with 29 leaves them disabled, and so does mode 1 with 100.
    /// </summary>
    private void BatteryChanged(byte capacity, byte mode) {
        var state = (mode == 2 || mode == 3) &&
                    capacity >= 30;

        usbPowerSourceButton.interactable = state;
        wifiPowerSourceButton.interactable = wifiPowerSourceButton2.interactable = state;
    }
    #endregion

    #region Template

    /// <summary>
    /// Activates only the object passed and deactivates every other entry in the three arrays.
    /// Passing an object that is not in any array hides all screens, and each array element must be
    /// non-null.
    /// </summary>
    public void ShowScreen(GameObject screen) {
        foreach (GameObject obj in updateScreen) {
            obj.SetActive(obj == screen);
        }

        foreach (GameObject obj in usbScreen) {
            obj.SetActive(obj == screen);
        }

        foreach (GameObject obj in wifiScreen) {
            obj.SetActive(obj == screen);
        }
    }
    #endregion

    #region USB

    /// <summary>
    /// Mounts the robot's USB storage and returns the instruction pager to its first page.
    /// </summary>
    public void Mount() {
        RoboInterface.MountUSB(true);
        usbPages.SelectPage(0, false);
    }

    /// <summary>
    /// The fake progress starts at once, while the coroutine waits 4 seconds after unmounting
    /// before it requests the local-file install.
    /// </summary>
    public void Unmount() {
        StartCoroutine(UnmountCoroutine());
        FakeProgress();
    }

    IEnumerator UnmountCoroutine() {
        RoboInterface.MountUSB(false);
        yield return new WaitForSeconds(4);

        // Set before the install request so that the version report following it selects a result
        // screen.
        updateStarted = true;

        RoboInterface.FirmwareUpdate(forceStart: true, useLocalFile: true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// The start button appears only on the third page (index 2).
    /// </summary>
    public void UsbPageChanged(int page) {
        usbStartUpdateButton.gameObject.SetActive(page == 2);
    }
    #endregion

    #region Wi-Fi
    /// <summary>
    /// Prefills the SSID with the phone's current network and restores the saved password only when
    /// the saved SSID matches it. A null SSID becomes an empty field, and a saved SSID for a
    /// different network leaves the password blank.
    /// </summary>
    public void WiFiScreenReset() {
        string ssid = RoboPlugin.GetWiFiSSID();

        wifiSSID.text = ssid == null ? string.Empty : ssid;

        wifiPassword.text = PlayerPrefs.GetString("wifi_ssid", string.Empty) == ssid ?
            PlayerPrefs.GetString("wifi_password", string.Empty) : string.Empty;

        wifiMessage.text = "Please connect Robo to the Wi-Fi network to start update.";

        wifiSpinner.SetActive(false);
        wifiConnect.interactable = true;
    }

    public void GoToWiFiPowerSource() {
        if (RoboInterface.Robo_2) {
            ShowScreen(wifiScreen[4]);
        } else {
            ShowScreen(wifiScreen[1]);
        }
    }

    /// <summary>
    /// Keeps the robot's Wi-Fi manager off while the SSID and password are written and switches it
    /// back on afterwards. It then shows the spinner and saves the entered values for
    /// WiFiScreenReset.
    /// </summary>
    public void WiFiConnect() {
        ignoreFirstDisconnected = true;

        RoboInterface.SetWiFiManager((byte)WiFiManager.Off);
        RoboInterface.SetWiFiSSID(wifiSSID.text);
        RoboInterface.SetWiFiPassword(wifiPassword.text);
        RoboInterface.SetWiFiManager((byte)WiFiManager.On);

        wifiSpinner.SetActive(true);
        wifiConnect.interactable = false;

        PlayerPrefs.SetString("wifi_ssid", wifiSSID.text);
        PlayerPrefs.SetString("wifi_password", wifiPassword.text);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Status 1 is ignored until the first status 2 after a connect attempt. Statuses 1 and 4
    /// re-enable Connect. Status 3 moves to the download screen and requests the update, and
    /// unknown codes are shown as text.
    /// </summary>
    private void WiFiStatusChanged(byte status) {
        switch (status) {
            case 1: // not connected
                if (!ignoreFirstDisconnected) {
                    wifiMessage.text = "WiFi Status: Disconnected";
                    wifiConnect.interactable = true;
                    wifiSpinner.SetActive(false);
                }
                break;
            case 2: // connecting
                ignoreFirstDisconnected = false;
                wifiMessage.text = "WiFi Status: Connecting";
                wifiConnect.interactable = false;
                break;
            case 3: // connected
                wifiMessage.text = "WiFi Status: Connected";
                wifiConnect.interactable = false;
                wifiSpinner.SetActive(false);

                ShowScreen(wifiScreen[2]);
                StartFirmwareUpdate();
                break;
            case 4: // wrong password
                wifiMessage.text = "Wrong Password or SSID, Please try again!";
                wifiConnect.interactable = true;
                wifiSpinner.SetActive(false);
                break;
            default:
                wifiMessage.text = "Unknown status: " + status;
                break;
        }
    }

    /// <summary>
    /// Called on Wi-Fi status 3 and on rediscovery of characteristics; it requests a network
    /// update, keeps the display awake and resets the slider.
    /// </summary>
    public void StartFirmwareUpdate() {
        RoboInterface.FirmwareUpdate(forceStart: true, useLocalFile: false);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        wifiDownloadSlider.value = 0;
    }

    private void FirmwareUpdateStatusChanged(byte status) {
        switch (status) {
            case 0: // no update available
                wifiDownloadMessage.text = "No update available.";
                break;
            case 1: // connecting to the update server
                wifiDownloadMessage.text = "Connecting to the QuaroVio server.";
                break;
            case 2: // downloading update package
                wifiDownloadMessage.text = "Downloading the update.";
                break;
            case 3: // downloaded, starting update
                // Once the package is downloaded, a second request with useLocalFile true installs
                // it. The flag is set first so that the version report after the install picks a
                // result screen.
                updateStarted = true;

                RoboInterface.FirmwareUpdate(forceStart: true, useLocalFile: true);

                ShowScreen(updateScreen[2]);
                FakeProgress();
                break;
            case 4: // update succeeded
                wifiDownloadMessage.text = "Update successfully installed!";
                break;
            case 5: // robo is not connected to power source
                wifiDownloadMessage.text = "Your Robo is not connected to power source, please connect it!";
                break;
            case 6: // could not connect to the server
                wifiDownloadMessage.text = "Unable to connect to the QuaroVio server. Check your internet connection and try again.";
                break;
            case 7: // could not download the update
                wifiDownloadMessage.text = "Download interrupted, please try again!";
                break;
            case 8: // could not update firmware
                wifiDownloadMessage.text = "Failed to install update, please try again!";
                break;
        }
    }

    /// <summary>
    /// Shows the fraction received; current 512 of total 2048 sets the slider to 0.25.
    /// </summary>
    private void DownloadProgressChanged(uint total, uint current) {
        wifiDownloadSlider.value = current / (float)total;
    }

    /// <summary>
    /// Robo_2 returns to its power-source step, and other models go back to the first update
    /// screen.
    /// </summary>
    public void TryAgain() {
        if (RoboInterface.Robo_2) {
            ShowScreen(wifiScreen[4]);
        } else {
            ShowScreen(updateScreen[0]);
        }
    }
    #endregion
}
