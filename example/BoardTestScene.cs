using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The board test scene, as the scene would hold it: the factory test (NewTestScenario) with its
	/// charging check and its update screen, and the motor test (TestNewBoard).
	/// </summary>
	public static class BoardTestScene
	{
		public const string Name = "board_test";

		public static void Build()
		{
			GameObject canvas = Ui.Canvas("BoardTestCanvas");
			NewTestScenario t = Ui.Add<NewTestScenario>(canvas, "BoardTest");

			// Done turns on once the robot was seen on battery and on power.
			t.chargingScreen = Ui.Object(canvas, "ChargingCheck");
			t.batteryButtonDone = Ui.Button(t.chargingScreen, "BatteryDone", t.GoToOTAScreen);
			t.batteryButtonDone.interactable = false;

			t.otaScreen = Ui.Inactive(canvas, "OtaScreen");
			t.otaLabel = Ui.Text(t.otaScreen, "OtaLabel");
			t.spinner = Ui.Inactive(t.otaScreen, "OtaSpinner");
			t.wifiSettingsButton = Ui.Button(t.otaScreen, "OtaWiFiSettings", t.OpenWiFiSettings);
			t.longTermTestButton = Ui.Button(t.otaScreen, "LongTermTest", t.StartLongTermTest);
			t.longTermTestButton.gameObject.SetActive(false);

			// Two motors, each with its speed and the distance to stop at.
			TestNewBoard b = Ui.Add<TestNewBoard>(canvas, "MotorTest");
			b.speeds = new[] { Slider(b.gameObject, "Speed0", 0, 100), Slider(b.gameObject, "Speed1", 0, 100) };
			b.distances = new[] { Slider(b.gameObject, "Distance0", 0, 1000), Slider(b.gameObject, "Distance1", 0, 1000) };
			b.frequency = Slider(b.gameObject, "Frequency", 0, 100);
			Ui.Button(b.gameObject, "RunMotor0", () => b.RunMotor(0));
			Ui.Button(b.gameObject, "RunMotor1", () => b.RunMotor(1));
		}

		static RoboSlider Slider(GameObject parent, string name, float min, float max)
		{
			GameObject go = Ui.Object(parent, name);
			RoboSlider s = go.AddComponent<RoboSlider>();
			s.handle = Ui.Object(go, "Handle").GetComponent<RectTransform>();
			s.minValue = min;
			s.maxValue = max;
			s.resetToDefault = false;
			s.onValueChanged = new RoboSlider.ValueChangedEvent();
			s.onHandleDown = new UnityEvent();
			s.onHandleUp = new UnityEvent();
			return s;
		}
	}
}
