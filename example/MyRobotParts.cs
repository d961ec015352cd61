using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The my_robot scene's robot status panel (with the versions), charging overlay, loudness slider,
	/// module update overlay, alerts and workshop builds, as the scene would hold them.
	/// </summary>
	public static class MyRobotParts
	{
		/// <summary>The workshop builds: the modules each one's model holds (type, index).</summary>
		public static readonly (ModuleType type, int index)[][] Builds =
		{
			new[] { (ModuleType.Button, 0), (ModuleType.LedRgb, 0) },
			new[] { (ModuleType.Button, 0), (ModuleType.Ultrasonic, 0), (ModuleType.LedRgb, 0) },
			new[] { (ModuleType.Button, 0), (ModuleType.Ultrasonic, 0), (ModuleType.LedRgb, 0) },
			new[] { (ModuleType.Motor, 0), (ModuleType.Motor, 1), (ModuleType.LedRgb, 0) },
			new[] { (ModuleType.Motor, 0), (ModuleType.Motor, 1), (ModuleType.Ultrasonic, 0), (ModuleType.LedRgb, 0) },
		};

		/// <summary>Build 3 (a two-motor vehicle) opens in live mode; the others open their code.</summary>
		public const int PlayBuild = 3;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(Build);
		}

		static void Build(MyRobotScene s)
		{
			s.myRobot.loudnessSlider.gameObject.AddComponent<LoudnessSlider>();
			// The slider starts closed: the loudness button opens it.
			CanvasGroup loudness = s.myRobot.loudnessSlider.GetComponent<CanvasGroup>();
			loudness.alpha = 0;
			loudness.interactable = loudness.blocksRaycasts = false;
			Status(s);
			Charging();
			ModuleUpdate();
			Alerts(s);
			Workshop(s);
		}

		/// <summary>The side panel: battery, modules, rename and disconnect.</summary>
		static void Status(MyRobotScene s)
		{
			RobotStatus status = Ui.Add<RobotStatus>(s.canvas, "RobotStatus");
			GameObject panel = status.gameObject;
			Ui.Button(s.connectedScreen, "Status", status.Toggle);
			status.tapToHide = Ui.Button(s.canvas, "TapToHide", status.Toggle).gameObject;
			status.tapToHide.SetActive(false);

			status.avatar = Ui.Image(panel, "Avatar");
			status.name = Ui.Input(panel, "StatusName", _ => status.EndRename());
			status.name.interactable = false;
			status.edit = Ui.Button(panel, "EditName", status.StartRename).gameObject;
			Ui.Text(panel, "StatusVersion").gameObject.AddComponent<VersionLabel>();
			status.disconnect = Ui.Button(panel, "StatusDisconnect", status.Disconnect).GetComponent<Image>();
			status.disconnect.sprite = Ui.Sprite("disconnect");
			Ui.Text(status.disconnect.gameObject, "Label");
			status.connectSprite = Ui.Sprite("connect");

			status.battery = Ui.Object(panel, "StatusBattery");
			status.batteryCapacity = Ui.Image(status.battery, "BatteryCapacity");
			status.batteryLow = Ui.Sprite("battery-low");
			status.batteryLevel = Ui.Text(status.battery, "BatteryLevel");
			status.charging = Ui.Image(status.battery, "Charging");
			status.reflection = Ui.Image(status.battery, "Reflection");

			// One icon per module field (motor1Module ... cameraModule).
			status.modules = Ui.Object(panel, "Modules");
			foreach (var field in typeof(RobotStatus).GetFields().Where(f => f.Name.EndsWith("Module")))
			{
				field.SetValue(status, Ui.Image(status.modules, char.ToUpper(field.Name[0]) + field.Name.Substring(1)).gameObject);
			}
		}

		/// <summary>The overlay shown while the robot charges; its canvas is hidden until then.</summary>
		static void Charging()
		{
			var charging = new GameObject("ChargingScreen").AddComponent<ChargingScreen>();
			GameObject canvas = Ui.Canvas("ChargingCanvas");
			canvas.transform.SetParent(charging.transform, false);
			canvas.SetActive(false);
			charging.canvas = canvas.GetComponent<Canvas>();
			charging.name = Ui.Input(canvas, "ChargingName");
			charging.batteryLevel = Ui.Image(canvas, "ChargingBattery");
			charging.oldHelpButton = Ui.Object(canvas, "OldHelp");
			charging.newHelpButton = Ui.Object(canvas, "NewHelp");
			Ui.Button(canvas, "ChargingDisconnect", charging.Disconnect);
		}

		/// <summary>The overlay that updates the modules' firmware; its canvas is hidden until a module asks.</summary>
		static void ModuleUpdate()
		{
			var update = new GameObject("FirmwareUpdateModule").AddComponent<FirmwareUpdateModule>();
			GameObject canvas = Ui.Canvas("ModuleUpdateCanvas");
			canvas.transform.SetParent(update.transform, false);
			canvas.SetActive(false);
			update.canvas = canvas.GetComponent<Canvas>();
			update.message = Ui.Text(canvas, "ModuleUpdateMessage");
			update.message2 = Ui.Text(canvas, "ModuleUpdateWait", "Please keep the robot on.");
			update.button = Ui.Button(canvas, "UpdateModules", update.StartUpdate);
			update.icons = Ui.Objects(canvas, "ModuleUpdateIcon", 3);
		}

		/// <summary>The notifications, with the icons that the module and battery alerts show in them.</summary>
		static void Alerts(MyRobotScene s)
		{
			var manager = new GameObject("NotificationManager").AddComponent<NotificationManager>();
			manager.canvas = s.canvas.GetComponent<Canvas>();
			manager.prefab = NotificationPrefab();

			var alerts = new GameObject("Alerts").AddComponent<ConfigurationAlerts>();
			GameObject icons = Ui.Inactive(alerts.gameObject, "Icons");
			// A module icon per module field; an action or trigger icon carries the module's index.
			foreach (var field in typeof(ConfigurationAlerts).GetFields().Where(f => f.FieldType == typeof(Transform)))
			{
				Image icon = Ui.Image(icons, char.ToUpper(field.Name[0]) + field.Name.Substring(1));
				if (!field.Name.EndsWith("Module")) Ui.Text(icon.gameObject, "Index").tag = "Index";
				field.SetValue(alerts, icon.transform);
			}
			var system = alerts.gameObject.AddComponent<SystemAlerts>();
			system.batteryIcon = Ui.Image(icons, "BatteryIcon").transform;
		}

		/// <summary>A notification: its message in a row of icons, on a body that slides in.</summary>
		internal static Notification NotificationPrefab()
		{
			GameObject prefab = Engine.Prefab("Notification");
			prefab.AddComponent<RectTransform>();
			prefab.AddComponent<AudioSource>().enabled = false;
			var n = prefab.AddComponent<Notification>();
			n.body = Ui.Object(prefab, "Body").GetComponent<RectTransform>();
			n.layout = Ui.Object(n.body, "Layout").GetComponent<RectTransform>();
			n.text = Ui.Text(n.layout.gameObject, "Message");
			return n;
		}

		/// <summary>The workshop page: the builds with their parts, the blocks each needs and the code button.</summary>
		static void Workshop(MyRobotScene s)
		{
			RobotWorkshop w = Ui.Add<RobotWorkshop>(s.screens[1].gameObject, "RobotWorkshop");
			GameObject root = w.gameObject;
			w.navigation = s.navigation;
			w.caption = Ui.Text(root, "Caption", "Robo Workshop");
			w.icon = Ui.Object(root, "WorkshopIcon");
			w.backButton = Ui.Button(root, "WorkshopBack", () => w.SelectBuild(-1)).gameObject;
			w.backButton.SetActive(false);
			w.codeButton = Ui.Button(root, "WorkshopCode", w.StartCode);
			w.codeButton.gameObject.SetActive(false);
			w.underButton = Ui.Text(w.codeButton.gameObject, "UnderButton");
			w.slider = Ui.Slider(root, "Assembly", 0, 1);
			w.slider.onValueChanged.AddPersistentListener(w.AssemblyChanged);
			w.slider.gameObject.SetActive(false);
			w.scrollRect = Ui.Add<ScrollRect>(root, "Builds");
			w.scrollRect.content = Ui.Object(w.scrollRect, "Content").GetComponent<RectTransform>();

			// The blocks a build needs, each with its count.
			w.blocks = Ui.Inactive(root, "Blocks");
			foreach (string field in new[] { "motorBlocks", "servoBlocks", "ledBlocks", "matrixBlocks", "irBlocks", "cameraBlocks", "buttonBlocks",
				"lightsensorBlocks", "meteoBlocks", "ultrasonicBlocks", "motionBlocks", "connectorBlock", "connectorFlat", "connectorLego", "wheelLarge", "wheelSmall" })
			{
				GameObject block = Ui.Image(w.blocks, field).gameObject;
				Ui.Text(block, "Count");
				typeof(RobotWorkshop).GetField(field).SetValue(w, block);
			}

			w.builds = new WorkshopBuild[Builds.Length];
			for (int i = 0; i < Builds.Length; i++)
			{
				WorkshopBuild b = w.builds[i] = Ui.Add<WorkshopBuild>(w.scrollRect.content.gameObject, "Build" + (i + 1));
				b.index = i;
				b.code = i != PlayBuild;
				b.title = Ui.Text(b.gameObject, "Title", (i + 1).ToString());
				b.shadow = Ui.Object(b.gameObject, "Shadow").GetComponent<RectTransform>();
				b.checkmarks = Ui.Inactive(b.gameObject, "Checkmarks");
				b.model = Ui.Object(b.gameObject, "Model").transform;
				b.connectorBlock = Builds[i].Length - 1;
				b.wheelLarge = Builds[i].Count(p => p.type == ModuleType.Motor);
				// The main block belongs to every build and needs no module.
				Ui.Add<RobotPart>(b.model.gameObject, "MainBlock");
				foreach (var (type, index) in Builds[i])
				{
					RobotPart part = Ui.Add<RobotPart>(b.model.gameObject, type + "" + index);
					part.type = type;
					part.index = index;
					part.assembly = new Vector3(0, 0, -100);
					part.checkmark = Ui.Image(b.checkmarks, "Check" + type + index).gameObject;
				}
			}
		}
	}
}
