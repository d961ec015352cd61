using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Pointer = UnityEngine.EventSystems.Pointer;

namespace Tests
{
	/// <summary>The start sequence, tutorials (J23), challenges (J24), language, bug report and analytics (J26).</summary>
	public class LearningTests
	{
		/// <summary>A new launch of the app: FirstLaunch reads the launched key again.</summary>
		static void Launch()
		{
			typeof(FirstLaunch).GetField("firstTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}

		static bool Tap(string name) { return Tap(Rig.Named(name)); }

		static bool Tap(GameObject go)
		{
			bool passed = Pointer.Tap(go);
			Engine.Run(1);
			return passed;
		}

		/// <summary>Drags a dock item onto the workspace at a point of the canvas (its centre is 0, 0).</summary>
		static bool Drop(string item, float x, float y)
		{
			return Drag(Rig.Named(item), Rig.Named("Workspace"), new Vector3(Screen.width / 2f + x, Screen.height / 2f + y));
		}

		static bool Drag(GameObject from, GameObject to, Vector3? toWorld = null)
		{
			bool passed = Pointer.Drag(from, to, toWorld);
			Engine.Run(1);
			return passed;
		}

		static bool Link(State from, State to) { return Drag(from.transform.Find("TransitionCreator").gameObject, to.gameObject); }

		static GameObject StartButton { get { return Rig.Find<WorkspaceCode>().startImage.gameObject; } }

		/// <summary>Taps the start button and waits while the robot plays the program.</summary>
		static bool Play() { return Tap(StartButton) && Engine.RunUntil(() => !Rig.Find<WorkspaceCode>().Running); }

		static State StateOf<T>(Func<T, bool> which = null) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().First(x => which == null || which(x)).GetComponentInParent<State>();
		}

		static Transition Between(State from, State to)
		{
			return UnityEngine.Object.FindObjectsOfType<Transition>().First(t => t.from == from && t.to == to);
		}

		static string Scene { get { return SceneManager.GetActiveScene().name; } }

		[Fact]
		public void Start_ShowsTheOnboardingOnTheFirstLaunchOnly()
		{
			var rig = new Rig("Rex");
			Launch();
			rig.Load(Example.StartScenes.Splash);
			Engine.Run(3);
			Onboarding onboarding = Rig.Find<Onboarding>();
			Assert.Equal("CREATE YOUR OWN CONTROL PANEL", onboarding.title.text);
			Assert.True(Tap("OnboardingNext"));
			Assert.True(Tap("OnboardingNext"));
			Assert.Equal("PRESS PLAY AND TAKE OFF", onboarding.title.text);
			Assert.Equal("splash", Scene);
			Assert.True(Tap("OnboardingNext"));
			Assert.Equal("my_robot", Scene);
			Assert.Equal(1, PlayerPrefs.GetInt("launched", 0));

			Launch();
			rig.Load(Example.StartScenes.Splash);
			Engine.Run(0.5f);
			Assert.Null(Rig.Find<Onboarding>());
			Assert.Equal("splash", Scene);
			Rig.Until(() => Scene == "my_robot");
		}

		[Fact]
		public void J23_Tutorial1WaitsForEachTapAndDragItAsksForAndEarnsItsBadge()
		{
			var rig = new Rig("Rex");
			PlayerPrefs.SetInt("launched", 1);
			Launch();
			rig.Load("my_robot");
			rig.Connect();
			Assert.True(Tap("Tutorial1") && Tap("StorySkip"));
			// Only the step's own target takes the tap or drag; a run waits for the robot to play its blocks.
			Assert.False(Tap(StartButton));
			Assert.False(Drop("Sound2", 300, 200));
			Assert.True(Drop("Sound1", -300, 200) && Play() && Drop("Sound2", 300, 200));
			State robot = StateOf<SoundAction>(a => a.elementNumber == 0), party = StateOf<SoundAction>(a => a.elementNumber == 1);
			Assert.False(Link(robot, party));
			Assert.True(Tap("Connect") && Link(robot, party) && Tap("Connect") && Play());
			Assert.True(Tap("Connect") && Link(party, robot) && Tap("Connect") && Tap(StartButton));
			Engine.Run(6);
			// Drive and turn blocks, whose panels open and close (their settings already meet the steps); the start moved to the drive.
			Assert.True(Tap(StartButton) && Drop("Drive", 300, -200) && Tap(Rig.Find<MoveAction>().gameObject) && Tap("Destroy"));
			State drive = StateOf<MoveAction>();
			Assert.True(Drag(Rig.Find<ProgramPointer>().gameObject, drive.gameObject) && Play());
			Assert.True(Drop("Turn", -300, -200) && Tap(Rig.Find<TurnAction>().gameObject) && Tap("Destroy"));
			State turn = StateOf<TurnAction>();
			Assert.True(Tap("Connect") && Link(drive, turn) && Link(turn, drive) && Tap("Connect") && Tap(StartButton));
			Engine.Run(1);
			Assert.True(Tap(StartButton) && Tap("Connect") && Link(turn, robot) && Link(party, drive) && Tap("Connect"));
			// The two links to be erased blink a while before the eraser may be taken.
			Assert.False(Tap("Eraser"));
			Engine.Run(3);
			Assert.True(Tap("Eraser") && Tap(Between(party, robot).transform.Find("Center").gameObject)
				&& Tap(Between(turn, drive).transform.Find("Center").gameObject) && Tap("Eraser"));
			Assert.Equal(0, PlayerPrefs.GetInt("tutorial0", 0));
			Assert.True(Tap(StartButton));
			Assert.Equal(1, PlayerPrefs.GetInt("tutorial0", 0));

			// Back on my_robot its card's badge fades in.
			Assert.True(Tap("Back"));
			TutorialCard card = UnityEngine.Object.FindObjectsOfType<TutorialCard>().Single(c => c.index == 0);
			Image badge = card.badgeComplete.GetComponent<Image>();
			Assert.True(card.badgeComplete.activeSelf);
			Rig.Until(() => badge.color.a == 1);
			Assert.Equal(-1, TutorialProjects.animateBadge);
		}

		[Fact]
		public void J23_Tutorial2LoadsItsProgramAndOpensTheLightsAgainForTheBlink()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			Assert.True(Tap("Tutorial2"));
			Assert.Equal("Tutorial 2", Rig.Find<WorkspaceCode>().projectName.text);
			Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<State>().Length);
			Assert.Equal(new[] { 0, 1 }, UnityEngine.Object.FindObjectsOfType<SoundAction>().Select(a => a.elementNumber).OrderBy(n => n));
			Assert.NotNull(Rig.Find<MoveAction>());
			Assert.NotNull(Rig.Find<TurnAction>());
			// Its first step: a light from the Lights category onto the workspace, and nothing else.
			Assert.False(Drop("Blink1", 600, 0));
			Assert.True(Drop("Light1", 600, 0));
			Assert.NotNull(Rig.Find<LightDataHolder>().GetComponent<Action>().container);

