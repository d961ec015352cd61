/*
 * Announces robot modules that have just been plugged in. On each configuration event it compares
 * RoboInterface.configInt with the value stored at the previous event. For every module slot whose
 * bit has just become set, it writes the slot number into the matching action and trigger
 * templates. It then posts a notification showing the module icon and those blocks. The first
 * event only records a baseline, so modules present at connection are not announced.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ConfigurationAlerts : MonoBehaviour {

	[Header("Modules")]
	public Transform motorModule;
	public Transform servoModule;
	public Transform screenModule;
	public Transform ledModule;
	public Transform meteoModule;
	public Transform motionModule;
	public Transform ultrasonicModule;
	public Transform buttonModule;
	public Transform irModule;
	public Transform cameraModule;
	public Transform accelerometerModule;
	public Transform linetrackerModule;

	[Header("Actions")]
	public Transform motorAction;
	public Transform driveAction;
	public Transform turnAction;
	public Transform servoAction;
	public Transform screenAction;
	public Transform lightAction;
	public Transform blinkAction;
	public Transform cameraAction;
	public Transform soundTrigger;
	public Transform obstacleTrigger;
	public Transform temperatureTrigger;
	public Transform motionTrigger;
	public Transform irTrigger;
	public Transform buttonTrigger;
	public Transform accelerometerTrigger;
	public Transform linetrackerAction;
	public Transform linetrackerTrigger;

	/// <summary>
	/// Null until the first configuration event arrives; while null no comparison is made.
	/// </summary>
	private long? old;
	private long current;

	void Start() {
		RoboInterface.RoboConfigurationEvent += RoboConfigurationChanged;
	}

	void OnDestroy() {
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationChanged;
	}

	void RoboConfigurationChanged(byte[] config) {
		if (old == null) {
			old = RoboInterface.configInt;
		} else {
			// Stored in a field because New reads it for every slot checked below.
			current = RoboInterface.configInt;

			// Each handler writes this slot's index into the templates just before passing them to
			// Notify, so the shown number matches the slot that appeared.
			ForEach(ModuleType.Motor, (i) => {
				SetupIndex(motorAction, i);

				// The drive and turn blocks are offered only when exactly two motors are
				// available; any other count offers only the single-motor block.
				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { motorModule }, Module.NumberAvailableModulesForType(ModuleType.Motor) == 2 ? new Transform[] { motorAction, driveAction, turnAction } : new Transform[] { motorAction });
			});
			ForEach(ModuleType.Servo, (i) => {
				SetupIndex(servoAction, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { servoModule }, new Transform[] { servoAction });
			});
			ForEach(ModuleType.LedMatrix, (i) => {
				SetupIndex(screenAction, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { screenModule }, new Transform[] { screenAction });
			});
			ForEach(ModuleType.LedRgb, (i) => {
				SetupIndex(lightAction, i);
				SetupIndex(blinkAction, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { ledModule }, new Transform[] { lightAction, blinkAction });
			});
			ForEach(ModuleType.Meteo, (i) => {
				SetupIndex(temperatureTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { meteoModule }, new Transform[] { temperatureTrigger });
			});
			ForEach(ModuleType.Motion, (i) => {
				SetupIndex(motionTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { motionModule }, new Transform[] { motionTrigger });
			});
			ForEach(ModuleType.Ultrasonic, (i) => {
				SetupIndex(soundTrigger, i);
				SetupIndex(obstacleTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { ultrasonicModule }, new Transform[] { soundTrigger, obstacleTrigger });
			});
			ForEach(ModuleType.Ir, (i) => {
				SetupIndex(irTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { irModule }, new Transform[] { irTrigger });
			});
			ForEach(ModuleType.Button, (i) => {
				SetupIndex(buttonTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { buttonModule }, new Transform[] { buttonTrigger });
			});
			ForEach(ModuleType.Camera, (i) => {
				SetupIndex(cameraAction, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { cameraModule }, new Transform[] { cameraAction });
			});
			ForEach(ModuleType.Accelerometer, (i) => {
				SetupIndex(accelerometerTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { accelerometerModule }, new Transform[] { accelerometerTrigger });
			});
			ForEach(ModuleType.Linetracker, (i) => {
				SetupIndex(linetrackerAction, i);
				SetupIndex(linetrackerTrigger, i);

				NotificationManager.Instance.Notify(string.Empty, 2.0f, new Transform[] { linetrackerModule }, new Transform[] { linetrackerAction, linetrackerTrigger });
			});

			// The baseline moves forward only after every module type has been checked, so all the
			// New tests above compare against the same previous configuration.
			old = RoboInterface.configInt;
		}
	}

	/// <summary>
	/// Writes the module index, one-based as the block labels show it, into every descendant
	/// tagged "Index", recursively, so the notification shows which module it is.
	/// </summary>
	private void SetupIndex(Transform transform, int index) {
		if (transform.tag == "Index") {
			transform.GetComponent<Text>().text = (index + 1).ToString();
		}

		foreach (Transform child in transform) {
			SetupIndex(child, index);
		}
	}

	/// <summary>
	/// Visits every slot index from 0 up to Module.NumberForType(type) and runs the action only for
	/// slots that New reports as just added.
	/// </summary>
	private void ForEach(ModuleType type, Action<int> action) {
		for (int i = 0; i < Module.NumberForType(type); i++) {
			if (New(type, i)) {
				action(i);
			}
		}
	}

	/// <summary>
	/// A slot counts as new when its bit is set now and was clear before; e.g. with old 0b0100 and
	/// current 0b0110, a mask of 0b0010 is new while 0b0100 is not.
	/// </summary>
	private bool New(ModuleType type, int index) {
		long bitmask = Module.BitmaskForType(type, index);

		if ((current & bitmask) != 0 && (old & bitmask) == 0) {
			return true;
		}

		return false;
	}
}
