/*
 * Drives a robot status panel from three event sources: connection state switches between a
 * connected and a disconnected layout, battery reports set the gauge, and configuration bytes show
 * or hide one icon per module. Awake caches the default sprites, applies the current connection
 * state, subscribes, and requests fresh configuration and battery data, while OnDestroy
 * unsubscribes. Show slides the panel sideways. The rename methods let the user edit the robot's
 * name, sending a changed name and then disconnecting.
 */
using DigitalRuby.Tween;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RobotStatus : MonoBehaviour {

    public GameObject tapToHide;

    public Image batteryCapacity;
    public Text batteryLevel;
    public Sprite batteryLow;
    private Sprite batteryHigh;

    public Image charging;
    public Image reflection;

    private RectTransform rectTransform;

    public InputField name;
    public Image avatar;

    public GameObject modules;
    public GameObject settings;
    public GameObject battery;
    public GameObject edit;

    public Image disconnect;
    public Sprite connectSprite;
    private Sprite disconnectSprite;

    public GameObject motor1Module;
    public GameObject motor2Module;
    public GameObject motor3Module;
    public GameObject motor4Module;
    public GameObject servo1Module;
    public GameObject servo2Module;
    public GameObject screenModule;
    public GameObject led1Module;
    public GameObject led2Module;
    public GameObject lightSensorModule;
    public GameObject meteoSensorModule;
    public GameObject motionSensorModule;
    public GameObject ultrasonicModule;
    public GameObject button1Module;
    public GameObject button2Module;
    public GameObject irBlasterModule;
    public GameObject cameraModule;

    private bool visible;
    private string oldName;

    void Awake()
    {
        rectTransform = GetComponent<RectTransform>();

        // Cached before any event can swap the sprites, so the originals can be restored later.
        batteryHigh = batteryCapacity.sprite;

        disconnectSprite = disconnect.sprite;

        name.text = RoboPlugin.LastName;

        ConnectionStateChanged(RoboPlugin.ConnectionState);

        RoboInterface.RoboConfigurationEvent += RoboConfigurationChanged;
        RoboInterface.BatteryEvent += UpdateBattery;
        RoboPlugin.ConnectionStateChangedEvent += ConnectionStateChanged;
        RoboInterface.RequestRoboConfiguration();
        RoboInterface.RequestBattery();
    }

    void OnDestroy()
    {
        RoboInterface.RoboConfigurationEvent -= RoboConfigurationChanged;
        RoboInterface.BatteryEvent -= UpdateBattery;
        RoboPlugin.ConnectionStateChangedEvent -= ConnectionStateChanged;
    }

    void ConnectionStateChanged(int state)
    {
        // Only StateConnected counts as connected; other values show the disconnected layout.
        if (state == RoboPlugin.StateConnected)
        {
            name.characterLimit = 16;
            name.text = RoboPlugin.LastName;
            avatar.color = new Color(1f, 0.18f, 0.33f);

            modules.SetActive(true);
            battery.SetActive(true);
            edit.SetActive(true);

            disconnect.sprite = disconnectSprite;
            disconnect.GetComponentInChildren<Text>().text = "Disconnect";
        }
        else
        {
            // In InputField a limit of 0 means no limit.
            name.characterLimit = 0;
            name.text = "No robo connected";
            avatar.color = new Color(0.8f, 0.8f, 0.8f);

            modules.SetActive(false);
            battery.SetActive(false);
            edit.SetActive(false);

            disconnect.sprite = connectSprite;
            disconnect.GetComponentInChildren<Text>().text = "Connect";
        }
    }

    void UpdateBattery(byte capacity, byte mode)
    {
        // Mode 2 shows the charging and reflection images, and any other value hides them.
        charging.gameObject.SetActive(mode == 2);
        reflection.gameObject.SetActive(mode == 2);

        // At 20 or below the low sprite is used; the fill is capacity over 100, so 45 fills 0.45
        // of the gauge and prints 45%.
        batteryCapacity.sprite = capacity <= 20 ? batteryLow : batteryHigh;
        batteryCapacity.fillAmount = capacity / 100f;
        batteryLevel.text = capacity.ToString() + "%";
    }

    /// <summary>
    /// Each module icon follows one bit of the first three configuration bytes, so config needs at
    /// least three entries.
    /// </summary>
    void RoboConfigurationChanged(byte[] config)
    {
        motor1Module.SetActive(CheckBit(config, 0, 0));
        motor2Module.SetActive(CheckBit(config, 0, 1));
        motor3Module.SetActive(CheckBit(config, 0, 2));
        motor4Module.SetActive(CheckBit(config, 0, 3));
        servo1Module.SetActive(CheckBit(config, 0, 4));
        servo2Module.SetActive(CheckBit(config, 0, 5));

        screenModule.SetActive(CheckBit(config, 1, 0));
        led1Module.SetActive(CheckBit(config, 0, 6));
        led2Module.SetActive(CheckBit(config, 0, 7));

        lightSensorModule.SetActive(CheckBit(config, 1, 5));
        meteoSensorModule.SetActive(CheckBit(config, 1, 6));

        motionSensorModule.SetActive(CheckBit(config, 2, 1));
        ultrasonicModule.SetActive(CheckBit(config, 2, 0));

        button1Module.SetActive(CheckBit(config, 1, 3));
        button2Module.SetActive(CheckBit(config, 1, 4));
        irBlasterModule.SetActive(CheckBit(config, 1, 1));
        cameraModule.SetActive(CheckBit(config, 1, 2));
    }

    /// <summary>
    /// Tests bit bit_ of config[byte_]: for config[1] = 0b00000101, bit 0 is set and bit 1 is not.
    /// </summary>
    static bool CheckBit(byte[] config, int byte_, int bit_)
    {
        return (config[byte_] & (1 << bit_)) != 0;
    }

    public void Show(bool visible)
    {
        // Returning early on an unchanged state avoids starting a second slide.
        if (this.visible == visible)
        {
            return;
        }
        this.visible = visible;

        tapToHide.SetActive(visible);


        // Only x is tweened, over 0.5 s, from its current value to the panel width when shown or 0
        // when hidden; each step keeps whatever y the rect has.
        rectTransform.Tween(rectTransform.anchoredPosition.x, visible ? rectTransform.rect.width : 0f, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
        {
            Vector2 newPos = rectTransform.anchoredPosition;
            newPos.x = t.CurrentValue;
            rectTransform.anchoredPosition = newPos;
        });
    }

    public void Toggle()
    {
        Show(!visible);
    }

    public void Disconnect()
    {
        RoboPlugin.DisconnectDevice(false);
        SceneManager.LoadScene("connection");
    }

    public void StartRename()
    {
        // oldName lets EndRename restore an emptied name and detect a change.
        oldName = name.text;
        name.interactable = true;
        name.Select();
    }

    public void EndRename()
    {
        // The field becomes non-interactable a frame later, after this method has finished.
        StartCoroutine(NameCoroutine());

        if (name.text == string.Empty)
        {
            name.text = oldName;
        }

        name.ForceLabelUpdate();

        // A changed name is sent to the robot and remembered, then Disconnect drops the connection
        // and loads the connection scene.
        if (name.text != oldName)
        {
            RoboInterface.SetRoboName(name.text);
            RoboPlugin.LastName = name.text;
            Disconnect();
        }
    }

    IEnumerator NameCoroutine()
    {
        yield return null;
        name.interactable = false;
        yield return null;
    }
}
