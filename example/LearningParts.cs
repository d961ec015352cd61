using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The learning and app-wide parts, as the scenes would hold them. my_robot: the Projects page's pages
	/// (projects, tutorials, challenges), the tutorial cards with the badge animation (TutorialProjects), the
	/// forced update scenario, the challenge map (ChallengeButtons), the language buttons (Glossary, with
	/// MultiLanguageTexts), the bug report button and ScreenAnalytics. Workspace: TutorialSelector with
	/// Tutorial1 and Tutorial2, ChallengeSelector with its Challenges, the drive and turn blocks the tutorials
	/// use, and ScreenAnalytics. Both canvases raycast through a ScenarioRaycaster, which the scenarios filter.
	/// </summary>
	public static class LearningParts
	{
		/// <summary>The challenges on the map; StreamingAssets/Challenges holds Challenge0.xml.. for each.</summary>
		public const int Challenges = 3;

		/// <summary>The Projects page's pages, in the order TutorialProjects and ProjectCodeController select them.</summary>
		public static readonly string[] ProjectPages = { "MyProjects", "Tutorials", "ChallengeMap" };

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(MyRobot);
			WorkspaceScene.Parts.Add(Workspace);
		}

		/// <summary>
		/// A screen: its canvas raycasts through a ScenarioRaycaster (no filter until a scenario runs), and
		/// ScreenAnalytics reports the time spent on it when it is left.
		/// </summary>
		static void EachScreen(GameObject canvas)
		{
			canvas.GetComponent<GraphicRaycaster>().enabled = false;
			canvas.AddComponent<ScenarioRaycaster>();
			new GameObject("ScreenAnalytics").AddComponent<ScreenAnalytics>();
		}

		static void MyRobot(MyRobotScene s)
		{
			EachScreen(s.canvas);
			Pages pages = Ui.Add<Pages>(s.screens[2].gameObject, "ProjectPages");
			pages.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1600);
			pages.dot = Ui.Sprite("dot");
			pages.indicatorContainer = Ui.Object(pages, "PageDots").GetComponent<RectTransform>();
			pages.pages = ProjectPages.Select(n => Ui.Object(pages, n).GetComponent<RectTransform>()).ToArray();
			pages.onPageChanged = new Pages.PageChangedEvent();

			Tutorials(s, pages);
			ChallengeMap(pages.pages[2].gameObject);
			Settings(s);
		}

		/// <summary>A card per tutorial (tap: TutorialCard.LoadTutorial), the badge animation, and the forced update.</summary>
		static void Tutorials(MyRobotScene s, Pages pages)
		{
			GameObject page = pages.pages[1].gameObject;
			Translated(page, "TutorialsTitle", "Tutorials", "Anleitungen", "Уроки");
			for (int i = 0; i < 2; i++)
			{
				TutorialCard card = Ui.Add<TutorialCard>(page, "TutorialCard" + (i + 1));
				card.index = i;
				card.name = Ui.Input(card.gameObject, "TutorialName" + (i + 1));
				card.badgeGrey = Ui.Image(card.gameObject, "BadgeGrey" + (i + 1)).gameObject;
				card.badgeComplete = Ui.Image(card.gameObject, "BadgeComplete" + (i + 1)).gameObject;
				Ui.Button(card.gameObject, "Tutorial" + (i + 1), card.LoadTutorial);
			}

			GameObject badges = Ui.Object(s.canvas, "TutorialProjects");
			Hand(badges.AddComponent<Scenario>(), badges);
			badges.AddComponent<TutorialProjects>().pages = pages;

			// The firmware that must be updated first: the status panel and its settings open on the USB update.
			GameObject side = Ui.Object(s.canvas, "SideSettings");
			side.AddComponent<LayoutElement>().preferredHeight = 120;
			side.AddComponent<CoolSideSettings>();
			GameObject force = Ui.Inactive(s.canvas, "ForceUpdate");
			Hand(force.AddComponent<Scenario>(), force);
			var update = force.AddComponent<ForceUpdateScenario>();
			update.usbUpdate = Ui.Button(side, "UsbUpdateItem", null).gameObject;
			update.pluggedAndReady = Ui.Inactive(force, "PluggedAndReady");
			update.transferredAndReady = Ui.Inactive(force, "TransferredAndReady");
			update.updatedOk = Ui.Inactive(force, "UpdatedOk");
		}

		/// <summary>The scenario's hand, and no controls let through at every step (an empty list, as the scene serializes it).</summary>
		static void Hand(Scenario scenario, GameObject parent)
		{
			scenario.alwaysAllow = new GameObject[0];
			scenario.hand = Ui.Image(parent, parent.name + "Hand").rectTransform;
			scenario.hand.gameObject.SetActive(false);
		}

		/// <summary>The map: a button per challenge with the arrow to the next one.</summary>
		static void ChallengeMap(GameObject page)
		{
			Translated(page, "ChallengesTitle", "Challenges", "Herausforderungen", "Испытания");
			for (int i = 0; i < Challenges; i++)
			{
				Button button = Ui.Button(page, "Challenge" + (i + 1), null);
				ChallengeButton b = button.gameObject.AddComponent<ChallengeButton>();
				b.index = i;
				b.button = button.GetComponent<Image>();
				b.active = Ui.Sprite("challenge-active");
				b.complete = Ui.Sprite("challenge-complete");
				b.arrow = Ui.Image(page, "ChallengeArrow" + (i + 1));
				b.arrowActive = Ui.Sprite("arrow-active");
				button.onClick.AddPersistentListener(b.LoadChallenge);
			}
		}

		/// <summary>The language switch over the whole canvas, and the bug report button.</summary>
		static void Settings(MyRobotScene s)
		{
			Glossary glossary = s.canvas.AddComponent<Glossary>();
			GameObject language = Ui.Object(s.canvas, "Language");
			glossary.languageButtonCircle = Ui.Image(language, "LanguageCircle").rectTransform;
			string[] names = Enum.GetNames(typeof(Glossary.Language));
			glossary.languageButtons = new RectTransform[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				int index = i;
				glossary.languageButtons[i] = Ui.Button(language, names[i], () => glossary.SelectLanguage(index)).GetComponent<RectTransform>();
			}

			BugReport report = Ui.Add<BugReport>(s.canvas, "BugReport");
			Button bug = Ui.Button(report.gameObject, "ReportBug", report.Report);
			Translated(bug.gameObject, "ReportBugLabel", "Report a bug", "Fehler melden", "Сообщить об ошибке");
		}

		static void Translated(GameObject parent, string name, string english, string german, string russian)
		{
			Text text = Ui.Text(parent, name, english);
			var t = text.gameObject.AddComponent<MultiLanguageText>();
			t.english = english;
			t.german = german;
			t.russian = russian;
		}

		static void Workspace(WorkspaceScene s)
		{
			EachScreen(s.canvas);
			// The popup's window and the backdrop that closes it, which the tutorials' steps let through.
			Ui.Object(s.popupPrefab.gameObject, "Window");
			Ui.Button(s.popupPrefab.gameObject, "Destroy", s.popupPrefab.DestroyThis);
			// The link's art that Tutorial1 blinks: its two ends (inactive here, so that GameObject.Find("Start")
			// still finds the run button) and its centre, which takes the eraser's tap.
			foreach (string part in new[] { "Start", "End", "Center" })
				Ui.Image(s.transitionPrefab.gameObject, part).rectTransform.sizeDelta = new Vector2(40, 40);
			s.transitionPrefab.transform.Find("Start").gameObject.SetActive(false);
			s.transitionPrefab.transform.Find("End").gameObject.SetActive(false);
			// The dock's lists scroll.
			foreach (CanvasGroup group in s.groups) group.gameObject.AddComponent<ScrollRect>();

			int movement = Array.IndexOf(WorkspaceScene.Categories, "Movement");
			GameObject drive = Creator(s, s.groups[movement].gameObject, "Drive", Drive(s));
			GameObject turn = Creator(s, s.groups[movement].gameObject, "Turn", Turn(s));

			GameObject root = Ui.Object(s.canvas, "Learning");
			var selector = root.AddComponent<TutorialSelector>();
			selector.StartCoroutine(Wobble(s.canvas));
			TutorialProgressBar bar = Ui.Add<TutorialProgressBar>(root, "TutorialProgress");
			GameObject track = Ui.Object(bar, "ProgressTrack");
			track.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 20);
			bar.indicator = Ui.Image(track, "ProgressIndicator").rectTransform;
			bar.full = Ui.Image(bar.gameObject, "ProgressFull").rectTransform;
			bar.full.gameObject.SetActive(false);
			selector.progressBar = bar.gameObject;
			bar.gameObject.SetActive(false);

			Tutorial1 t1 = Tutorial<Tutorial1>(s, root, "Tutorial1");
			t1.background.GetComponent<TapTrigger>().onTap.AddPersistentListener(t1.ShowHand);
			t1.movementCategory = s.categories[movement].gameObject;
			t1.driveCreator = drive;
			t1.turnCreator = turn;
			t1.story1 = Story(t1.gameObject, "Story", t1.FinishStory);
			t1.story2 = Story(t1.gameObject, "ClosingStory", null);
			t1.story2.SetActive(false);
			// Tutorial1's blocks: sounds (the main block), drive and turn (two motors).
			long motors = Module.BitmaskForType(ModuleType.Motor, 0) | Module.BitmaskForType(ModuleType.Motor, 1);
			Modules(t1, motors);
			Tutorial2 t2 = Tutorial<Tutorial2>(s, root, "Tutorial2");
			t2.lightCreator = s.creators["Light1"].gameObject;
			t2.blinkCreator = s.creators["Blink1"].gameObject;
			// Tutorial2's program drives and turns, and it adds a light and a blink (the first LED).
			Modules(t2, motors | Module.BitmaskForType(ModuleType.LedRgb, 0));
			selector.tutorials = new[] { t1.gameObject, t2.gameObject };

			ChallengeParts(s, root);
		}

		/// <summary>
		/// The dock's items wobble: their animators, which the tutorials stop while an item is dragged. They are
		/// added once the scene is built, since other parts (the sound list's) build their items after this one.
		/// </summary>
		static IEnumerator Wobble(GameObject canvas)
		{
			yield return null;
			foreach (ObjectCreator c in canvas.GetComponentsInChildren<ObjectCreator>(true))
				if (!c.GetComponent<Animator>()) c.gameObject.AddComponent<Animator>();
		}

		/// <summary>A tutorial, inactive until TutorialSelector starts it: its scenario, hand, drop target and background.</summary>
		static T Tutorial<T>(WorkspaceScene s, GameObject root, string name) where T : Tutorial
		{
			GameObject go = Ui.Inactive(root, name);
			Hand(go.AddComponent<Scenario>(), go);
			T t = go.AddComponent<T>();
			t.backButton = s.backButton.gameObject;
			t.startButton = s.startButton.gameObject;
			t.connectButton = s.connectButton.gameObject;
			t.deleteButton = s.eraserButton.gameObject;
			t.targetGraphic = Ui.Image(go, name + "Target").gameObject;
			t.targetGraphic.SetActive(false);
			t.background = Ui.Image(go, name + "Background").gameObject;
			t.background.AddComponent<TapTrigger>().onTap = new UnityEvent();
			return t;
		}

		/// <summary>
		/// The modules a tutorial needs: an icon per module bit (those not needed hidden), the missing ones
		/// shown off, and Continue, which lets the tutorial go on once all are attached. It lies on the
		/// tutorial's background, which every step lets through.
		/// </summary>
		static void Modules(Tutorial t, long requirement)
		{
			ModulesCheck check = Ui.Add<ModulesCheck>(t.background, t.name + "Modules");
			check.requirement = requirement;
			check.content = Ui.Object(check, "ModulesContent");
			check.container = Ui.Object(check.content, "ModuleIcons").GetComponent<RectTransform>();
			check.spacing = 120;
			check.moduleOn = Ui.Sprite("module-on");
			check.moduleOff = Ui.Sprite("module-off");
			for (int i = 0; i < check.modules.Length; i++)
				check.modules[i] = Ui.Image(check.container.gameObject, "Module" + (ModuleBit)(1L << i));
			check.button = Ui.Button(check.content, "ModulesContinue", check.Continue);
			Ui.Text(check.button.gameObject, "Label", "Continue");
		}

		/// <summary>A slideshow with its skip button; onEnd runs when it is swiped past its last page.</summary>
		static GameObject Story(GameObject parent, string name, UnityAction onEnd)
		{
			Story story = Ui.Add<Story>(parent, name);
			story.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
			story.sprites = Enumerable.Range(1, 3).Select(i => Ui.Sprite(name + i)).ToArray();
			story.dot = Ui.Sprite("dot");
			story.indicatorContainer = Ui.Object(story, name + "Dots").GetComponent<RectTransform>();
			story.next = Ui.Button(story.gameObject, name + "Next", null);
			story.skip = Ui.Button(story.gameObject, name + "Skip", null);
			story.onDestroy = new UnityEvent();
			if (onEnd != null) story.onDestroy.AddPersistentListener(onEnd);
			return story.gameObject;
		}

		/// <summary>A dock item that makes a block of that prefab.</summary>
		static GameObject Creator(WorkspaceScene s, GameObject group, string name, Action prefab)
		{
			ObjectCreator creator = s.Creator(group, name, prefab.gameObject, ModuleType.Motor, 0);
			s.creators[name] = creator;
			return creator.gameObject;
		}

		/// <summary>A block as the workspace's others are, with its own Action class, its holder and its settings popup.</summary>
		static Action Block<TAction, THolder>(WorkspaceScene s, string type, SettingsCode settings) where TAction : Action where THolder : DataHolder
		{
			Action a = s.ActionPrefab(type, typeof(THolder), typeof(TAction));
			s.Settings(a, settings);
			s.actionPrefabs[type] = a;
			typeof(WorkspaceCode).GetField(type + "Prefab").SetValue(s.workspace, a);
			return a;
		}

		/// <summary>The drive block (MoveAction, as Tutorial1 finds it) and its panel: distance, speed, reverse.</summary>
		static Action Drive(WorkspaceScene s)
		{
			var d = WorkspaceScene.Panel<DriveSettings>("DriveSettings");
			GameObject p = d.gameObject;
			d.name = Ui.Text(p, "DriveName");
			d.indicatorPositive = Ui.Image(p, "DistancePositive");
			d.indicatorNegative = Ui.Image(p, "DistanceNegative");
			d.indicator = Ui.Image(p, "DriveSpeedIndicator");
			d.distanceIndicator = Ui.Text(p, "DriveDistance");
			d.speedIndicator = Ui.Text(p, "DriveSpeed");
			d.distanceSlider = WorkspaceScene.Slider(p, "DriveDistanceSlider", -110, 110, d.UpdateDistanceIndicators);
			d.speedSlider = WorkspaceScene.Slider(p, "DriveSpeedSlider", 0, 100, d.UpdateSpeedIndicators);
			d.reverseToggle = WorkspaceScene.Toggle(p, "DriveReverse", d.SetReverse);

			return Block<MoveAction, DriveDataHolder>(s, "drive", d);
		}

		/// <summary>The turn block (TurnAction) and its panel: the dial with its handles and the 90° mark, speed, random.</summary>
		static Action Turn(WorkspaceScene s)
		{
			var t = WorkspaceScene.Panel<TurnSettings>("TurnSettings");
			GameObject p = t.gameObject;
			RoundSlider dial = t.roundSlider = Ui.Add<RoundSlider>(p, "Dial");
			dial.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
			dial.minValue = -180;
			dial.maxValue = 180;
			dial.integerValue = true;
			Image handle = Ui.Image(dial.gameObject, "Round Handle");
			handle.rectTransform.sizeDelta = new Vector2(60, 60);
			t.secondHandle = Ui.Image(dial.gameObject, "Second Handle").gameObject;
			t.secondHandle.SetActive(false);
			dial.handles = new[] { handle.rectTransform, (RectTransform)t.secondHandle.transform };
			Ui.Object(dial, "Target 90").transform.localPosition = new Vector3(-200, 0);
			dial.onValueChanged = new RoundSlider.ValueChangedEvent();
			dial.onValueChanged.AddPersistentListener(t.UpdateAngleIndicators);
			dial.onHandleDown = new UnityEvent();
			dial.onHandleUp = new UnityEvent();
			t.dot = Ui.Image(dial.gameObject, "Dot").gameObject;
			t.angleIndicator = Ui.Image(p, "AngleIndicator");
			t.angleValue = Ui.Text(p, "Angle");
			t.cube = Ui.Object(p, "Cube").transform;
			t.speedIndicator = Ui.Image(p, "TurnSpeedIndicator");
			t.speedValue = Ui.Text(p, "TurnSpeed");
			t.slider = WorkspaceScene.Slider(p, "TurnSpeedSlider", 0, 1, t.UpdateSpeedIndicators);
			t.slider.integerValue = false;
			t.randomToggle = WorkspaceScene.Toggle(p, "TurnRandom", t.SetRandom);

			return Block<TurnAction, TurnDataHolder>(s, "turn", t);
		}

		/// <summary>
		/// The challenge chosen on the map (ChallengeSelector, each Challenge inactive until chosen): the preview
		/// button, the success panel (its reward button) and the reward panel (continue: save and back).
		/// </summary>
		static void ChallengeParts(WorkspaceScene s, GameObject root)
		{
			ChallengeSelector selector = Ui.Add<ChallengeSelector>(root, "ChallengeSelector");
			GameObject go = selector.gameObject;
			selector.challenges = new Challenge[Challenges];
			for (int i = 0; i < Challenges; i++)
			{
				Challenge c = selector.challenges[i] = Ui.Add<Challenge>(go, "Challenge" + i);
				c.challengeIndex = i;
				c.rewards = i + 1;
				// Sounds, the triggers where the solution links its states (challenges 1 and 2), and the first four sounds.
				c.availableCategories = 1 << Array.IndexOf(WorkspaceScene.Categories, "Sounds");
				if (i > 0) c.availableCategories |= 1 << Array.IndexOf(WorkspaceScene.Categories, "Triggers");
				c.availableSounds = 15;
				c.gameObject.SetActive(false);
			}
			selector.progressBar = Ui.Object(go, "ChallengeProgress");
			selector.categories = s.categories;
			Button preview = Ui.Button(go, "Preview", selector.TogglePreview);
			preview.GetComponent<Image>().sprite = Ui.Sprite("preview-play");
			preview.gameObject.SetActive(false);
			selector.previewButton = preview.GetComponent<Image>();
			selector.previewPause = Ui.Sprite("preview-pause");
			selector.success = Ui.Object(go, "ChallengeSuccess");
			Ui.Button(selector.success, "ChallengeReward", selector.ShowReward);
			selector.reward = Ui.Object(go, "ChallengeRewards");
			selector.rewards = Ui.Objects(selector.reward, "Star", 3);
			Ui.Button(selector.reward, "ChallengeContinue", selector.SaveAndExit);
		}
	}
}
