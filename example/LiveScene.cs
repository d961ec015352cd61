using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The objects of the live scene that the jobs go through, as the scene would hold them: the live
	/// workspace with its play and exit buttons, the Grid, the menu of ComponentCreators with their
	/// RoboComponent prefabs, the DeleteArea, RemotePlugin and ScreenAnalytics.
	/// </summary>
	public class LiveScene
	{
		/// <summary>Further parts of the live scene, added by the files of other jobs.</summary>
		public static readonly List<Action<LiveScene>> Parts = new List<Action<LiveScene>>();

		public const float CellSize = 196;

		/// <summary>The scene built last.</summary>
		public static LiveScene Current { get; private set; }

		public GameObject canvas;
		public WorkspaceLive workspace;
		public Grid grid;
		/// <summary>The menu's content, where the ComponentCreators sit.</summary>
		public RectTransform menu;
		public DeleteArea deleteArea;
		public RemotePlugin remotePlugin;
		public Material greyscale;
		public JoystickSettings joystickSettingsPrefab;
		public RoboComponent joystick, motorSlider, servoDial, ledWheel, ledScreen;

		public static LiveScene Build()
		{
			var s = new LiveScene();
			s.canvas = Ui.Canvas("Canvas");

			// The grid's Awake comes first, so the workspace can place the controls it loads.
			GameObject area = Place(Ui.Object(s.canvas, "GridArea"), 0, 100, 1000, 1200);
			s.grid = Ui.Add<Grid>(area, "Grid");
			var rt = s.grid.GetComponent<RectTransform>();
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.sizeDelta = Vector2.zero;
			s.grid.gameObject.AddComponent<Image>();
			s.grid.highlight = Ui.Image(s.grid.gameObject, "Highlight").rectTransform;
			s.grid.highlight.gameObject.SetActive(false);

			s.workspace = Ui.Add<WorkspaceLive>(s.canvas, "LiveWorkspace");
			WorkspaceLive w = s.workspace;
			w.playSprite = Ui.Sprite("play");
			w.stopSprite = Ui.Sprite("stop");
			Button play = Ui.Button(s.canvas, "Start", w.TogglePlay);
			Place(play.gameObject, 400, 820, 150, 150);
			play.GetComponent<Image>().sprite = w.playSprite;
			play.interactable = false;
			w.playButton = s.grid.playButton = play.gameObject;
			Place(Ui.Button(s.canvas, "Exit", w.Exit).gameObject, -430, 920, 150, 80);
			w.projectName = Ui.Input(s.canvas, "PanelName");
			w.projectName.text = "My panel";
			Place(w.projectName.gameObject, 0, 920, 500, 80);
			w.hint = Ui.Text(s.canvas, "Hint", "Drag a control onto the grid").gameObject;
			w.noEmptySpaceMessage = Ui.Inactive(s.canvas, "NoEmptySpace");

			s.deleteArea = Ui.Add<DeleteArea>(s.canvas, "DeleteArea");
			Place(s.deleteArea.gameObject, -400, 820, 200, 150);
			s.deleteArea.gameObject.AddComponent<Image>().sprite = Ui.Sprite("bin");
			s.deleteArea.highlighted = Ui.Sprite("bin-open");
			s.grid.deleteArea = s.deleteArea.gameObject;

			var scroll = Ui.Add<ScrollRect>(s.canvas, "Menu");
			Place(scroll.gameObject, 0, -760, 1000, 240);
			s.menu = scroll.content = Ui.Object(scroll, "MenuContent").GetComponent<RectTransform>();
			w.hideOnPlay = new[] { scroll.gameObject, s.deleteArea.gameObject };

			s.remotePlugin = Ui.Add<RemotePlugin>(s.canvas, "RemotePlugin");
			// Reports the time spent on the scene when it is left.
			new GameObject("ScreenAnalytics").AddComponent<ScreenAnalytics>();

			s.greyscale = new Material { name = "Greyscale" };
			s.joystickSettingsPrefab = JoystickSettingsPrefab();
			s.joystick = s.Joystick();
			s.motorSlider = s.MotorSlider();
			s.servoDial = s.ServoDial();
			s.ledWheel = s.LedWheel();
			s.ledScreen = s.LedScreen();
			s.Creator(s.joystick, 0);
			for (int i = 0; i < 4; i++) s.Creator(s.motorSlider, i);
			for (int i = 0; i < 2; i++) s.Creator(s.servoDial, i);
			for (int i = 0; i < 2; i++) s.Creator(s.ledWheel, i);
			s.Creator(s.ledScreen, 0);

			foreach (var part in Parts) part(s);
			return Current = s;
		}

		/// <summary>A menu button, named Add&lt;prefab&gt;&lt;index + 1&gt;, that creates the prefab's control with that index.</summary>
		public ComponentCreator Creator(RoboComponent prefab, int index)
		{
			GameObject go = Ui.Object(menu, "Add" + prefab.name + (index + 1));
			Place(go, -450 + 110 * menu.childCount, 0, 100, 100);
			go.AddComponent<Image>().sprite = Ui.Sprite(prefab.name);
			go.AddComponent<Button>();
			ComponentCreator c = go.AddComponent<ComponentCreator>();
			c.prefab = prefab;
			c.componentIndex = index;
			c.icons = new Sprite[0];
			c.icon = Ui.Image(go, "Icon");
			c.icon.gameObject.SetActive(false);
			c.number = Ui.Text(go, "Number");
			return c;
		}

		/// <summary>
		/// A control's prefab: a RoboComponent of width x height cells, showing a background image,
		/// with its ControlData saving it under the given type.
		/// </summary>
		public RoboComponent Control<TData>(string name, ModuleType type, int width, int height, string controlType) where TData : ControlData
		{
			GameObject go = Engine.Prefab(name);
			go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height) * CellSize;
			go.AddComponent<Image>().sprite = Ui.Sprite(name);
			RoboComponent c = go.AddComponent<RoboComponent>();
			c.width = width;
			c.height = height;
			c.type = type;
			c.color = new Color(0.3f, 0.7f, 1f);
			c.shadow = Ui.Sprite("shadow");
			c.greyscale = greyscale;
			go.AddComponent<TData>().type = controlType;
			return c;
		}

		/// <summary>The joystick drives motors 0 and 1 through its MotorSetup; its settings button opens the motor settings.</summary>
		RoboComponent Joystick()
		{
			RoboComponent c = Control<DriveData>("Joystick", ModuleType.Motor, 2, 2, "joystick");
			c.requirement = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1);
			var setup = c.gameObject.AddComponent<MotorSetup>();
			setup.settingsPrefab = joystickSettingsPrefab;
			Joystick stick = Ui.Add<Joystick>(c.gameObject, "Stick");
			stick.gameObject.AddComponent<Image>();
			stick.onAxisChanged = new Joystick.AxisChangedEvent();
			stick.onAxisChanged.AddPersistentListener(setup.SetAxis);
			stick.enabled = false;
			c.controls = new Behaviour[] { stick, setup };
			Place(Ui.Button(c.gameObject, "JoystickSettings", setup.ShowSettings).gameObject, 150, 150, 80, 80);
			return c;
		}

		/// <summary>A vertical slider for one motor, the component's index.</summary>
		RoboComponent MotorSlider()
		{
			RoboComponent c = Control<MotorData>("MotorSlider", ModuleType.Motor, 1, 2, "motor");
			var motor = c.gameObject.AddComponent<MotorController>();
			var slider = c.gameObject.AddComponent<RoboSlider>();
			slider.axis = RoboSlider.Axis.Vertical;
			slider.handle = Ui.Image(c.gameObject, "Handle").rectTransform;
			slider.handle.sizeDelta = new Vector2(CellSize, 60);
			slider.onValueChanged = new RoboSlider.ValueChangedEvent();
			slider.onValueChanged.AddPersistentListener(motor.SetSpeed);
			slider.onHandleDown = new UnityEvent();
			slider.onHandleUp = new UnityEvent();
			slider.enabled = false;
			c.controls = new Behaviour[] { slider };
			return c;
		}

		/// <summary>A dial that turns the servo of the component's index, up to 90 degrees each way.</summary>
		RoboComponent ServoDial()
		{
			RoboComponent c = Control<ControlData>("ServoDial", ModuleType.Servo, 1, 1, "servo");
			var dial = c.gameObject.AddComponent<RoboDial>();
			dial.limit = 90;
			dial.dial = Ui.Image(c.gameObject, "Dial").rectTransform;
			// The dial's grip, at its rim: a drag on it turns the dial around its centre.
			Place(Ui.Image(dial.dial.gameObject, "DialGrip").gameObject, 0, 70, 40, 40);
			dial.progress = Ui.Image(c.gameObject, "Progress");
			dial.onDial = new RoboDial.DialEvent();
			dial.onDial.AddPersistentListener(c.SetServo);
			dial.onDialEnd = new RoboDial.DialEvent();
			dial.enabled = false;
			c.controls = new Behaviour[] { dial };
			return c;
		}

		/// <summary>A colour wheel with an on/off switch for the LED of the component's index.</summary>
		RoboComponent LedWheel()
		{
			RoboComponent c = Control<ControlData>("LedWheel", ModuleType.LedRgb, 1, 1, "led");
			var wheel = c.gameObject.AddComponent<ColorWheel>();
			wheel.handle = Ui.Image(c.gameObject, "WheelHandle").rectTransform;
			wheel.onValueChanged = new ColorWheel.ValueChangedEvent();
			wheel.onValueChanged.AddPersistentListener(c.SetLedColor);
			wheel.onHandleDown = new UnityEvent();
			wheel.onHandleUp = new UnityEvent();
			wheel.enabled = false;
			RoboToggle toggle = Ui.Add<RoboToggle>(c.gameObject, "LedSwitch");
			Place(toggle.gameObject, 0, -70, 120, 50);
			toggle.background = toggle.gameObject.AddComponent<Image>();
			toggle.knob = Ui.Image(toggle.gameObject, "Knob").rectTransform;
			toggle.icon = Ui.Image(toggle.gameObject, "LedIcon");
			toggle.onValueChanged = new RoboToggle.ValueChangedEvent();
			toggle.onValueChanged.AddPersistentListener(c.SetLedOn);
			toggle.enabled = false;
			c.controls = new Behaviour[] { wheel, toggle };
			return c;
		}

		/// <summary>The 8x8 LED screen: a pixel tap sends the whole picture.</summary>
		RoboComponent LedScreen()
		{
			RoboComponent c = Control<ControlData>("LedScreen", ModuleType.LedMatrix, 2, 2, "screen");
			var screen = c.gameObject.AddComponent<LedScreenCode>();
			screen.spriteOn = Ui.Sprite("pixel-on");
			screen.spriteOff = Ui.Sprite("pixel-off");
			screen.onValueChanged = new LedScreenCode.ValueChangedEvent();
			screen.onValueChanged.AddPersistentListener(c.SetMatrix);
			screen.enabled = false;
			c.controls = new Behaviour[] { screen };
			return c;
		}

		/// <summary>The motor settings popup: per motor a rotation button (Left, Ignore, Right) and a demo, then reverse and close.</summary>
		static JoystickSettings JoystickSettingsPrefab()
		{
			GameObject go = Engine.Prefab("JoystickSettingsPopup");
			go.AddComponent<RectTransform>();
			var settings = go.AddComponent<JoystickSettings>();
			settings.left = new Graphic[4];
			settings.minus = new Graphic[4];
			settings.right = new Graphic[4];
			for (int i = 0; i < 4; i++)
			{
				Button rotation = Ui.Button(go, "Rotation" + (i + 1), null);
				Relay.Add(rotation, i, settings.ToggleRotation);
				settings.left[i] = Ui.Image(rotation.gameObject, "Left");
				settings.minus[i] = Ui.Image(rotation.gameObject, "Ignore");
				settings.right[i] = Ui.Image(rotation.gameObject, "Right");
				Relay.Add(Ui.Button(go, "Demo" + (i + 1), null), i, settings.PlayDemo);
			}
			settings.reverse = Ui.Button(go, "Reverse", settings.ToggleReverse).GetComponent<Image>();
			Ui.Button(go, "CloseSettings", settings.DestroySelf);
			return settings;
		}

		/// <summary>The world point where a control of width x height cells lies over cells from (x, y) up and right.</summary>
		public Vector3 Cell(int x, int y, int width = 1, int height = 1)
		{
			Rect r = grid.GetComponent<RectTransform>().rect;
			return grid.transform.TransformPoint(new Vector3(r.xMin + (x + width / 2f) * CellSize, r.yMin + (y + height / 2f) * CellSize, 0));
		}

		static GameObject Place(GameObject go, float x, float y, float width, float height)
		{
			var rt = go.GetComponent<RectTransform>();
			rt.localPosition = new Vector3(x, y, 0);
			rt.sizeDelta = new Vector2(width, height);
			return go;
		}
	}

	/// <summary>
	/// A listener as the inspector wires it on a prefab: a method with a fixed int argument, or with
	/// none where the event passes one (Invoke(string) for an input field's end of edit).
	/// </summary>
	public class Relay : MonoBehaviour
	{
		[Serializable]
		public class IntEvent : UnityEvent<int> { }

		public int value;
		public IntEvent withValue = new IntEvent();
		public UnityEvent call = new UnityEvent();

		public void Invoke()
		{
			withValue.Invoke(value);
			call.Invoke();
		}

		public void Invoke(string text) { Invoke(); }

		public static Relay Add(GameObject go, UnityAction call)
		{
			var relay = go.AddComponent<Relay>();
			relay.call.AddPersistentListener(call);
			return relay;
		}

		public static void Add(Button button, int value, UnityAction<int> call)
		{
			var relay = button.gameObject.AddComponent<Relay>();
			relay.value = value;
			relay.withValue.AddPersistentListener(call);
			button.onClick.AddPersistentListener(relay.Invoke);
		}
	}
}