			// Its colour, the start moved to it and run; the light into the drive state and run.
			Assert.True(Tap(Rig.Find<LightDataHolder>().gameObject) && Drag(Rig.Named("LightWheel"), null, Pointer.Centre(Rig.Named("LightWheel")) + new Vector2(0, 50)));
			Assert.True(Tap("Destroy") && Drag(Rig.Find<ProgramPointer>().gameObject, StateOf<LightDataHolder>().gameObject) && Play());
			State robot = StateOf<SoundAction>(a => a.elementNumber == 0), party = StateOf<SoundAction>(a => a.elementNumber == 1);
			State drive = StateOf<MoveAction>(), turn = StateOf<TurnAction>();
			Assert.True(Drag(Rig.Find<LightDataHolder>().gameObject, drive.gameObject) && Play());
			// The four states linked in the connect mode, which closes the dock, and run.
			Assert.True(Tap("Connect") && Link(robot, party) && Link(party, drive) && Link(drive, turn) && Link(turn, robot) && Tap("Connect"));
			Assert.True(Tap(StartButton));
			Engine.Run(0.5f);
			Assert.True(Tap(StartButton));
			// The blink comes from the Lights category, open again.
			Assert.Equal(1, Rig.Find<Dock>().SelectedCategory);
			Assert.True(Drag(Rig.Named("Blink1"), turn.gameObject));
			Assert.NotNull(turn.GetComponentInChildren<BlinkDataHolder>());
		}


