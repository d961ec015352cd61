/*
 * Drives the over-the-air firmware update dialogs from robot events. Launch opens the power
 * dialog, and StartFirmwareUpdate asks the robot to begin and keeps the screen awake. After that,
 * status codes from FirmwareUpdateEvent choose what the update dialog shows through
 * CustomizeUpdateDialog. When the robot asks for WiFi details, the WiFi dialog collects them and
 * WiFiConnect restarts the robot's WiFi manager with them. An available update is installed only
 * once battery mode is 2 or 3 and capacity is at least 30; this is checked on the status itself
 * and again on each battery change. A firmware version reported while updating counts as success.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirmwareUpdateDialog : MonoBehaviour
{
    [Header("WiFi Dialog")]
    public GameObject wifiDialog;
    public InputField wifiSSID;
    public InputField wifiPassword;
    public Text wifiMessage;
    public GameObject wifiSpinner;
    public Button wifiConnect;

    [Header("Power Source Dialog")]
    public GameObject powerDialog;
    public Button powerOk;

    [Header("Update Dialog")]
    public GameObject updateDialog;
    public Button updateOk;
    public Button updateCancel;
    public Text updateMessage;

    public GameObject updateCloud;
    public GameObject updateDownload;
    public GameObject updateFail;
    public GameObject updateSuccess;

    public GameObject updateIndicator;

    public GameObject updateProgress;
    public Image updateFill;

    /// <summary>
    /// Green marks normal WiFi messages; Orange marks problems and errors.
    /// </summary>
    readonly Color Green = new Color32(76, 217, 100, 255);
    readonly Color Orange = new Color32(240, 194, 83, 255);

    /// <summary>
    /// Set by WiFiConnect so a Disconnected report after switching the WiFi manager does not
    /// overwrite the dialog; the first Connecting report clears it.
    /// </summary>
    bool ignoreFirstDisconnected = false;
    /// <summary>
    /// True from an UpdateAvailable status until TryToInstall sends the install request.
    /// </summary>
    bool wannaInstall = false;
    /// <summary>
    /// True from StartFirmwareUpdate until UpdateOk; outside that span FirmwareVersionChanged does
    /// nothing.
    /// </summary>
    bool updating = false;

    void Start()
    {
        RoboInterface.WiFiInfoRequestEvent += WiFiInfoRequest;
        RoboInterface.WiFiStatusEvent += WiFiStatusChanged;

        RoboInterface.BatteryEvent += BatteryChanged;

        RoboInterface.FirmwareUpdateEvent += FirmwareUpdateStatusChanged;
        RoboInterface.FirmwareVersionEvent += FirmwareVersionChanged;
        RoboInterface.DownloadProgressEvent += DownloadProgressChanged;

        BatteryChanged(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
    }

    void OnDestroy()
    {
        RoboInterface.WiFiInfoRequestEvent -= WiFiInfoRequest;
        RoboInterface.WiFiStatusEvent -= WiFiStatusChanged;

        RoboInterface.BatteryEvent -= BatteryChanged;

        RoboInterface.FirmwareUpdateEvent -= FirmwareUpdateStatusChanged;
        RoboInterface.FirmwareVersionEvent -= FirmwareVersionChanged;
        RoboInterface.DownloadProgressEvent -= DownloadProgressChanged;
    }

    void WiFiInfoRequest()
    {
        CloseAllDialogs();

        string savedWiFi = RoboPlugin.GetWiFiSSID();
        // A null saved SSID shows as an empty field.
        wifiSSID.text = savedWiFi == null ? string.Empty : savedWiFi;
        wifiPassword.text = string.Empty;

        wifiMessage.text = "Please connect your Robo to a WiFi network to download the update.";
        wifiMessage.color = Green;

        wifiSpinner.SetActive(false);
        wifiConnect.interactable = true;

        wifiDialog.SetActive(true);
    }

    void WiFiStatusChanged(byte status)
    {
        switch (status)
        {
            // While the flag is set, the button stays disabled and the spinner keeps running.
            case 1: // Disconnected
                if (!ignoreFirstDisconnected)
                {
                    wifiMessage.text = "WiFi Status: Disconnected";
                    wifiMessage.color = Orange;
                    wifiConnect.interactable = true;
                    wifiSpinner.SetActive(false);
                }
                break;
            case 2: // Connecting
                ignoreFirstDisconnected = false;

                wifiMessage.text = "WiFi Status: Connecting";
                wifiMessage.color = Green;
                wifiConnect.interactable = false;
                break;
            case 3: // Connected
                wifiMessage.text = "WiFi Status: Connected";
                wifiMessage.color = Green;
                wifiConnect.interactable = false;

                wifiSpinner.SetActive(false);

                // Connected closes the WiFi dialog and opens no other dialog here.
                wifiDialog.SetActive(false);
                break;
            case 4: // CredentialsError
                wifiMessage.text = "Wrong Password or SSID, Please try again!";
                wifiMessage.color = Orange;
                wifiConnect.interactable = true;

                wifiSpinner.SetActive(false);
                break;
            // Any other code is shown as a number, and the button and spinner are left as they
            // were.
            default:
                wifiMessage.text = "Unknown status: " + status.ToString();
                wifiMessage.color = Orange;
                break;
        }
    }

    void BatteryChanged(byte capacity, byte mode)
    {
        // Example: mode 2 at capacity 45 enables OK, while mode 2 at 29, or mode 1 at any
        // capacity, disables it. Each change also retries a pending install.
        powerOk.interactable = (mode == 2 || mode == 3) && capacity >= 30;
        TryToInstall();
    }

    void DownloadProgressChanged(uint total, uint current)
    {
        // Bytes are shown in MiB with one decimal: 1572864 of 5242880 reads "(1.5/5.0MB)", and the
        // fill bar takes the same ratio, 0.3.
        updateMessage.text = "Downloading the update (" + (current / 1024f / 1024f).ToString("0.0") + "/" + (total / 1024f / 1024f).ToString("0.0") + "MB)";
        updateFill.fillAmount = (float)current / total;
    }

    void FirmwareVersionChanged(string version)
    {
        if (!updating)
        {
            return;
        }

        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        // Routes the new version through the Successful status, so the same dialog appears as for
        // a reported success.
        FirmwareUpdateStatusChanged(4);
    }

    void TryToInstall()
    {
        if (!wannaInstall)
        {
            return;
        }
        // Same power rule as the OK button in BatteryChanged: mode 2 or 3 and a capacity of at
        // least 30.
        if (RoboInterface.batteryMode != 2 && RoboInterface.batteryMode != 3 || RoboInterface.batteryCapacity < 30)
        {
            return;
        }

        // Only the waiting indicator is visible and no button is offered, so the install cannot be
        // cancelled or closed from this dialog.
        CustomizeUpdateDialog("Your Robo is updating now, please do not unplug it or turn it off, it will disconnect from your tablet and automatically reconnect when the update is done, this will take about 2 minutes.", false, false, false, false, false, false, true, false, 0);
        RoboInterface.FirmwareUpdate(true, true);
        // Cleared after sending, so later battery events do not send the install request again.
        wannaInstall = false;
    }

    void FirmwareUpdateStatusChanged(byte status) {
        // Every status closes the WiFi and power dialogs; the update dialog is reopened at the
        // end.
        CloseAllDialogs();
        switch (status)
        {
            case 0: // UpToDate
                CustomizeUpdateDialog("No update available.", true, false, false, false, false, false, false, false, 0);
                break;
            case 1: // CheckingForUpdate
                CustomizeUpdateDialog("Connecting to the Brightgear server.", false, true, true, true, false, false, false, false, 0);
                break;
            case 2: // Updating
                CustomizeUpdateDialog("Downloading the update.", false, true, true, true, false, false, false, true, 0);
                break;
            case 3: // UpdateAvailable
                // The pending flag is set before the plug-in prompt is shown. If power already
                // meets the rule, TryToInstall replaces the prompt at once with the installing
                // message.
                wannaInstall = true;
                CustomizeUpdateDialog("Your Robo has been unplugged, please plug it again to start the update installation.", false, true, false, false, true, false, false, false, 0);
                TryToInstall();
                break;
            case 4: // Successful
                CustomizeUpdateDialog("Update successfully installed!", true, false, false, false, false, true, false, false, 0);
                break;
            case 5: // BatteryNotInRange
                CustomizeUpdateDialog("Your Robo is not connected to power source, please connect it!", true, false, false, false, true, false, false, false, 0);
                break;
            case 6: // CheckingError
                CustomizeUpdateDialog("Unable to connect to the Brightgear server. Check your internet connection and try again.", true, false, true, false, true, false, false, false, 0);
                break;
            case 7: // DownloadingError
                CustomizeUpdateDialog("Download interrupted, please try again!", false, true, true, false, true, false, false, false, 0);
                break;
            case 8: // FirmwareUpdateFailed
                CustomizeUpdateDialog("Failed to install update, please try again!", true, false, false, false, true, false, false, false, 0);
                break;
        }

        // An unlisted status code still reopens the dialog with its previous contents.
        updateDialog.SetActive(true);
    }

    /// <summary>
    /// The flags run in order: OK button, Cancel button, cloud, download, fail and success icons,
    /// waiting indicator, progress bar. fill sets the bar's starting amount, and every call here
    /// passes 0.
    /// </summary>
    void CustomizeUpdateDialog(string message, bool ok, bool cancel, bool cloud, bool download, bool fail, bool success, bool indicator, bool progress, float fill)
    {
        updateMessage.text = message;

        updateOk.gameObject.SetActive(ok);
        updateCancel.gameObject.SetActive(cancel);

        updateCloud.SetActive(cloud);
        updateDownload.SetActive(download);
        updateFail.SetActive(fail);
        updateSuccess.SetActive(success);

        updateIndicator.SetActive(indicator);

        updateProgress.SetActive(progress);
        updateFill.fillAmount = fill;
    }

    public void WiFiConnect()
    {
        // Set first, so a Disconnected report arriving before Connecting does not re-enable the
        // button.
        ignoreFirstDisconnected = true;
        // The manager is switched off before the new SSID and password are sent, and switched on
        // again afterwards.
        RoboInterface.SetWiFiManager((byte)WiFiManager.Off);
        RoboInterface.SetWiFiSSID(wifiSSID.text);
        RoboInterface.SetWiFiPassword(wifiPassword.text);
        RoboInterface.SetWiFiManager((byte)WiFiManager.On);

        wifiSpinner.SetActive(true);
        wifiConnect.interactable = false;
    }

    public void StartFirmwareUpdate()
    {
        RoboInterface.FirmwareUpdate(true, false);
        powerDialog.SetActive(false);

        updating = true;
        // Keeps the tablet awake during the download and install; undone in
        // FirmwareVersionChanged, UpdateOk and Cancel.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void UpdateOk()
    {
        // Clearing updating means later version reports no longer count as success.
        updating = false;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        CloseAllDialogs();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reactivates the whole object, which UpdateOk and Cancel deactivate, and opens only the power
    /// dialog.
    /// </summary>
    public void Launch()
    {
        CloseAllDialogs();
        gameObject.SetActive(true);
        powerDialog.SetActive(true);
    }

    void CloseAllDialogs()
    {
        wifiDialog.SetActive(false);
        powerDialog.SetActive(false);
        updateDialog.SetActive(false);
    }

    public void Cancel()
    {
        // Sends false as the first argument, where StartFirmwareUpdate sends true, then restores
        // sleep and hides the whole dialog object.
        RoboInterface.FirmwareUpdate(false, false);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        CloseAllDialogs();
        gameObject.SetActive(false);
    }
}
