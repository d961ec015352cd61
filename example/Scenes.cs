using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>The objects of the my_robot scene that the jobs go through, as the scene would hold them.</summary>
	public class MyRobotScene
	{
		public GameObject canvas;
		public MyRobot myRobot;
		public GameObject connectedScreen, disconnectedScreen, navigation;
		public RectTransform[] screens;
		public ConnectionManager connectionManager;
		public ReconnectionManager reconnectionManager;
	}

	public static class Scenes
	{
		/// <summary>Further parts of the my_robot scene, added by the files of other jobs.</summary>
		public static readonly List<Action<MyRobotScene>> MyRobotParts = new List<Action<MyRobotScene>>();

		public static readonly string[] Pages = { "Connection", "Workshop", "Projects", "Live" };

		public static void Register()
		{
			Engine.RegisterScene(StartScenes.Splash, () => StartScenes.BuildSplash());
			Engine.RegisterScene("my_robot", () => BuildMyRobot());
			// The connection screen is my_robot's first page.
			Engine.RegisterScene("connection", () => BuildMyRobot());
			Engine.RegisterScene("workspace", () => WorkspaceScene.Build());
			Engine.RegisterScene("live", () => LiveScene.Build());
			Engine.RegisterScene(BoardTestScene.Name, () => BoardTestScene.Build());
		}

		public static MyRobotScene BuildMyRobot()
		{
			var s = new MyRobotScene();
			s.canvas = Ui.Canvas("Canvas");
			GameObject root = Ui.Object(s.canvas, "MyRobot");
			var rect = root.GetComponent<RectTransform>();
			rect.anchorMin = Vector2.zero;
			rect.anchorMax = Vector2.one;
			rect.sizeDelta = Vector2.zero;
			s.myRobot = root.AddComponent<MyRobot>();
			MyRobot m = s.myRobot;

			m.container = Ui.Object(root, "Container").GetComponent<RectTransform>();
			s.screens = Pages.Select(p => Ui.Object(m.container.gameObject, p + "Page").GetComponent<RectTransform>()).ToArray();
			m.screens = s.screens;
			s.navigation = m.navigation = Ui.Object(root, "Navigation");
			m.navigationButtons = new Button[Pages.Length];
			for (int i = 0; i < Pages.Length; i++)
			{
				int index = i;
				m.navigationButtons[i] = Ui.Button(s.navigation, Pages[i], () => m.SelectScreen(index));
			}
			m.border = Ui.Object(s.navigation, "Border").GetComponent<RectTransform>();

			GameObject page = s.screens[0].gameObject;
			s.disconnectedScreen = m.disconnectedScreen = Ui.Object(page, "DisconnectedScreen");
			s.connectedScreen = m.connectedScreen = Ui.Object(page, "ConnectedScreen");
			m.showAllDevices = Ui.Object(s.disconnectedScreen, "ShowAllDevices");
			Ui.Button(s.disconnectedScreen, "SkipConnection", m.SkipConnection);

			s.connectionManager = Ui.Object(root, "ConnectionManager").AddComponent<ConnectionManager>();
			s.connectionManager.layout = Ui.Object(s.disconnectedScreen, "Devices").transform;
			s.connectionManager.spinner = Ui.Object(s.disconnectedScreen, "Spinner");
			s.connectionManager.buttonPrefab = ConnectionButtonPrefab();

			m.name = Ui.Input(s.connectedScreen, "RobotName", _ => m.EndRename());
			m.battery = Ui.Image(s.connectedScreen, "Battery");
			m.blocks = Ui.Text(s.connectedScreen, "Blocks");
			Ui.Button(s.connectedScreen, "Disconnect", m.Disconnect);

			m.loudnessBlock = Ui.Object(s.connectedScreen, "LoudnessBlock").transform;
			m.loudnessButton = Ui.Button(m.loudnessBlock.gameObject, "Loudness", m.ToggleLoudness).GetComponent<Image>();
			m.loudnessButton.sprite = Ui.Sprite("outline");
			m.outlineCrossed = Ui.Sprite("outline-crossed");
			m.loudnessSlider = Ui.Slider(m.loudnessBlock.gameObject, "LoudnessSlider", 0, 10);
			m.loudnessSlider.gameObject.AddComponent<CanvasGroup>();
			m.loudnessSlider.onValueChanged.AddPersistentListener(m.LoudnessChanged);
			m.loudnessWaves = Ui.Objects(m.loudnessBlock.gameObject, "Wave", 4);
			m.moduleUpdateText = Ui.Text(s.connectedScreen, "ModuleUpdate");

			s.reconnectionManager = root.AddComponent<ReconnectionManager>();
			// The icon that the disconnect notice shows (a copy of it); the holder keeps the original hidden.
			s.reconnectionManager.disconnectIcon = Ui.Image(Ui.Inactive(root, "DisconnectIcons"), "DisconnectIcon").transform;

			foreach (var part in MyRobotParts) part(s);
			return s;
		}

		/// <summary>A discovered device: its label, the button that connects, and the spinner shown meanwhile.</summary>
		static ConnectionButton ConnectionButtonPrefab()
		{
			GameObject prefab = Engine.Prefab("ConnectionButton");
			prefab.AddComponent<RectTransform>();
			var cb = prefab.AddComponent<ConnectionButton>();
			cb.button = Ui.Button(prefab, "Button", cb.Connect).gameObject;
			Ui.Text(cb.button, "Label");
			cb.spinner = Ui.Inactive(prefab, "Spinner");
			return cb;
		}
	}
}