		[Fact]
		public void J20_ATutorialStartedWithoutItsModulesShowsThemAndWaits()
		{
			var rig = new Rig("Rex");
			rig.Robot.Config = new byte[] { 0xFC, 0x7F, 3, 0, 0, 0, 0, 0 };
			rig.Load("my_robot");
			rig.Connect();
			Assert.True(Tap("Tutorial1"));
			ModulesCheck check = Rig.Find<ModulesCheck>();
			Image[] shown = check.modules.Where(m => m.gameObject.activeSelf).ToArray();
			Assert.Equal(new[] { "ModuleMotor1", "ModuleMotor2" }, shown.Select(m => m.name));
			Assert.All(shown, m => Assert.Same(check.moduleOff, m.sprite));
			Assert.True(check.content.activeSelf);
			Assert.False(check.button.interactable);
			Assert.False(Rig.Find<Tutorial1>().GetComponent<Scenario>().enabled);

			// The motors attached, Continue lets the tutorial go on from its story.
			rig.Robot.ChangeModules(0xFF, 0x7F, 3, 0, 0, 0, 0, 0);
			Rig.Until(() => check.button.interactable);
			Assert.All(shown, m => Assert.Same(check.moduleOn, m.sprite));
			Assert.True(Tap("ModulesContinue"));
			Assert.False(check.content.activeSelf);
			Assert.True(Tap("StorySkip"));
			Assert.False(Drop("Sound2", 300, 200));
			Assert.True(Drop("Sound1", -300, 200));
		}

		[Fact]
		public void J23_ARobotThatMustUpdateFirstGetsTheForcedUpdateInstead()
		{
			var rig = new Rig("Rex");
			rig.Robot.FirmwareVersion = "a972251c2d80bb8e2";
			rig.Load("my_robot");
			rig.Connect();
			Tap("Tutorial1");
			Engine.Run(1);
			Assert.Equal("my_robot", Scene);
			Assert.True(Rig.Find<RobotStatus>().tapToHide.activeSelf);
			// It waits on the USB update item: the other controls are held back.
			Assert.False(Tap("ReportBug"));
			Assert.True(Tap("UsbUpdateItem"));
		}

		[Fact]
		public void J24_AMatchingProgramSolvesChallenge0AndUnlocksChallenge1()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			Assert.False(Rig.Named("Challenge2").GetComponent<Button>().interactable);
			Assert.True(Tap("Challenge1"));
			// The solution is hidden, and previewed on the robot; only the sounds category and four sounds are offered.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<State>());
			Assert.Equal(0, rig.Robot.Received(Commands.Robo_1_1_Command.SOUND).Single()[1]);
			Assert.False(Rig.Named("Lights").GetComponent<Button>().interactable);
			Assert.Null(Rig.Named("Sound5"));
			ChallengeSelector selector = Rig.Find<ChallengeSelector>();

			Assert.True(Tap("Sounds"));
			Assert.True(Drop("Sound2", 0, 0));
			Assert.True(Tap(StartButton));
			Assert.False(selector.success.activeSelf);
			Rig.Until(() => !Rig.Find<WorkspaceCode>().Running);
			// A state holds one sound: the wrong one is erased and the right one placed.
			Assert.True(Tap("Eraser"));
			Assert.True(Tap(Rig.Find<SoundAction>().gameObject));
			Assert.True(Tap("Eraser"));
			Assert.True(Tap("Sounds"));
			Assert.True(Drop("Sound1", 0, 0));
			Assert.True(Tap(StartButton));
			Assert.True(selector.success.activeSelf);
			Assert.Equal(3, rig.Robot.Received(Commands.Robo_1_1_Command.SOUND).Count);

