using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The objects of the workspace scene (the code editor) that the jobs go through, as the scene would hold
	/// them. Further parts of the scene are added by the files of other jobs through Parts.
	/// </summary>
	public class WorkspaceScene
	{
		/// <summary>Further parts of the workspace scene, added by the files of other jobs.</summary>
		public static readonly List<System.Action<WorkspaceScene>> Parts = new List<System.Action<WorkspaceScene>>();

		/// <summary>The dock's categories, in the order of Dock.categories and Dock.groups (as the tutorials open them).</summary>
		public static readonly string[] Categories = { "Sounds", "Lights", "Movement", "Triggers" };

		public GameObject canvas;
		/// <summary>WorkspaceCode with the root StateContainer; its Image is the background states are dropped on.</summary>
		public WorkspaceCode workspace;
		/// <summary>The states' container (tag "Content").</summary>
		public RectTransform content;
		public GameObject toolbar;
		public Button startButton, backButton, connectButton, loopButton, eraserButton, restoreButton;
		public InputField projectName;
		public Dock dock;
		/// <summary>Each category's tab and its group of palette items.</summary>
		public Button[] categories;
		public CanvasGroup[] groups;
		public DeleteAreaCode deleteArea;
		public GameObject saveWindow;
		public MotorSetupWindow motorSetupWindow;
		public HintController hints;
		public WorkshopSelector workshopSelector;

		public State statePrefab, loopPrefab;
		public Transition transitionPrefab;
		public ProgramPointer pointerPrefab;
		/// <summary>The popup that holds a block's settings panel.</summary>
		public Popup popupPrefab;
		/// <summary>The block prefabs by their XML type ("motor", "light", ...; triggers "clicked", "timer", ...).</summary>
		public readonly Dictionary<string, Action> actionPrefabs = new Dictionary<string, Action>();
		public readonly Dictionary<string, Trigger> triggerPrefabs = new Dictionary<string, Trigger>();
		/// <summary>The palette items by name ("Motor1", "Button1", "Timer", ...).</summary>
		public readonly Dictionary<string, ObjectCreator> creators = new Dictionary<string, ObjectCreator>();

		// The blocks: XML type, WorkspaceCode field, holder, module (for the palette) and category.
		static readonly (string type, string field, Type holder)[] ActionTypes =
		{
			("motor", "motorPrefab", typeof(MoveDataHolder)), ("servo", "servoPrefab", typeof(ServoDataHolder)),
			("turn", "turnPrefab", typeof(TurnDataHolder)), ("drive", "drivePrefab", typeof(DriveDataHolder)),
			("linetracker", "linetrackerPrefab", typeof(LinetrackerDataHolder)), ("light", "lightPrefab", typeof(LightDataHolder)),
			("blink", "blinkPrefab", typeof(BlinkDataHolder)), ("screen", "screenPrefab", typeof(ScreenDataHolder)),
			("screentext", "screenTextPrefab", typeof(ScreenTextDataHolder)), ("sound", "soundPrefab", typeof(SoundDataHolder)),
			("usersound", "userSoundPrefab", typeof(UserSoundDataHolder)), ("standby", "standByPrefab", typeof(WaitDataHolder)),
			("notification", "notificationPrefab", typeof(NotificationDataHolder)), ("photo", "photoPrefab", typeof(DataHolder)),
			("signal", "signalPrefab", typeof(SignalDataHolder)),
		};

		static readonly (string type, string field, Type holder)[] TriggerTypes =
		{
			("clicked", "clickedTriggerPrefab", typeof(ClickedTriggerDataHolder)), ("clock", "clockTriggerPrefab", typeof(ClockTriggerDataHolder)),
			("hold", "holdTriggerPrefab", typeof(ClickedTriggerDataHolder)), ("irsignal", "irSignalTriggerPrefab", typeof(IRTriggerDataHolder)),
			("light", "lightTriggerPrefab", typeof(LightTriggerDataHolder)), ("motion", "motionTriggerPrefab", typeof(MotionTriggerDataHolder)),
			("obstacle", "obstacleTriggerPrefab", typeof(ObstacleTriggerDataHolder)), ("pickup", "pickUpTriggerPrefab", typeof(PickUpTriggerDataHolder)),
			("putdown", "putDownTriggerPrefab", typeof(PutDownTriggerDataHolder)), ("release", "releaseTriggerPrefab", typeof(ClickedTriggerDataHolder)),
			("sound", "soundTriggerPrefab", typeof(SoundTriggerDataHolder)), ("temperature", "temperatureTriggerPrefab", typeof(TemperatureTriggerDataHolder)),
			("timer", "timerTriggerPrefab", typeof(TimerTriggerDataHolder)), ("limiter", "limiterTriggerPrefab", typeof(LimiterTriggerDataHolder)),
			("movement", "movementTriggerPrefab", typeof(MovementTriggerDataHolder)), ("linetracker_trigger", "linetrackerTriggerPrefab", typeof(LinetrackerTriggerDataHolder)),
			("accelerometer", "accelerometerTriggerPrefab", typeof(AccelerometerTriggerDataHolder)),
		};

		// The palette: item name, block type, trigger or not, module and category.
		static readonly (string name, string type, bool trigger, ModuleType module, int index, int category)[] Palette =
		{
			("Motor1", "motor", false, ModuleType.Motor, 0, 2), ("Motor2", "motor", false, ModuleType.Motor, 1, 2),
			("Servo1", "servo", false, ModuleType.Servo, 0, 2), ("Light1", "light", false, ModuleType.LedRgb, 0, 1),
			("Light2", "light", false, ModuleType.LedRgb, 1, 1), ("Blink1", "blink", false, ModuleType.LedRgb, 0, 1),
			("Screen", "screen", false, ModuleType.LedMatrix, 0, 1), ("StandBy", "standby", false, ModuleType.Unknown, 0, 1),
			("Button1", "clicked", true, ModuleType.Button, 0, 3), ("Button2", "clicked", true, ModuleType.Button, 1, 3),
			("LightTrigger", "light", true, ModuleType.Lightsensor, 0, 3), ("Obstacle", "obstacle", true, ModuleType.Ultrasonic, 0, 3),
			("Timer", "timer", true, ModuleType.Unknown, 0, 3),
		};


		public static WorkspaceScene Build()
		{
			var s = new WorkspaceScene();
			s.canvas = Ui.Canvas("Canvas");
			GameObject root = Ui.Object(s.canvas, "Workspace");
			Stretch(root);
			Image background = root.AddComponent<Image>();
			s.content = Ui.Object(root, "Content").GetComponent<RectTransform>();
			s.content.tag = "Content";
			s.content.gameObject.AddComponent<CanvasGroup>();
			root.AddComponent<StateContainer>().container = s.content;
			s.workspace = root.AddComponent<WorkspaceCode>();
			WorkspaceCode w = s.workspace;
			w.background = background;

			s.Prefabs();
			s.Toolbar();
			s.Dock();
			s.deleteArea = Ui.Add<DeleteAreaCode>(s.canvas, "DeleteArea");
			s.deleteArea.gameObject.AddComponent<Image>();
			s.deleteArea.transform.localPosition = new Vector3(-440, 700);
			s.deleteArea.binTop = Ui.Object(s.deleteArea, "BinTop").GetComponent<RectTransform>();
			s.deleteArea.binBottom = Ui.Object(s.deleteArea, "BinBottom").GetComponent<RectTransform>();

			s.saveWindow = w.saveWindow = Ui.Inactive(s.canvas, "SaveWindow");
			Ui.Button(s.saveWindow, "Save", w.SaveAndExit);
			Ui.Button(s.saveWindow, "DontSave", w.JustExit);
			s.MotorSetup();

			w.preview = new GameObject("PreviewCamera").AddComponent<Camera>();
			w.preview.targetTexture = new RenderTexture(256, 256, 24);
			w.hideOnPreview = new[] { s.toolbar, s.dock.gameObject };

			s.hints = new GameObject("HintController").AddComponent<HintController>();
			s.hints.hintPrefab = HintPrefab();
			s.workshopSelector = new GameObject("WorkshopSelector").AddComponent<WorkshopSelector>();
			s.workshopSelector.rollerGameRules = Ui.Inactive(s.canvas, "RollerGameRules");

			foreach (var part in Parts) part(s);
			return s;
		}

		static void Stretch(GameObject go)
		{
			var rect = go.GetComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
		}

		static GameObject At(GameObject go, float x, float y)
		{
			go.transform.localPosition = new Vector3(x, y);
			return go;
		}

		/// <summary>The top bar: run, the tools, back, the project's name and the workshop's restore button.</summary>
		void Toolbar()
		{
			WorkspaceCode w = workspace;
			toolbar = At(Ui.Object(canvas, "Toolbar"), 0, 880);
			backButton = Ui.Button(toolbar, "Back", w.Exit);
			At(backButton.gameObject, -440, 0);
			projectName = w.projectName = Ui.Input(toolbar, "ProjectName");
			At(projectName.gameObject, -250, 0);
			connectButton = Ui.Button(toolbar, "Connect", w.ToggleConnectMode);
			At(connectButton.gameObject, -60, 0);
			w.connectBackground = connectButton.GetComponent<Image>();
			w.connectIcons = new[] { Ui.Image(connectButton.gameObject, "ConnectIcon") };
			w.connectBackgroundOn = new Color(141f / 255f, 231f / 255f, 152f / 255f);
			w.connectIconOn = Color.white;
			loopButton = Ui.Button(toolbar, "Loop", w.ToggleLoopMode);
			At(loopButton.gameObject, 60, 0);
			w.loop = loopButton.GetComponent<Image>();
			w.loop.sprite = Ui.Sprite("loop-off");
			w.loopOn = Ui.Sprite("loop-on");
			eraserButton = Ui.Button(toolbar, "Eraser", w.ToggleEraserTool);
			At(eraserButton.gameObject, 180, 0);
			w.eraserBackground = eraserButton.GetComponent<Image>();
			w.eraserIcons = new[] { Ui.Image(eraserButton.gameObject, "EraserIcon") };
			w.eraserBackgroundOn = new Color(1f, 147f / 255f, 167f / 255f);
			w.eraserIconOn = Color.white;
			restoreButton = Ui.Button(toolbar, "Restore", w.RestoreWorkshop);
			At(restoreButton.gameObject, 300, 0);
			w.restoreButton = restoreButton.gameObject;
			w.restoreButton.SetActive(false);
			startButton = Ui.Button(toolbar, "Start", w.ToggleRun);
			At(startButton.gameObject, 440, 0);
			w.startImage = startButton.GetComponent<Image>();
			w.startSprite = Ui.Sprite("start");
			w.startDisabledSprite = Ui.Sprite("start-disabled");
			w.stopSprite = Ui.Sprite("stop");
		}

		/// <summary>The dock at the bottom: a tab per category, each opening its group of palette items.</summary>
		void Dock()
		{
			GameObject root = At(Ui.Object(canvas, "Dock"), 0, -860);
			dock = root.AddComponent<Dock>();
			dock.dock = Ui.Object(root, "DockPanel").GetComponent<RectTransform>();
			dock.dock.tag = "Dock";
			dock.dock.gameObject.AddComponent<Image>();
			dock.container = Ui.Object(dock.dock, "Groups").GetComponent<RectTransform>();
			dock.hightlight = Ui.Image(root, "Highlight");
			categories = new Button[Categories.Length];
			groups = new CanvasGroup[Categories.Length];
			for (int i = 0; i < Categories.Length; i++)
			{
				int index = i;
				categories[i] = Ui.Button(root, Categories[i], () => dock.ToggleCategory(index));
				At(categories[i].gameObject, -400 + 200 * i, 150);
				groups[i] = Ui.Add<CanvasGroup>(dock.container.gameObject, Categories[i] + "Group");
				groups[i].blocksRaycasts = false;
			}
			dock.categories = categories.Select(c => (Graphic)c.GetComponent<Image>()).ToArray();
			dock.groups = groups;

			foreach (var item in Palette)
			{
				GameObject prefab = item.trigger ? triggerPrefabs[item.type].gameObject : actionPrefabs[item.type].gameObject;
				ObjectCreator creator = Creator(groups[item.category].gameObject, item.name, prefab, item.module, item.index);
				creators[item.name] = creator;
			}
		}

		/// <summary>
		/// A palette item: dragging it makes a block of that prefab; it shows only while its module is attached
		/// (Unknown: always).
		/// </summary>
		public ObjectCreator Creator(GameObject group, string name, GameObject prefab, ModuleType module, int index)
		{
			GameObject go = Ui.Object(group, name);
			go.AddComponent<Image>();
			var visible = go.AddComponent<ModuleVisible>();
			visible.type = module;
			visible.index = index;
			var creator = go.AddComponent<ObjectCreator>();
			creator.prefab = prefab;
			return creator;
		}

		/// <summary>The motor setup window: a MotorSetup and its JoystickSettings panel, shown by Show.</summary>
		void MotorSetup()
		{
			motorSetupWindow = Ui.Add<MotorSetupWindow>(canvas, "MotorSetupWindow");
			motorSetupWindow.setup = motorSetupWindow.gameObject.AddComponent<MotorSetup>();
			GameObject panel = Ui.Inactive(motorSetupWindow.gameObject, "JoystickSettings");
			JoystickSettings settings = motorSetupWindow.panel = panel.AddComponent<JoystickSettings>();
			int motors = Module.NumberForType(ModuleType.Motor);
			settings.left = new Graphic[motors];
			settings.minus = new Graphic[motors];
			settings.right = new Graphic[motors];
			for (int i = 0; i < motors; i++)
			{
				int index = i;
				GameObject row = Ui.Object(panel, "Motor" + (i + 1));
				Button rotation = Ui.Button(row, "Rotation" + (i + 1), () => settings.ToggleRotation(index));
				settings.left[i] = Ui.Image(rotation.gameObject, "Left");
				settings.minus[i] = Ui.Image(rotation.gameObject, "Minus");
				settings.right[i] = Ui.Image(rotation.gameObject, "Right");
				Ui.Button(row, "Demo" + (i + 1), () => settings.PlayDemo(index));
			}
			settings.reverse = Ui.Button(panel, "Reverse", settings.ToggleReverse).GetComponent<Image>();
			Ui.Button(panel, "CloseMotorSetup", () => panel.SetActive(false));
		}

		static Hint HintPrefab()
		{
			GameObject prefab = Engine.Prefab("Hint");
			prefab.AddComponent<RectTransform>();
			var hint = prefab.AddComponent<Hint>();
			hint.window = Ui.Object(prefab, "Window").GetComponent<RectTransform>();
			hint.label = Ui.Text(hint.window.gameObject, "HintText");
			return hint;
		}

		/// <summary>The prefabs: state, loop, transition, start pointer, popup, and every block with its holder.</summary>
		void Prefabs()
		{
			WorkspaceCode w = workspace;
			popupPrefab = PopupPrefab();
			pointerPrefab = PointerPrefab();
			transitionPrefab = w.transitionPrefab = TransitionPrefab();
			loopPrefab = w.loopPrefab = LoopPrefab();
			statePrefab = w.statePrefab = StatePrefab();
			statePrefab.loopPrefab = loopPrefab.transform;

			foreach (var (type, field, holder) in ActionTypes)
			{
				Action a = ActionPrefab(type, holder);
				actionPrefabs[type] = a;
				typeof(WorkspaceCode).GetField(field).SetValue(w, a);
			}
			foreach (var (type, field, holder) in TriggerTypes)
			{
				Trigger t = TriggerPrefab(type, holder);
				triggerPrefabs[type] = t;
				typeof(WorkspaceCode).GetField(field).SetValue(w, t);
			}
			triggerPrefabs["hold"].GetComponent<ClickedTriggerDataHolder>().type = (int)ClickedTriggerDataHolder.Type.Pressed;
			triggerPrefabs["release"].GetComponent<ClickedTriggerDataHolder>().type = (int)ClickedTriggerDataHolder.Type.Released;

			Settings(actionPrefabs["motor"], MoveSettingsPrefab());
			Settings(triggerPrefabs["clicked"], ClickedSettingsPrefab());
			Settings(triggerPrefabs["light"], LightTriggerSettingsPrefab());
			Settings(triggerPrefabs["accelerometer"], AccelerometerSettingsPrefab());
			Settings(loopPrefab, LoopSettingsPrefab());
		}

		/// <summary>A state: a circle of up to five blocks, with its start step, link handle and loop tool.</summary>
		State StatePrefab()
		{
			GameObject prefab = Engine.Prefab("State");
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(160, 160);
			prefab.AddComponent<Image>();
			prefab.AddComponent<CanvasGroup>();
			var state = prefab.AddComponent<State>();
			state.transitionPrefab = transitionPrefab;
			var container = prefab.AddComponent<ActionContainer>();
			container.container = Ui.Object(prefab, "Actions").transform;
			prefab.AddComponent<StatePlugin>();
			prefab.AddComponent<Draggable>();
			prefab.AddComponent<EraserTool>();
			var loopCreator = prefab.AddComponent<LoopCreator>();
			loopCreator.prefab = loopPrefab.transform;
			loopCreator.enabled = false;

			var step = Ui.Add<ProgramStep>(prefab, "Step");
			step.graphic = step.gameObject.AddComponent<Image>();
			step.tag = Ui.Object(step, "Tag").transform;
			step.startPrefab = pointerPrefab;
			Ui.Add<TransitionCreator>(prefab, "TransitionCreator").prefab = transitionPrefab;
			Ui.Image(prefab.transform.Find("TransitionCreator").gameObject, "Handle");
			return state;
		}

		/// <summary>A loop: a state holding a row of states, run count times.</summary>
		State LoopPrefab()
		{
			GameObject prefab = Engine.Prefab("Loop");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<Image>();
			prefab.AddComponent<CanvasGroup>();
			var state = prefab.AddComponent<State>();
			state.transitionPrefab = transitionPrefab;
			prefab.AddComponent<LoopStateContainer>().container = Ui.Object(prefab, "States").transform;
			var holder = prefab.AddComponent<LoopDataHolder>();
			holder.counter = Ui.Text(prefab, "Counter");
			prefab.AddComponent<Draggable>();
			prefab.AddComponent<EraserTool>();
			Ui.Add<TransitionCreator>(prefab, "TransitionCreator").prefab = transitionPrefab;
			return state;
		}

		/// <summary>A link between two states; its triggers sit in its container.</summary>
		static Transition TransitionPrefab()
		{
			GameObject prefab = Engine.Prefab("Transition");
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 20);
			prefab.AddComponent<Image>();
			var t = prefab.AddComponent<Transition>();
			t.container = Ui.Object(prefab, "LinkTriggers").GetComponent<RectTransform>();
			prefab.AddComponent<EraserTool>();
			return t;
		}

		static ProgramPointer PointerPrefab()
		{
			GameObject prefab = Engine.Prefab("ProgramPointer");
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
			prefab.AddComponent<Image>();
			prefab.AddComponent<Draggable>();
			return prefab.AddComponent<ProgramPointer>();
		}

		static Popup PopupPrefab()
		{
			GameObject prefab = Engine.Prefab("Popup");
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
			prefab.AddComponent<CanvasGroup>();
			var popup = prefab.AddComponent<Popup>();
			Ui.Button(prefab, "ClosePopup", popup.DestroyThis);
			return popup;
		}

		/// <summary>A block of the code: the Action with its holder, dragged into states.</summary>
		public Action ActionPrefab(string type, Type holder, Type action = null)
		{
			GameObject prefab = Block(char.ToUpper(type[0]) + type.Substring(1), holder);
			var a = (Action)prefab.AddComponent(action ?? typeof(Action));
			a.type = type;
			a.containerPrefab = statePrefab.GetComponent<ActionContainer>();
			a.shadow = Ui.Object(prefab, "Shadow").GetComponent<RectTransform>();
			a.number = Ui.Text(prefab, "Number");
			return a;
		}

		/// <summary>A trigger, dragged onto a link.</summary>
		static Trigger TriggerPrefab(string type, Type holder)
		{
			GameObject prefab = Block(char.ToUpper(type[0]) + type.Substring(1) + "Trigger", holder);
			prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(76, 76);
			var t = prefab.AddComponent<Trigger>();
			t.type = type;
			t.body = prefab.GetComponent<Image>();
			t.shadow = Ui.Object(prefab, "Shadow").GetComponent<RectTransform>();
			t.number = Ui.Text(prefab, "Number");
			t.icon = new[] { Ui.Object(prefab, "Icon").transform };
			return t;
		}

		/// <summary>What every block has: its body, the drag, its module and its holder with the holder's art.</summary>
		static GameObject Block(string name, Type holder)
		{
			GameObject prefab = Engine.Prefab(name);
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<Image>();
			prefab.AddComponent<CanvasGroup>();
			prefab.AddComponent<Draggable>();
			prefab.AddComponent<ModuleRequirement>();
			prefab.AddComponent<EraserTool>();
			Art(prefab.AddComponent(holder));
			return prefab;
		}

		/// <summary>The holder's labels and icons (the public UI fields of its own class), blank placeholders.</summary>
		static void Art(Component holder)
		{
			for (Type t = holder.GetType(); t != typeof(DataHolder) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType == typeof(Text)) f.SetValue(holder, Ui.Text(holder.gameObject, f.Name));
					else if (f.FieldType == typeof(Image) || f.FieldType == typeof(Graphic)) f.SetValue(holder, Ui.Image(holder.gameObject, f.Name));
					else if (f.FieldType == typeof(Sprite)) f.SetValue(holder, Ui.Sprite(f.Name));
					else if (f.FieldType == typeof(Sprite[])) f.SetValue(holder, Enumerable.Range(0, 3).Select(i => Ui.Sprite(f.Name + i)).ToArray());
				}
			}
		}

		/// <summary>A tap on the block opens its settings panel in a popup.</summary>
		public void Settings(Component block, SettingsCode settings)
		{
			var popup = block.gameObject.AddComponent<SettingsPopup>();
			popup.popupPrefab = popupPrefab.transform;
			popup.settingsPrefab = settings;
		}

		public static T Panel<T>(string name) where T : SettingsCode
		{
			GameObject prefab = Engine.Prefab(name);
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
			return prefab.AddComponent<T>();
		}

		/// <summary>A vertical slider of the panels, its handle in its track; it keeps its value.</summary>
		public static RoboSlider Slider(GameObject parent, string name, float min, float max, UnityEngine.Events.UnityAction<RoboSlider> changed)
		{
			GameObject go = Ui.Object(parent, name);
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 300);
			RectTransform handle = Ui.Image(go, "Handle").rectTransform;
			handle.sizeDelta = new Vector2(60, 60);
			var slider = go.AddComponent<RoboSlider>();
			slider.handle = handle;
			slider.axis = RoboSlider.Axis.Vertical;
			slider.minValue = min;
			slider.maxValue = max;
			slider.resetToDefault = false;
			slider.integerValue = true;
			slider.onValueChanged = new RoboSlider.ValueChangedEvent();
			slider.onHandleDown = new UnityEngine.Events.UnityEvent();
			slider.onHandleUp = new UnityEngine.Events.UnityEvent();
			slider.onValueChanged.AddPersistentListener(changed);
			return slider;
		}

		static MoveSettings MoveSettingsPrefab()
		{
			var m = Panel<MoveSettings>("MoveSettings");
			GameObject p = m.gameObject;
			m.name = Ui.Text(p, "MotorName");
			m.indicatorPositive = Ui.Image(p, "IndicatorPositive");
			m.indicatorNegative = Ui.Image(p, "IndicatorNegative");
			m.indicator = Ui.Image(p, "SpeedIndicator");
			m.distanceIndicator = Ui.Text(p, "Distance");
			m.speedIndicator = Ui.Text(p, "Speed");
			m.distanceSlider = Slider(p, "DistanceSlider", -110, 110, m.UpdateDistanceIndicators);
			m.speedSlider = Slider(p, "SpeedSlider", 0, 100, m.UpdateSpeedIndicators);
			m.reverseToggle = Ui.Add<Toggle>(p, "Reverse");
			m.reverseToggle.onValueChanged.AddPersistentListener(m.SetReverse);
			return m;
		}

		static ClickedTriggerSettings ClickedSettingsPrefab()
		{
			var c = Panel<ClickedTriggerSettings>("ClickedTriggerSettings");
			GameObject p = c.gameObject;
			c.name = Ui.Text(p, "ButtonName", "Button clicked");
			c.indicator = Ui.Image(p, "Indicator");
			c.value = Ui.Text(p, "Times");
			c.message = Ui.Text(p, "Message");
			c.message.gameObject.SetActive(false);
			c.slider = Slider(p, "TimesSlider", 1, 3, c.UpdateIndicator);
			c.clicked = Ui.Add<Toggle>(p, "Clicked");
			c.pressed = Ui.Add<Toggle>(p, "Pressed");
			c.released = Ui.Add<Toggle>(p, "Released");
			return c;
		}

		static LightTriggerSettings LightTriggerSettingsPrefab()
		{
			var l = Panel<LightTriggerSettings>("LightTriggerSettings");
			GameObject p = l.gameObject;
			l.indicator = Ui.Image(p, "Indicator");
			l.current = Ui.Image(p, "Current");
			l.value = Ui.Text(p, "Value");
			l.condition = Ui.Text(p, "Condition");
			Ui.Button(p, "ToggleCondition", l.ConditionChanged);
			l.slider = Slider(p, "LightSlider", 0, 1, l.UpdateIndicator);
			l.slider.integerValue = false;
			return l;
		}

		static AccelerometerTriggerSettings AccelerometerSettingsPrefab()
		{
			var a = Panel<AccelerometerTriggerSettings>("AccelerometerTriggerSettings");
			GameObject p = a.gameObject;
			a.putDown = Ui.Add<Toggle>(p, "PutDownToggle");
			a.pickUp = Ui.Add<Toggle>(p, "PickUpToggle");
			a.movement = Ui.Add<Toggle>(p, "MovementToggle");
			a.dots = new[] { Ui.Image(p, "PutDownDot").gameObject, Ui.Image(p, "PickUpDot").gameObject, Ui.Image(p, "MovementDot").gameObject };
			return a;
		}

		static LoopSettings LoopSettingsPrefab()
		{
			var l = Panel<LoopSettings>("LoopSettings");
			GameObject p = l.gameObject;
			l.indicator = Ui.Image(p, "Indicator");
			l.value = Ui.Text(p, "Count");
			l.slider = Slider(p, "CountSlider", 1, 10, l.UpdateIndicator);
			return l;
		}
	}
}
