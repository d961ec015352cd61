/*
 * Runs a firmware update over USB. The mount button is usable only while battery mode is 2 or 3.
 * Mount exposes the robot over USB, and Unmount ejects it, waits four seconds, starts the update
 * and keeps the screen awake. The next firmware version reported after that ends the flow: sleep
 * goes back to the system setting and the finish panel is pushed onto the flow layout.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FirmwareUSBUpdate : MonoBehaviour
{
    public Button mount;
    public FlowLayout flow;
    public RectTransform finish;
    public Text finishText;

    bool updateStarted;
    string oldFirmware;

    void Start()
    {
        RoboInterface.BatteryEvent += BatteryEvent;
        RoboInterface.FirmwareVersionEvent += UpdateFinished;
        // Applies the current battery state at once, so the button is right before the first
        // battery event arrives.
        BatteryEvent(RoboInterface.batteryCapacity, RoboInterface.batteryMode);
    }

    void OnDestroy()
    {
        RoboInterface.BatteryEvent -= BatteryEvent;
        RoboInterface.FirmwareVersionEvent -= UpdateFinished;
        // An install that never reported its new version lets the screen sleep again.
        if (updateStarted)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    void BatteryEvent(byte capacity, byte mode)
    {
        mount.interactable = mode == 2 || mode == 3;
    }

    void UpdateFinished(string firmware)
    {
        Debug.Log("char discovered");
        // Version reports that arrive while no USB update was started leave the screen as it is.
        if (updateStarted)
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Debug.Log("updateStarted");
            updateStarted = false;
            finishText.text = "Your Robo is now up to date!";
            flow.Push(finish);
            Debug.Log("pushed");
        }
    }

    public void Mount()
    {
        RoboInterface.MountUSB(true);
    }

    public void Unmount()
    {
        StartCoroutine(UnmountCoroutine());
    }

    IEnumerator UnmountCoroutine()
    {
        RoboInterface.MountUSB(false);
        yield return new WaitForSeconds(4f);
        updateStarted = true;
        oldFirmware = RoboInterface.firmwareVersion;
        RoboInterface.FirmwareUpdate(true, true);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
}