			Assert.True(Tap("ChallengeReward"));
			Assert.Equal(new[] { true, false, false }, selector.rewards.Select(r => r.activeSelf));
			Assert.True(Tap("ChallengeContinue"));
			Assert.Equal("my_robot", Scene);
			Assert.True(File.Exists(Challenge.PathForSolution(0)));
			Assert.True(Rig.Named("Challenge2").GetComponent<Button>().interactable);
			Assert.Equal("challenge-complete", Rig.Named("Challenge1").GetComponent<Image>().sprite.name);

			// Challenge 2's preview stops in its state 1, whose id the child's start state takes: a run still plays it.
			Assert.True(Tap("Challenge2"));
			Assert.True(Rig.Named("Triggers").GetComponent<Button>().interactable);
			int previewed = rig.Robot.Received(Commands.Robo_1_1_Command.SOUND).Count;
			Assert.True(Tap("Sounds"));
			Assert.True(Drop("Sound1", 0, 0));
			Assert.True(Tap(StartButton));
			Assert.Equal(previewed + 1, rig.Robot.Received(Commands.Robo_1_1_Command.SOUND).Count);
		}

		/// <summary>
		/// Opens a challenge on the map with the previous challenge's saved solution as the child's program (states
		/// "id:block,block", a block a sound's number or "light"; links "from>to:trigger"), runs it and tells whether
		/// it solved the challenge.
		/// </summary>
		static bool Solves(Rig rig, int challenge, string[] states, params string[] links)
		{
			Func<string, string> block = b => b == "light"
				? "<action xsi:type=\"LightActionXml\" type=\"light\" red=\"1\" brightness=\"100\" time=\"1\" />"
				: "<action type=\"sound\" index=\"" + b + "\" />";
			string xml = "<project xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" start=\"1\"><states>"
				+ string.Concat(states.Select(s => s.Split(':')).Select(s => "<state id=\"" + s[0] + "\" x=\"" + 300 * int.Parse(s[0]) + "\"><actions>"
					+ string.Concat(s[1].Split(',').Select(block)) + "</actions></state>"))
				+ "</states><transitions>"
				+ string.Concat(links.Select(l => l.Split('>', ':')).Select(l => "<transition from=\"" + l[0] + "\" to=\"" + l[1] + "\"><triggers><trigger xsi:type=\""
					+ (l[2] == "clicked" ? "ClickedTriggerXml\" times=\"1\" eventType=\"1" : "TimerTriggerXml\" value=\"1") + "\" type=\"" + l[2] + "\" /></triggers></transition>"))
				+ "</transitions></project>";
			File.WriteAllText(Challenge.PathForSolution(challenge - 1), xml);
			rig.Load("my_robot");
			Assert.True(Tap("Challenge" + (challenge + 1)));
			Assert.Equal(states.Length, UnityEngine.Object.FindObjectsOfType<State>().Length);
			Assert.True(Tap(StartButton));
			return Rig.Find<ChallengeSelector>().success.activeSelf;
		}

		[Fact]
		public void J24_CompareSolution_NeedsEachSolutionSoundInItsStateAndTheSameTriggerType()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			// Challenge 1: sound 0, then on a button click sound 2.
			Assert.False(Solves(rig, 1, new[] { "1:0", "2:3" }, "1>2:clicked"));
			Assert.False(Solves(rig, 1, new[] { "1:0", "2:2" }, "1>2:timer"));
			Assert.True(Solves(rig, 1, new[] { "1:light,0", "2:2" }, "1>2:clicked"));
		}

		[Fact]
		public void J24_CompareSolution_FollowsALoopOnceAndTiesEachStateToOne()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			// Challenge 2: sounds 0 and 1 in turn, each on a button click.
			Assert.True(Solves(rig, 2, new[] { "1:0", "2:1" }, "1>2:clicked", "2>1:clicked"));
			Assert.False(Solves(rig, 2, new[] { "1:0", "2:1" }, "1>2:clicked"));
			Assert.False(Solves(rig, 2, new[] { "1:0" }, "1>1:clicked"));
		}

		[Fact]
		public void Scenario_RunsItsStepsInOrderAndLetsOnlyTheirTargetsThrough()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			Engine.Run(0.5f);
			GameObject bug = Rig.Named("ReportBug"), english = Rig.Named("English");
			var log = new System.Collections.Generic.List<string>();
			Scenario scenario = new GameObject("Steps").AddComponent<Scenario>();
			scenario.alwaysAllow = new GameObject[0];
			Application.lastOpenedURL = null;
			scenario.AddStep((o, e) => bug.IsInHierarchy(o), () => log.Add("start"), () => log.Add("finish"), () => Application.lastOpenedURL != null);
			scenario.AddDelayStep(1);
			scenario.AddStep(() => log.Add("action"));
			scenario.AddStep((o, e) => english.IsInHierarchy(o), () => Rig.Named("German") != null, () => new[] { english.transform });
			scenario.StartScenario();
			Assert.Equal(new[] { "start" }, log);

			Assert.False(Tap(english));
			Assert.True(Tap(bug));
			Assert.Equal(new[] { "start", "finish" }, log);
			// The delay holds every control back, and the next step only starts after it.
			Assert.False(Tap(english));
			Engine.Run(0.5f);
			Assert.Equal(new[] { "start", "finish", "action" }, log);
			Assert.NotEqual(Vector3.one, english.transform.localScale);
			Assert.False(Tap(bug));
			Assert.True(Tap(english));
			Assert.Equal(Vector3.one, english.transform.localScale);
			// With no steps left every control reacts again.
			Assert.True(Tap(bug));
		}

		[Fact]
		public void J26_ChoosingGermanSwitchesEveryTextUnderTheGlossary()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			Engine.Run(0.5f);
			Glossary glossary = Rig.Find<Glossary>();
			MultiLanguageText[] texts = glossary.GetComponentsInChildren<MultiLanguageText>();
			Assert.Equal(3, texts.Length);
			Assert.All(texts, t => Assert.Equal(t.english, t.GetComponent<Text>().text));
			Assert.Null(Rig.Named("German"));
			Assert.True(Tap("English"));
			Assert.True(Tap("German"));
			Assert.Equal(Glossary.Language.German, glossary.CurrentLanguage);
			Assert.All(texts, t => Assert.Equal(t.german, t.GetComponent<Text>().text));
			Assert.Null(Rig.Named("English"));
		}

		[Fact]
		public void J26_TheBugReportOpensAMailtoWithItsSubjectAndBodyEscaped()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			Assert.True(Tap("ReportBug"));
			string url = Application.lastOpenedURL;
			Assert.StartsWith("mailto:bug@support.example?subject=BUG%20REPORT&body=App%20Type%3A%20Code%0D%0AApp%20Version%3A%201.0%0D%0A%0D%0A"
				+ "Device%20Type%3A%20Stand-in%20device%0D%0AOperating%20System%3A%20", url);
			Assert.EndsWith("%0D%0A%0D%0ABug%3A%20", url);
			Assert.DoesNotContain("+", url);
			Assert.DoesNotContain(" ", url);

			// The config panel's bug report (the robot connected) opens the same mail.
			Application.lastOpenedURL = null;
			rig.Connect();
			Assert.True(Tap("Config"));
			Assert.True(Tap("ConfigBugReport"));
			Assert.Equal(url, Application.lastOpenedURL);
		}

		[Fact]
		public void J26_LeavingAScreenSendsTheTimeSpentOnIt()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			Engine.Run(2);
			var log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				Tap("Challenge1");
				Assert.Equal("workspace", Scene);
				rig.Load("live");
				Tap("Exit");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Matches(@"Analytics: time_spent screen=my_robot time=2\.\d", log.ToString());
			Assert.Contains("Analytics: time_spent screen=live time=", log.ToString());
		}
	}
}
