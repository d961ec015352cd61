/*
 * Builds the workspace editor's object graph in code and returns it as a WorkspaceScene that holds
 * references to everything built. Build creates the canvas and the workspace root, then runs
 * Prefabs, Toolbar and Dock, then adds the delete area, the save and motor-setup windows, the
 * preview camera, the hints and the notifications, and runs every registered Parts callback last.
 * The order matters: Dock looks up block prefabs by type in actionPrefabs and triggerPrefabs, and
 * inside Prefabs each prefab must exist before the prefabs that reference it. Block prefabs come
 * from the ActionTypes and TriggerTypes tables and are written into WorkspaceCode fields by
 * reflection on the field names. Nested helper components supply toggle groups and adapt events to
 * listeners with different signatures.
 */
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

		/// <summary>
		/// Same shape as ActionTypes. "hold" and "release" reuse ClickedTriggerDataHolder, so they
		/// differ only by the holder type that Prefabs sets after the loop.
		/// </summary>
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
			("Motor3", "motor", false, ModuleType.Motor, 2, 2), ("Motor4", "motor", false, ModuleType.Motor, 3, 2),
			("Servo1", "servo", false, ModuleType.Servo, 0, 2), ("Servo2", "servo", false, ModuleType.Servo, 1, 2),
			("Linetracker", "linetracker", false, ModuleType.Linetracker, 0, 2),
			("Light1", "light", false, ModuleType.LedRgb, 0, 1), ("Light2", "light", false, ModuleType.LedRgb, 1, 1),
			("Blink1", "blink", false, ModuleType.LedRgb, 0, 1), ("Blink2", "blink", false, ModuleType.LedRgb, 1, 1),
			("Screen", "screen", false, ModuleType.LedMatrix, 0, 1), ("ScreenText", "screentext", false, ModuleType.LedMatrix, 0, 1),
			("StandBy", "standby", false, ModuleType.Unknown, 0, 1), ("Notification", "notification", false, ModuleType.Unknown, 0, 1),
			("Button1", "clicked", true, ModuleType.Button, 0, 3), ("Button2", "clicked", true, ModuleType.Button, 1, 3),
			("LightTrigger", "light", true, ModuleType.Lightsensor, 0, 3), ("Obstacle", "obstacle", true, ModuleType.Ultrasonic, 0, 3),
			("SoundTrigger", "sound", true, ModuleType.Ultrasonic, 0, 3), ("Motion", "motion", true, ModuleType.Motion, 0, 3),
			("Temperature", "temperature", true, ModuleType.Meteo, 0, 3),
			("LinetrackerTrigger", "linetracker_trigger", true, ModuleType.Linetracker, 0, 3),
			("Accelerometer1", "accelerometer", true, ModuleType.Accelerometer, 0, 3),
			("Accelerometer2", "accelerometer", true, ModuleType.Accelerometer, 1, 3),
			("Timer", "timer", true, ModuleType.Unknown, 0, 3), ("Clock", "clock", true, ModuleType.Unknown, 0, 3),
			("Limiter", "limiter", true, ModuleType.Unknown, 0, 3),
		};


		/// <summary>
		/// Build must be the only way to make a scene, because most fields are only set by the
		/// private builders it calls in order.
		/// </summary>
		public static WorkspaceScene Build()
		{
			var s = new WorkspaceScene();
			s.canvas = Ui.Canvas("Canvas");
			// The root becomes a full-canvas stretched panel, and its Image is the background that
			// WorkspaceCode keeps.
			GameObject root = Ui.Object(s.canvas, "Workspace");
			Stretch(root);
			Image background = root.AddComponent<Image>();
			s.content = Ui.Object(root, "Content").GetComponent<RectTransform>();
			// The tag "Content" must already be defined in the project's tag list, or setting it
			// throws.
			s.content.tag = "Content";
			s.content.gameObject.AddComponent<CanvasGroup>();
			// The root StateContainer holds its states under content rather than directly under
			// the root.
			root.AddComponent<StateContainer>().container = s.content;
			s.workspace = root.AddComponent<WorkspaceCode>();
			WorkspaceCode w = s.workspace;
			w.background = background;

			// Prefabs has to run before Dock, because Dock indexes actionPrefabs and
			// triggerPrefabs by palette type; a missing key throws KeyNotFoundException.
			s.Prefabs();
			s.Toolbar();
			s.Dock();
			s.deleteArea = Ui.Add<DeleteAreaCode>(s.canvas, "DeleteArea");
			s.deleteArea.gameObject.AddComponent<Image>();
			// The delete area is placed by a fixed local position on the canvas. Its two bin parts
			// are children of it.
			s.deleteArea.transform.localPosition = new Vector3(-440, 700);
			s.deleteArea.binTop = Ui.Object(s.deleteArea, "BinTop").GetComponent<RectTransform>();
			s.deleteArea.binBottom = Ui.Object(s.deleteArea, "BinBottom").GetComponent<RectTransform>();

			// The save window starts inactive. The same object is stored both in the scene and in
			// WorkspaceCode.
			s.saveWindow = w.saveWindow = Ui.Inactive(s.canvas, "SaveWindow");
			Ui.Button(s.saveWindow, "Save", w.SaveAndExit);
			Ui.Button(s.saveWindow, "DontSave", w.JustExit);
			s.MotorSetup();

			// The preview camera renders into its own 256×256 texture with a 24-bit depth buffer,
			// not to the screen.
			w.preview = new GameObject("PreviewCamera").AddComponent<Camera>();
			w.preview.targetTexture = new RenderTexture(256, 256, 24);
			// This reads toolbar and dock, so it must follow Toolbar and Dock; before them both
			// would be null.
			w.hideOnPreview = new[] { s.toolbar, s.dock.gameObject };

			s.hints = new GameObject("HintController").AddComponent<HintController>();
			s.hints.hintPrefab = HintPrefab();
			s.workshopSelector = new GameObject("WorkshopSelector").AddComponent<WorkshopSelector>();
			s.workshopSelector.rollerGameRules = Ui.Inactive(s.canvas, "RollerGameRules");

			// The notifications (the notification block's message, the drop's icon).
			var notifications = new GameObject("NotificationManager").AddComponent<NotificationManager>();
			notifications.canvas = s.canvas.GetComponent<Canvas>();
			notifications.prefab = MyRobotParts.NotificationPrefab();
			// After a drop in the workspace: reconnects, and restarts a running program.
			var reconnection = root.AddComponent<ReconnectionManager>();
			// The icon sits under an inactive "Icons" object, so it starts hidden even though the
			// icon object itself is active.
			reconnection.disconnectIcon = Ui.Image(Ui.Inactive(s.canvas, "Icons"), "DisconnectIcon").transform;

			// Parts run last and in list order, once every field and prefab exists.
			// SoundsParts.Workspace, for example, reads groups[0] and actionPrefabs["signal"], and
			// it replaces the "sound" and "usersound" prefabs made in Prefabs.
			foreach (var part in Parts) part(s);
			return s;
		}

		/// <summary>
		/// Anchors at 0 and 1 with a zero sizeDelta make the rect exactly fill its parent.
		/// </summary>
		static void Stretch(GameObject go)
		{
			var rect = go.GetComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
		}

		/// <summary>
		/// Sets the local position with z = 0 and returns the same object so that calls can be
		/// chained.
		/// </summary>
		static GameObject At(GameObject go, float x, float y)
		{
			go.transform.localPosition = new Vector3(x, y);
			return go;
		}

		/// <summary>The top bar: run, the tools, back, the project's name and the workshop's restore button.</summary>
		void Toolbar()
		{
			// The toolbar sits at y 880. Its buttons are laid out left to right at x −440 (back),
			// −250 (name), −60 (connect), 60 (loop), 180 (eraser), 300 (restore) and 440 (start).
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
			// The colour components are written as 0–255 values divided by 255, because Color
			// takes values from 0 to 1.
			w.connectBackgroundOn = new Color(141f / 255f, 231f / 255f, 152f / 255f);
			w.connectIconOn = Color.white;
			loopButton = Ui.Button(toolbar, "Loop", w.ToggleLoopMode);
			At(loopButton.gameObject, 60, 0);
			w.loop = loopButton.GetComponent<Image>();
			w.loop.sprite = Ui.Sprite("loop-off");
			// The loop button starts with the "loop-off" sprite, and loopOn is kept for
			// WorkspaceCode to swap in.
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
			// The restore button is built but hidden, so it takes no space or clicks until
			// WorkspaceCode shows it.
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
			// The dock sits at y −860. Its panel is tagged "Dock", and the groups live in the
			// panel's "Groups" child.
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
				// The lambda captures this per-iteration copy. Capturing i instead would make
				// every tab call ToggleCategory(4), the value i has once the loop ends.
				int index = i;
				categories[i] = Ui.Button(root, Categories[i], () => dock.ToggleCategory(index));
				// The tabs step across by 200: x −400, −200, 0 and 200 at y 150 for the four
				// categories.
				At(categories[i].gameObject, -400 + 200 * i, 150);
				groups[i] = Ui.Add<CanvasGroup>(dock.container.gameObject, Categories[i] + "Group");
				// Every group starts with blocksRaycasts off, so its items take no clicks until
				// the dock turns it on.
				groups[i].blocksRaycasts = false;
			}
			// Dock gets the tabs' Images as Graphics, in the same order as groups.
			dock.categories = categories.Select(c => (Graphic)c.GetComponent<Image>()).ToArray();
			dock.groups = groups;

			foreach (var item in Palette)
			{
				// The trigger flag picks the dictionary. A trigger "light" and an action "light"
				// are different prefabs under the same key.
				GameObject prefab = item.trigger ? triggerPrefabs[item.type].gameObject : actionPrefabs[item.type].gameObject;
				// A block of a module the robot holds one of needs that module, also when it comes from a file.
				if (Module.NumberForType(item.module) == 1)
					prefab.GetComponent<ModuleRequirement>().requirement = Module.BitmaskForType(item.module, 0);
				// The line tracker also needs two motors; the first accelerometer is the board's own.
				Type visible = item.type == "linetracker" && !item.trigger ? typeof(ModuleVisibleLinetracker)
					: item.module == ModuleType.Accelerometer ? typeof(ModuleVisibleAccelerometer) : typeof(ModuleVisible);
				// item.category indexes Categories: Motor1 has category 2, so it goes into
				// MovementGroup, and Timer has category 3, so it goes into TriggersGroup.
				ObjectCreator creator = Creator(groups[item.category].gameObject, item.name, prefab, item.module, item.index, visible);
				// Names are keys, so a second palette entry with the same name would replace the
				// first.
				creators[item.name] = creator;
			}
		}

		/// <summary>
		/// A palette item: dragging it makes a block of that prefab; it shows only while its module is attached
		/// (Unknown: always).
		/// </summary>
		public ObjectCreator Creator(GameObject group, string name, GameObject prefab, ModuleType module, int index, Type visibleType = null)
		{
			// A null visibleType means plain ModuleVisible. Any type passed in must derive from
			// ModuleVisible, or the cast throws InvalidCastException.
			GameObject go = Ui.Object(group, name);
			go.AddComponent<Image>();
			// The visible component gets module and index, which decide whether this item is
			// shown; the creator gets the prefab to clone.
			var visible = (ModuleVisible)go.AddComponent(visibleType ?? typeof(ModuleVisible));
			visible.type = module;
			visible.index = index;
			var creator = go.AddComponent<ObjectCreator>();
			creator.prefab = prefab;
			return creator;
		}

		/// <summary>The motor setup window: a MotorSetup and its JoystickSettings panel, shown by Show.</summary>
		void MotorSetup()
		{
			// One row per motor, as many as Module.NumberForType(Motor) returns; the three graphic
			// arrays get the same length.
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
				// A per-iteration copy, so each row's Rotation and Demo buttons pass their own
				// motor index.
				int index = i;
				GameObject row = Ui.Object(panel, "Motor" + (i + 1));
				Button rotation = Ui.Button(row, "Rotation" + (i + 1), () => settings.ToggleRotation(index));
				// Left, Minus and Right are children of the rotation button, at the same index as
				// their row.
				settings.left[i] = Ui.Image(rotation.gameObject, "Left");
				settings.minus[i] = Ui.Image(rotation.gameObject, "Minus");
				settings.right[i] = Ui.Image(rotation.gameObject, "Right");
				Ui.Button(row, "Demo" + (i + 1), () => settings.PlayDemo(index));
			}
			settings.reverse = Ui.Button(panel, "Reverse", settings.ToggleReverse).GetComponent<Image>();
			// The close button only deactivates the panel; the window and its MotorSetup stay.
			Ui.Button(panel, "CloseMotorSetup", () => panel.SetActive(false));
		}

		static Hint HintPrefab()
		{
			GameObject prefab = Engine.Prefab("Hint");
			prefab.AddComponent<RectTransform>();
			var hint = prefab.AddComponent<Hint>();
			// The label is a child of the window, so it moves and scales with it.
			hint.window = Ui.Object(prefab, "Window").GetComponent<RectTransform>();
			hint.label = Ui.Text(hint.window.gameObject, "HintText");
			return hint;
		}

		/// <summary>The prefabs: state, loop, transition, start pointer, popup, and every block with its holder.</summary>
		void Prefabs()
		{
			// Build order: the popup first, because Settings uses it; then pointer and transition,
			// which StatePrefab reads; then the loop, which the state needs as loopPrefab and for
			// its LoopCreator; then the state, whose ActionContainer every ActionPrefab reads.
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
				// GetField finds only public instance fields with that exact name. A misspelt name
				// returns null, and SetValue then throws NullReferenceException.
				typeof(WorkspaceCode).GetField(field).SetValue(w, a);
			}
			foreach (var (type, field, holder) in TriggerTypes)
			{
				Trigger t = TriggerPrefab(type, holder);
				triggerPrefabs[type] = t;
				typeof(WorkspaceCode).GetField(field).SetValue(w, t);
			}
			// Hold and release share ClickedTriggerDataHolder with clicked, and this type value is
			// all that tells their prefabs apart.
			triggerPrefabs["hold"].GetComponent<ClickedTriggerDataHolder>().type = (int)ClickedTriggerDataHolder.Type.Pressed;
			triggerPrefabs["release"].GetComponent<ClickedTriggerDataHolder>().type = (int)ClickedTriggerDataHolder.Type.Released;

			// Only the blocks listed here get a SettingsPopup from this method. Turn, drive,
			// photo, signal, hold, release and the other triggers get none here; sound and
			// usersound get theirs in SoundsParts.
			Settings(actionPrefabs["motor"], MoveSettingsPrefab());
			Settings(actionPrefabs["servo"], ServoSettingsPrefab());
			Settings(actionPrefabs["linetracker"], LinetrackerSettingsPrefab());
			Settings(actionPrefabs["light"], LightSettingsPrefab());
			Settings(actionPrefabs["blink"], BlinkSettingsPrefab());
			Settings(actionPrefabs["screen"], ScreenSettingsPrefab());
			Settings(actionPrefabs["screentext"], ScreenTextSettingsPrefab());
			Settings(actionPrefabs["standby"], WaitSettingsPrefab());
			Settings(actionPrefabs["notification"], NotificationSettingsPrefab());
			Settings(triggerPrefabs["clicked"], ClickedSettingsPrefab());
			Settings(triggerPrefabs["light"], LightTriggerSettingsPrefab());
			Settings(triggerPrefabs["accelerometer"], AccelerometerSettingsPrefab());
			Settings(triggerPrefabs["timer"], TimerSettingsPrefab());
			Settings(triggerPrefabs["obstacle"], ObstacleSettingsPrefab());
			Settings(triggerPrefabs["sound"], SoundTriggerSettingsPrefab());
			Settings(triggerPrefabs["motion"], MotionSettingsPrefab());
			Settings(triggerPrefabs["temperature"], TemperatureSettingsPrefab());
			Settings(triggerPrefabs["linetracker_trigger"], LinetrackerTriggerSettingsPrefab());
			Settings(triggerPrefabs["clock"], ClockSettingsPrefab());
			Settings(triggerPrefabs["limiter"], LimiterSettingsPrefab());
			// The loop's panel opens from its counter: a press on the loop itself picks it up.
			Settings(loopPrefab.GetComponent<LoopDataHolder>().counter, LoopSettingsPrefab());
		}

		/// <summary>A state: a circle of up to five blocks, with its start step, link handle and loop tool.</summary>
		State StatePrefab()
		{
			GameObject prefab = Engine.Prefab("State");
			// The state is 160×160, with an Image body and a CanvasGroup.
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
			// LoopCreator is built disabled, so a state does not make loops until something
			// enables it.
			loopCreator.enabled = false;

			// The ProgramStep child shows the program's start. Its startPrefab is the pointer
			// built earlier in Prefabs.
			var step = Ui.Add<ProgramStep>(prefab, "Step");
			step.graphic = step.gameObject.AddComponent<Image>();
			step.tag = Ui.Object(step, "Tag").transform;
			step.startPrefab = pointerPrefab;
			Ui.Add<TransitionCreator>(prefab, "TransitionCreator").prefab = transitionPrefab;
			// Find looks only at direct children by name, and it finds the TransitionCreator added
			// on the line above; the handle image goes under it.
			Ui.Image(prefab.transform.Find("TransitionCreator").gameObject, "Handle");
			return state;
		}

		/// <summary>A loop: a state holding a row of states, run count times.</summary>
		State LoopPrefab()
		{
			// A loop is a State with a LoopStateContainer in place of an ActionContainer. It has
			// no ProgramStep or LoopCreator, but it has the same transition creator.
			GameObject prefab = Engine.Prefab("Loop");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<Image>();
			prefab.AddComponent<CanvasGroup>();
			var state = prefab.AddComponent<State>();
			state.transitionPrefab = transitionPrefab;
			prefab.AddComponent<LoopStateContainer>().container = Ui.Object(prefab, "States").transform;
			var holder = prefab.AddComponent<LoopDataHolder>();
			// The counter Text is also the object whose tap opens the loop's settings (see the end
			// of Prefabs).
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
			// A transition is a 100×20 bar. Triggers dropped on it are parented under its
			// "LinkTriggers" rect.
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
			// The pointer is a draggable 60×60 image.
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
			// The popup's own close button calls DestroyThis on it.
			Ui.Button(prefab, "ClosePopup", popup.DestroyThis);
			return popup;
		}

		/// <summary>A block of the code: the Action with its holder, dragged into states.</summary>
		public Action ActionPrefab(string type, Type holder, Type action = null)
		{
			// The name is the type with its first letter capitalised: "linetracker" gives
			// "Linetracker". The type must not be empty, because type[0] is read.
			GameObject prefab = Block(char.ToUpper(type[0]) + type.Substring(1), holder);
			// A null action means the base Action. A given type must derive from Action, or the
			// cast throws.
			var a = (Action)prefab.AddComponent(action ?? typeof(Action));
			a.type = type;
			// This reads statePrefab, so statePrefab must be built first. Calls from Parts, which
			// run after Prefabs, meet that.
			a.containerPrefab = statePrefab.GetComponent<ActionContainer>();
			a.shadow = Ui.Object(prefab, "Shadow").GetComponent<RectTransform>();
			a.number = Ui.Text(prefab, "Number");
			return a;
		}

		/// <summary>A trigger, dragged onto a link.</summary>
		static Trigger TriggerPrefab(string type, Type holder)
		{
			// The name gets a "Trigger" suffix, so "clicked" gives "ClickedTrigger". Trigger
			// blocks are 76×76.
			GameObject prefab = Block(char.ToUpper(type[0]) + type.Substring(1) + "Trigger", holder);
			prefab.GetComponent<RectTransform>().sizeDelta = new Vector2(76, 76);
			var t = prefab.AddComponent<Trigger>();
			t.type = type;
			t.body = prefab.GetComponent<Image>();
			t.shadow = Ui.Object(prefab, "Shadow").GetComponent<RectTransform>();
			t.number = Ui.Text(prefab, "Number");
			// The number shows only while a second module of the kind can be told apart.
			if (type == "clicked" || type == "accelerometer")
				t.number.gameObject.AddComponent<TriggerIndexVisible>().type = type == "clicked" ? ModuleType.Button : ModuleType.Accelerometer;
			t.icon = new[] { Ui.Object(prefab, "Icon").transform };
			return t;
		}

		/// <summary>What every block has: its body, the drag, its module and its holder with the holder's art.</summary>
		static GameObject Block(string name, Type holder)
		{
			GameObject prefab = Engine.Prefab(name);
			prefab.AddComponent<RectTransform>();
			Image body = prefab.AddComponent<Image>();
			// The body sprite takes the block's name, and the grey variant takes the name plus
			// "-gray". Grayer swaps between them on the same Image.
			body.sprite = Ui.Sprite(name);
			prefab.AddComponent<CanvasGroup>();
			prefab.AddComponent<Draggable>();
			prefab.AddComponent<ModuleRequirement>();
			prefab.AddComponent<EraserTool>();
			// Grey while the robot lacks the block's module.
			var grayer = prefab.AddComponent<Grayer>();
			grayer.target = body;
			grayer.gray = Ui.Sprite(name + "-gray");
			// The holder is added last, after the body and components, and Art then fills its UI
			// fields.
			Art(prefab.AddComponent(holder));
			return prefab;
		}

		/// <summary>The holder's labels and icons (the public UI fields of its own class), blank placeholders.</summary>
		static void Art(Component holder)
		{
			// Walks up from the holder's own class and stops before DataHolder or MonoBehaviour.
			// For the "photo" block, whose holder is DataHolder itself, the loop runs zero times.
			for (Type t = holder.GetType(); t != typeof(DataHolder) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				// DeclaredOnly visits each class's own fields once, so inherited fields are not
				// filled twice while walking up.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					// Text fields get a Text child named after the field; Image and Graphic fields
					// get an Image child.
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
			// The popup needs popupPrefab already built, so Settings only works after PopupPrefab
			// has run in Prefabs.
			var popup = block.gameObject.AddComponent<SettingsPopup>();
			popup.popupPrefab = popupPrefab.transform;
			popup.settingsPrefab = settings;
		}

		public static T Panel<T>(string name) where T : SettingsCode
		{
			GameObject prefab = Engine.Prefab(name);
			// Every panel is 600×400 and gets only its SettingsCode; each builder adds its own
			// children.
			prefab.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 400);
			return prefab.AddComponent<T>();
		}

		/// <summary>A vertical slider of the panels, its handle in its track; it keeps its value.</summary>
		public static RoboSlider Slider(GameObject parent, string name, float min, float max, UnityEngine.Events.UnityAction<RoboSlider> changed)
		{
			GameObject go = Ui.Object(parent, name);
			// The track is 60×300 with a 60×60 handle child, and the value moves along the
			// vertical axis.
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 300);
			RectTransform handle = Ui.Image(go, name + "Handle").rectTransform;
			handle.sizeDelta = new Vector2(60, 60);
			var slider = go.AddComponent<RoboSlider>();
			slider.handle = handle;
			slider.axis = RoboSlider.Axis.Vertical;
			slider.minValue = min;
			slider.maxValue = max;
			slider.resetToDefault = false;
			slider.integerValue = true;
			// The events are created here because AddPersistentListener needs a non-null event.
			// onHandleDown and onHandleUp are only created, with no listeners.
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
			// The distance slider takes values from −110 to 110 and the speed slider from 0 to
			// 100. Both call back with the RoboSlider itself.
			m.distanceSlider = Slider(p, "DistanceSlider", -110, 110, m.UpdateDistanceIndicators);
			m.speedSlider = Slider(p, "SpeedSlider", 0, 100, m.UpdateSpeedIndicators);
			m.reverseToggle = Toggle(p, "Reverse", m.SetReverse);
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
			// Clicked is turned on before OneOf adds its listeners, so the group starts with
			// exactly one toggle on without any handler firing.
			c.clicked.isOn = true;
			c.pressed = Ui.Add<Toggle>(p, "Pressed");
			c.released = Ui.Add<Toggle>(p, "Released");
			OneOf(c.clicked, c.pressed, c.released);
			// Relay lets TypeChanged, which takes no arguments, run on every change of any of the
			// three toggles, whether on or off.
			foreach (Toggle t in new[] { c.clicked, c.pressed, c.released }) Relay.On(t, c.TypeChanged);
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
			// Slider sets integerValue to true. It is turned off here for this 0 to 1 range.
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
			a.putDown.isOn = true;
			OneOf(a.putDown, a.pickUp, a.movement);
			foreach (Toggle t in new[] { a.putDown, a.pickUp, a.movement }) Relay.On(t, a.TypeChanged);
			a.dots = new[] { Ui.Image(p, "PutDownDot").gameObject, Ui.Image(p, "PickUpDot").gameObject, Ui.Image(p, "MovementDot").gameObject };
			return a;
		}

		static LoopSettings LoopSettingsPrefab()
		{
			var l = Panel<LoopSettings>("LoopSettings");
			GameObject p = l.gameObject;
			l.indicator = Ui.Image(p, "Indicator");
			l.value = Ui.Text(p, "Count");
			// The loop count is set from 1 to 11.
			l.slider = Slider(p, "CountSlider", 1, 11, l.UpdateIndicator);
			return l;
		}

		/// <summary>A dial of the panels (RoundSlider): its handle, and a second one shown in random mode.</summary>
		static RoundSlider Dial(GameObject parent, string name, float min, float max, UnityEngine.Events.UnityAction<float, int> changed, out GameObject second)
		{
			// The dial is 300×300. Its first handle is active, and the second starts hidden.
			RoundSlider dial = Ui.Add<RoundSlider>(parent, name);
			dial.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 300);
			dial.minValue = min;
			dial.maxValue = max;
			dial.integerValue = true;
			RectTransform handle = Ui.Image(dial.gameObject, name + "Handle").rectTransform;
			handle.sizeDelta = new Vector2(60, 60);
			second = Ui.Image(dial.gameObject, name + "SecondHandle").gameObject;
			second.GetComponent<RectTransform>().sizeDelta = new Vector2(60, 60);
			second.SetActive(false);
			// The cast holds because Ui.Object gave the object a RectTransform. handles[0] is the
			// main handle and handles[1] the second.
			dial.handles = new[] { handle, (RectTransform)second.transform };
			dial.onValueChanged = new RoundSlider.ValueChangedEvent();
			dial.onValueChanged.AddPersistentListener(changed);
			dial.onHandleDown = new UnityEngine.Events.UnityEvent();
			dial.onHandleUp = new UnityEngine.Events.UnityEvent();
			return dial;
		}

		/// <summary>A colour wheel with its handle; a press anywhere on it picks the colour there.</summary>
		static ColorWheel Wheel(GameObject parent, string name, UnityEngine.Events.UnityAction<Color> changed)
		{
			ColorWheel wheel = Ui.Add<ColorWheel>(parent, name);
			wheel.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 300);
			// A press on the wheel's own Image is what lets it pick a colour anywhere, not only on
			// the handle.
			wheel.gameObject.AddComponent<Image>().sprite = Ui.Sprite("wheel");
			wheel.handle = Ui.Image(wheel.gameObject, name + "Handle").rectTransform;
			wheel.onValueChanged = new ColorWheel.ValueChangedEvent();
			wheel.onValueChanged.AddPersistentListener(changed);
			wheel.onHandleDown = new UnityEngine.Events.UnityEvent();
			wheel.onHandleUp = new UnityEngine.Events.UnityEvent();
			return wheel;
		}

		public static Toggle Toggle(GameObject parent, string name, UnityEngine.Events.UnityAction<bool> changed)
		{
			Toggle t = Ui.Add<Toggle>(parent, name);
			// A null changed leaves the toggle with no listener.
			if (changed != null) t.onValueChanged.AddPersistentListener(changed);
			return t;
		}

		static ServoSettings ServoSettingsPrefab()
		{
			var v = Panel<ServoSettings>("ServoSettings");
			GameObject p = v.gameObject;
			v.name = Ui.Text(p, "ServoName");
			// out writes straight into the panel's secondHandle field.
			v.roundSlider = Dial(p, "ServoDial", -90, 90, v.UpdateAngleIndicators, out v.secondHandle);
			v.indicatorLeft = Ui.Image(p, "ServoLeft");
			v.indicatorRight = Ui.Image(p, "ServoRight");
			v.indicatorFull = Ui.Image(p, "ServoRange");
			v.indicatorFull.gameObject.SetActive(false);
			v.angleValue = Ui.Text(p, "ServoAngle");
			v.cube = Ui.Object(p, "ServoCube").transform;
			v.speedIndicator = Ui.Image(p, "ServoSpeedIndicator");
			v.speedValue = Ui.Text(p, "ServoSpeed");
			v.slider = Slider(p, "ServoSpeedSlider", 0, 1, v.UpdateSpeedIndicators);
			v.slider.integerValue = false;
			v.randomToggle = Toggle(p, "ServoRandom", v.SetRandom);
			Ui.Button(p, "ServoReset", v.Reset);
			return v;
		}

		static LinetrackerSettings LinetrackerSettingsPrefab()
		{
			var l = Panel<LinetrackerSettings>("LinetrackerSettings");
			GameObject p = l.gameObject;
			l.indicator = Ui.Image(p, "LinetrackerSpeedIndicator");
			l.speedIndicator = Ui.Text(p, "LinetrackerSpeed");
			l.speedSlider = Slider(p, "LinetrackerSpeedSlider", 0, 100, l.UpdateSpeedIndicators);
			l.reverseToggle = Toggle(p, "LinetrackerReverse", l.SetReverse);
			// Kp and Kd go through Relay, so their handlers run on end edit, not on every
			// keystroke.
			l.Kp = Ui.Input(p, "Kp");
			Relay.On(l.Kp, l.KpEditEnd);
			l.Kd = Ui.Input(p, "Kd");
			Relay.On(l.Kd, l.KdEditEnd);
			Ui.Button(p, "LinetrackerMotorSetup", l.MotorSetup);
			return l;
		}

		static LightSettings LightSettingsPrefab()
		{
			var l = Panel<LightSettings>("LightSettings");
			GameObject p = l.gameObject;
			l.colorWheel = Wheel(p, "LightWheel", l.UpdateColorIndicators);
			// The wheel's handle already has an Image from Ui.Image, and the panel gets that
			// Image.
			l.handle = l.colorWheel.handle.GetComponent<Image>();
			l.wheelGrey = Ui.Sprite("wheel-grey");
			l.colorIndicator = Ui.Image(p, "LightColor");
			l.brightnessIndicator = Ui.Image(p, "BrightnessIndicator");
			l.brightnessValue = Ui.Text(p, "Brightness");
			l.brightnessSlider = Slider(p, "BrightnessSlider", 0, 10, l.UpdateBrightnessIndicators);
			l.timeIndicator = Ui.Image(p, "LightTimeIndicator");
			l.timeValue = Ui.Text(p, "LightTime");
			l.timeSlider = Slider(p, "LightTimeSlider", 1, 11, l.UpdateTimeIndicators);
			l.randomToggle = Toggle(p, "LightRandom", l.SetRandom);
			return l;
		}

		static BlinkSettings BlinkSettingsPrefab()
		{
			var b = Panel<BlinkSettings>("BlinkSettings");
			GameObject p = b.gameObject;
			b.colorWheel = Wheel(p, "BlinkWheel", b.UpdateColorIndicators);
			b.handle = b.colorWheel.handle.GetComponent<Image>();
			b.wheelGrey = Ui.Sprite("wheel-grey");
			b.colorIndicator = Ui.Image(p, "BlinkColor");
			b.timesIndicator = Ui.Image(p, "BlinkTimesIndicator");
			b.timesValue = Ui.Text(p, "BlinkTimes");
			b.slider = Slider(p, "BlinkTimesSlider", 1, 11, b.UpdateTimesIndicators);
			b.frequencyIndicator = Ui.Image(p, "FrequencyIndicator");
			b.frequencyValue = Ui.Text(p, "Frequency");
			b.frequencySlider = Slider(p, "FrequencySlider", 1, 10, b.UpdateFrequencyIndicators);
			b.randomToggle = Toggle(p, "BlinkRandom", b.SetRandom);
			return b;
		}

		/// <summary>The screen's panel: an 8×8 grid drawn by tapping and dragging, its time, reset and rotate.</summary>
		static ScreenSettings ScreenSettingsPrefab()
		{
			var s = Panel<ScreenSettings>("ScreenSettings");
			GameObject p = s.gameObject;
			s.ledScreen = Ui.Add<LedScreenCode>(p, "LedScreen");
			s.ledScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(288, 288);
			// The LED screen is 288×288 with its own Image, and it swaps between the pixel-off and
			// pixel-on sprites.
			s.ledScreen.gameObject.AddComponent<Image>();
			s.ledScreen.spriteOff = Ui.Sprite("pixel-off");
			s.ledScreen.spriteOn = Ui.Sprite("pixel-on");
			s.ledScreen.onValueChanged = new LedScreenCode.ValueChangedEvent();
			s.ledScreen.onValueChanged.AddPersistentListener(s.UpdateScreenValue);
			s.timeIndicator = Ui.Image(p, "ScreenTimeIndicator");
			s.timeValue = Ui.Text(p, "ScreenTime");
			s.timeSlider = Slider(p, "ScreenTimeSlider", 1, 11, s.UpdateTimeIndicators);
			Ui.Button(p, "ScreenReset", s.Reset);
			Ui.Button(p, "ScreenRotate", s.Rotate);
			return s;
		}

		static ScreenTextSettings ScreenTextSettingsPrefab()
		{
			var s = Panel<ScreenTextSettings>("ScreenTextSettings");
			GameObject p = s.gameObject;
			s.text = Ui.Input(p, "ScreenTextInput");
			// At most 20 characters. TextChanged runs on every change, not only on end edit.
			s.text.characterLimit = 20;
			s.text.onValueChanged.AddPersistentListener(s.TextChanged);
			s.counter = Ui.Text(p, "ScreenTextCounter");
			s.repeatIndicator = Ui.Image(p, "RepeatIndicator");
			s.repeatValue = Ui.Text(p, "Repeat");
			s.repeatSlider = Slider(p, "RepeatSlider", 1, 11, s.UpdateRepeatIndicators);
			s.rateIndicator = Ui.Image(p, "RateIndicator");
			s.rateValue = Ui.Text(p, "Rate");
			s.rateSlider = Slider(p, "RateSlider", 1, 10, s.UpdateRateIndicators);
			Ui.Button(p, "ScreenTextRotate", s.Rotate);
			return s;
		}

		static WaitSettings WaitSettingsPrefab()
		{
			var w = Panel<WaitSettings>("WaitSettings");
			GameObject p = w.gameObject;
			w.indicator = Ui.Image(p, "WaitIndicator");
			w.value = Ui.Text(p, "WaitTime");
			// The wait slider takes values from 1 to 61.
			w.slider = Slider(p, "WaitSlider", 1, 61, w.UpdateIndicator);
			return w;
		}

		static NotificationSettings NotificationSettingsPrefab()
		{
			var n = Panel<NotificationSettings>("NotificationSettings");
			n.input = Ui.Input(n.gameObject, "NotificationInput");
			n.input.onValueChanged.AddPersistentListener(n.InputChanged);
			return n;
		}

		/// <summary>The timer's panel: a dial turned clockwise (one turn: a second, a minute or an hour), its unit and random range.</summary>
		static TimerTriggerSettings TimerSettingsPrefab()
		{
			var t = Panel<TimerTriggerSettings>("TimerTriggerSettings");
			GameObject p = t.gameObject;
			t.roundSlider = Dial(p, "TimerDial", -360, 0, t.UpdateAngleIndicators, out t.secondHandle);
			// The dial steps by 6 within its −360 to 0 range.
			t.roundSlider.integerStep = 6;
			t.angleIndicator = Ui.Image(p, "TimerIndicator");
			t.value = Ui.Text(p, "TimerTime");
			t.msToggle = Ui.Add<Toggle>(p, "Ms");
			t.msToggle.isOn = true;
			t.secToggle = Ui.Add<Toggle>(p, "Sec");
			t.minToggle = Ui.Add<Toggle>(p, "Min");
			OneOf(t.msToggle, t.secToggle, t.minToggle);
			// Only Ms and Sec have handlers. Choosing Min turns one of them off through OneOf, so
			// their off events are what reach the panel.
			t.msToggle.onValueChanged.AddPersistentListener(t.MsChanged);
			t.secToggle.onValueChanged.AddPersistentListener(t.SecChanged);
			t.randomToggle = Toggle(p, "TimerRandom", t.SetRandom);
			return t;
		}

		static ObstacleTriggerSettings ObstacleSettingsPrefab()
		{
			var o = Panel<ObstacleTriggerSettings>("ObstacleTriggerSettings");
			GameObject p = o.gameObject;
			o.indicator = Ui.Image(p, "ObstacleIndicator");
			o.current = Ui.Image(p, "ObstacleCurrent");
			o.value = Ui.Text(p, "ObstacleDistance");
			o.condition = Ui.Text(p, "ObstacleCondition");
			Ui.Button(p, "ObstacleToggleCondition", o.ConditionChanged);
			o.slider = Slider(p, "ObstacleSlider", 0, 150, o.UpdateIndicator);
			return o;
		}

		static SoundTriggerSettings SoundTriggerSettingsPrefab()
		{
			var o = Panel<SoundTriggerSettings>("SoundTriggerSettings");
			GameObject p = o.gameObject;
			o.indicator = Ui.Image(p, "SoundIndicator");
			o.current = Ui.Image(p, "SoundCurrent");
			o.value = Ui.Text(p, "SoundLevel");
			o.condition = Ui.Text(p, "SoundCondition");
			Ui.Button(p, "SoundToggleCondition", o.ConditionChanged);
			o.slider = Slider(p, "SoundSlider", 0, 100, o.UpdateIndicator);
			return o;
		}

		static MotionTriggerSettings MotionSettingsPrefab()
		{
			var m = Panel<MotionTriggerSettings>("MotionTriggerSettings");
			GameObject p = m.gameObject;
			m.motion = Ui.Add<Toggle>(p, "MotionToggle");
			m.motion.isOn = true;
			m.noMotion = Ui.Add<Toggle>(p, "NoMotionToggle");
			OneOf(m.motion, m.noMotion);
			// Only the motion toggle is relayed. Choosing NoMotion turns motion off through OneOf,
			// which fires MotionChanged.
			Relay.On(m.motion, m.MotionChanged);
			m.motionLabel = Ui.Text(p, "MotionLabel", "Motion").gameObject;
			m.noMotionLabel = Ui.Text(p, "NoMotionLabel", "No motion").gameObject;
			return m;
		}

		static LinetrackerTriggerSettings LinetrackerTriggerSettingsPrefab()
		{
			var m = Panel<LinetrackerTriggerSettings>("LinetrackerTriggerSettings");
			GameObject p = m.gameObject;
			m.motion = Ui.Add<Toggle>(p, "LineChangeToggle");
			m.motion.isOn = true;
			m.noMotion = Ui.Add<Toggle>(p, "NoLineChangeToggle");
			OneOf(m.motion, m.noMotion);
			// The same MotionTriggerSettings layout, with line labels instead of motion labels.
			Relay.On(m.motion, m.MotionChanged);
			m.motionLabel = Ui.Text(p, "LineChangeLabel", "Line").gameObject;
			m.noMotionLabel = Ui.Text(p, "NoLineChangeLabel", "No line").gameObject;
			return m;
		}

		static TemperatureTriggerSettings TemperatureSettingsPrefab()
		{
			var t = Panel<TemperatureTriggerSettings>("TemperatureTriggerSettings");
			GameObject p = t.gameObject;
			t.indicator = Ui.Image(p, "TemperatureIndicator");
			t.value = Ui.Text(p, "TemperatureValue");
			t.type = Ui.Text(p, "TemperatureUnit", "C");
			t.current = Ui.Image(p, "TemperatureCurrent").rectTransform;
			t.currentText = Ui.Text(p, "TemperatureCurrentText");
			// LessThan starts on, and its handler sees MoreThan's choices through OneOf turning it
			// off.
			t.lessThan = Ui.Add<Toggle>(p, "LessThan");
			t.lessThan.isOn = true;
			t.moreThan = Ui.Add<Toggle>(p, "MoreThan");
			OneOf(t.lessThan, t.moreThan);
			t.lessThan.onValueChanged.AddPersistentListener(t.LessThanChanged);
			// The temperature slider runs from −30 to 50, and the unit text starts as "C".
			t.slider = Slider(p, "TemperatureSlider", -30, 50, t.UpdateIndicator);
			Ui.Button(p, "Fahrenheit", t.ToggleFahrenheit);
			return t;
		}

		/// <summary>The clock's panel: its hands, the time, and the gear whose drag turns the time (up: back).</summary>
		static ClockTriggerSettings ClockSettingsPrefab()
		{
			var c = Panel<ClockTriggerSettings>("ClockTriggerSettings");
			GameObject p = c.gameObject;
			c.hourArrow = Ui.Image(p, "HourArrow").rectTransform;
			c.minuteArrow = Ui.Image(p, "MinuteArrow").rectTransform;
			c.time = Ui.Text(p, "ClockTime");
			GameObject gear = Ui.Object(p, "Gear");
			gear.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 300);
			gear.AddComponent<Image>();
			c.lines = Ui.Object(gear, "GearLines").GetComponent<RectTransform>();
			c.lines.sizeDelta = new Vector2(20, 300);
			// Drags on the gear go through DragRelay to GearDrag, and the gear's Image is what
			// receives them.
			var drag = gear.AddComponent<DragRelay>();
			drag.onDrag = new DragRelay.DragEvent();
			drag.onDrag.AddPersistentListener(c.GearDrag);
			return c;
		}

		static LimiterTriggerSettings LimiterSettingsPrefab()
		{
			var l = Panel<LimiterTriggerSettings>("LimiterTriggerSettings");
			GameObject p = l.gameObject;
			l.indicator = Ui.Image(p, "LimiterIndicator");
			l.value = Ui.Text(p, "LimiterTimes");
			l.slider = Slider(p, "LimiterSlider", 1, 10, l.UpdateIndicator);
			return l;
		}

		/// <summary>Toggles of which one is on, as a toggle group: turning one on turns the others off, and the one on stays on.</summary>
		static void OneOf(params Toggle[] toggles)
		{
			// Each toggle gets its own OneOfToggle listing every other toggle in the group.
			foreach (Toggle t in toggles)
			{
				var one = t.gameObject.AddComponent<OneOfToggle>();
				one.toggle = t;
				// The others are compared by reference, so a toggle passed twice would count
				// itself among its others.
				one.others = toggles.Where(o => o != t).ToArray();
				// Listeners are added after the builders set the initial isOn, so the defaults do
				// not fire them.
				t.onValueChanged.AddPersistentListener(one.Changed);
			}
		}

		public class OneOfToggle : MonoBehaviour
		{
			public Toggle toggle;
			public Toggle[] others;

			public void Changed(bool on)
			{
				// Example with A on and B, C off: turning B on sets A and C off, and A's own
				// Changed(false) then sees B on and does nothing. Turning A off while no other
				// toggle is on puts A back on.
				if (on) foreach (Toggle o in others) o.isOn = false;
				else if (!others.Any(o => o.isOn)) toggle.isOn = true;
			}
		}

		/// <summary>Calls a method without arguments from an event with one (as the inspector does with a method of none).</summary>
		public class Relay : MonoBehaviour
		{
			public UnityEngine.Events.UnityEvent call;

			public static void On(Toggle toggle, UnityEngine.Events.UnityAction action)
			{
				// Bool drops the toggle's value and calls the stored action, so it runs on both on
				// and off.
				toggle.onValueChanged.AddPersistentListener(Add(toggle.gameObject, action).Bool);
			}

			public static void On(InputField field, UnityEngine.Events.UnityAction action)
			{
				// The relay fires on end edit, dropping the edited string.
				field.onEndEdit.AddPersistentListener(Add(field.gameObject, action).String);
			}

			static Relay Add(GameObject go, UnityEngine.Events.UnityAction action)
			{
				// Each On adds a separate Relay component, so one object can carry several relays.
				var r = go.AddComponent<Relay>();
				r.call = new UnityEngine.Events.UnityEvent();
				r.call.AddPersistentListener(action);
				return r;
			}

			public void Bool(bool value) { call.Invoke(); }
			public void String(string value) { call.Invoke(); }
		}

		/// <summary>An object's drag events to a listener (the scene's event trigger on drag).</summary>
		public class DragRelay : MonoBehaviour, UnityEngine.EventSystems.IDragHandler
		{
			/// <summary>
			/// A concrete subclass, because a listener is added to an instance of this type created
			/// in code.
			/// </summary>
			public class DragEvent : UnityEngine.Events.UnityEvent<UnityEngine.EventSystems.BaseEventData> { }

			public DragEvent onDrag;

			/// <summary>
			/// onDrag must be set before the first drag, as ClockSettingsPrefab does, or Invoke
			/// throws NullReferenceException. PointerEventData is passed as its base BaseEventData.
			/// </summary>
			public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData) { onDrag.Invoke(eventData); }
		}
	}
}
