/*
 * Exercises the code editor through its UI. Open connects the Rig's robot and loads a project
 * through ProjectCodeController. Tap and Place press buttons and drag palette items, each followed
 * by engine time. St, Link, Program, Motor, Led and Button build the XML programs that
 * StateMachineTests also uses. Tests build or load programs, run them and check the robot's
 * frames, save and reopen them by comparing serialized XML, and manage the project list on
 * my_robot, where each project is name.xml with name.xml.png beside it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	/// <summary>The code editor: manage, build, configure, run, save and load code programs (J15-J19).</summary>
	public class WorkspaceTests
	{
		/// <summary>The robot connected, then the workspace opened from the projects page on a new project (or xml).</summary>
		internal static Rig Open(ProjectCodeXml xml = null)
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			Rig.Find<ProjectCodeController>().LoadProject(xml);
			Engine.Run(0.5f);
			return rig;
		}

		internal static void Tap(string name) { Tap(Rig.Named(name)); }

		internal static void Tap(GameObject go)
		{
			Assert.True(Pointer.Tap(go));
			// 0.3 s of engine time after each tap lets the UI finish reacting before the next
			// step.
			Engine.Run(0.3f);
		}

		internal static StateXml St(int id, float x, params ActionXml[] actions)
		{
			return new StateXml { id = id, x = x, actions = actions.ToList() };
		}

		internal static TransitionXml Link(int from, int to, string op, params TriggerXml[] triggers)
		{
			return new TransitionXml { from = from, to = to, op = op, triggers = triggers.ToList() };
		}

		internal static ProjectCodeXml Program(StateXml[] states, params TransitionXml[] links)
		{
			// The program starts at the first state given; tests that need another start set
			// startId afterwards.
			return new ProjectCodeXml { name = "Test", startId = states[0].id, states = states.ToList(), transitions = links.ToList() };
		}

		internal static ActionXml Motor(int index, int distance)
		{
			return new MoveDataHolder.MoveActionXml { type = "motor", index = index, distance = distance, speed = 100 };
		}

		internal static ActionXml Led(int index)
		{
			return new LightDataHolder.LightActionXml { type = "light", index = index, green = 1, brightness = 100, time = 1 };
		}

		internal static TriggerXml Button(int index)
		{
			return new ClickedTriggerDataHolder.ClickedTriggerXml { type = "clicked", index = index, times = 1, eventType = 1 };
		}

		/// <summary>
		/// Serializes to a string so that two programs can be compared as text.
		/// </summary>
		internal static string Text(ProjectCodeXml xml)
		{
			var writer = new StringWriter();
			new XmlSerializer(typeof(ProjectCodeXml)).Serialize(writer, xml);
			return writer.ToString();
		}

		static ProjectCodeXml Read(string path)
		{
			using (FileStream file = File.OpenRead(path)) return (ProjectCodeXml)new XmlSerializer(typeof(ProjectCodeXml)).Deserialize(file);
		}

		static string CodeFolder { get { return Application.persistentDataPath + ProjectCode.Folder; } }

		/// <summary>Drags a palette item onto the workspace near a point of the canvas (its centre is 0, 0).</summary>
		static void Place(string category, string item, float x, float y)
		{
			int index = Array.IndexOf(Example.WorkspaceScene.Categories, category);
			// The category is tapped only when the dock shows a different one, so a second item
			// from the same group goes straight in.
			if (Rig.Find<Dock>().SelectedCategory != index) Tap(category);
			// Adding half the screen's width and height turns an offset from the canvas centre
			// into screen coordinates.
			Pointer.Drag(Rig.Named(item), Rig.Named("Workspace"), new Vector3(Screen.width / 2f + x, Screen.height / 2f + y));
			Engine.Run(0.5f);
		}

		[Fact]
		public void J16_BuildsAProgramFromThePalette()
		{
			Open();
			Place("Movement", "Motor1", -250, 0);
			Place("Lights", "Light1", 250, 0);
			// A second motor dropped at the same point joins the first state instead of making a
			// new one. Hence two states, with actions numbered 0 and 1.
			Place("Movement", "Motor2", -250, 0);
			State[] states = Object.FindObjectsOfType<State>().OrderBy(s => s.transform.position.x).ToArray();
			Assert.Equal(2, states.Length);
			Assert.Equal(new[] { 0, 1 }, states[0].GetComponent<ActionContainer>().Actions.Select(a => a.elementNumber));
			Assert.Equal("light", states[1].GetComponent<ActionContainer>().Actions.Single().type);

			// Connect is tapped before and after the drag from state 0's TransitionCreator to
			// state 1.
			Tap("Connect");
			Pointer.Drag(states[0].transform.Find("TransitionCreator").gameObject, states[1].gameObject);
			Tap("Connect");
			Transition link = Object.FindObjectsOfType<Transition>().Single();
			Assert.Same(states[0], link.from);
			Assert.Same(states[1], link.to);

			// Triggers dropped at the centre land on the link, which runs between the states at
			// -250 and 250.
			Place("Triggers", "Button1", 0, 0);
			Place("Triggers", "Timer", 0, 0);
			Assert.Equal(new[] { "clicked", "timer" }, link.Triggers.Select(t => t.type).OrderBy(t => t));
			Assert.Same(states[0], Object.FindObjectOfType<ProgramPointer>().GetComponentInParent<State>());
			Assert.True(WorkspaceCode.projectChanged);
			// A trigger dropped where nothing is hit, far from the link, is discarded.
			Pointer.Drag(link.Triggers.Single(t => t.type == "timer").gameObject, null, new Vector3(Screen.width * 3, 0));
			Engine.Run(0.5f);
			// Screen.width * 3 puts the drop far off screen, so it hits nothing and only the
			// button trigger remains.
			Assert.Equal("clicked", Object.FindObjectsOfType<Trigger>().Single().type);

			// The eraser removes a tapped link; the start state dropped on the bin goes, and the start moves on.
			Tap("Eraser");
			Tap(link.gameObject);
			// Erasing the link removes its remaining trigger along with it.
			Tap("Eraser");
			Assert.Empty(Object.FindObjectsOfType<Trigger>());
			Pointer.Drag(states[0].gameObject, Rig.Find<DeleteAreaCode>().gameObject);
			Engine.Run(0.5f);
			Assert.Same(states[1], Object.FindObjectsOfType<State>().Single());
			Assert.Same(states[1], Object.FindObjectOfType<ProgramPointer>().GetComponentInParent<State>());

			// A loop made around the state inside a loop: each loop lays out and sizes by its own row.
			for (int i = 0; i < 2; i++) { Tap("Loop"); Tap(states[1].gameObject); }
			// Each of the two passes taps Loop and then the state, so state 1 ends up two loops
			// deep and inner is its nearer loop.
			LoopStateContainer inner = states[1].GetComponentInParent<LoopStateContainer>();
			// The outer loop is sized 360 × 360, and the state sits at its own loop's origin.
			Assert.Equal(new Vector2(360, 360), inner.transform.parent.GetComponentInParent<LoopStateContainer>().GetComponent<RectTransform>().sizeDelta);
			Assert.Equal(Vector3.zero, states[1].transform.localPosition);
		}

		[Fact]
		public void J17_AServoTurnedAndAnAccelerometerTypeTappedInTheirPanelsRunAsSet()
		{
			var rig = Open(Program(new[] { St(1, -200, new ServoDataHolder.ServoActionXml { type = "servo", index = 1 }), St(2, 200) },
				Link(1, 2, "and", new AccelerometerTriggerDataHolder.AccelerometerTriggerXml { type = "accelerometer", condition = 0 })));
			// The accelerometer trigger's panel: a tap on its movement toggle.
			Tap(Object.FindObjectOfType<AccelerometerTriggerDataHolder>().gameObject);
			Tap("MovementToggle");
			Tap("ClosePopup");
			Tap(Object.FindObjectOfType<ServoDataHolder>().gameObject);
			// The dial's handle from its top (0°) a quarter turn to the left: 90°.
			GameObject handle = Rig.Named("ServoDialHandle");
			Pointer.Drag(handle, null, handle.transform.position + new Vector3(-150, -150));
			Assert.Equal("90", Rig.Find<ServoSettings>().angleValue.text);
			Tap("ClosePopup");
			Tap("Start");
			// Past the command's first byte, the servo frame starts with the servo's index 1 and
			// ends with the 90 set on the dial.
			Assert.Equal(new byte[] { 1, 0, 90 }, rig.Robot.Received(Commands.Robo_1_1_Command.SERVO).Single().Skip(1));
			// The last byte of the accelerometer frame is 2 after the toggle tap, though the block
			// was loaded with condition 0.
			Assert.Equal(2, rig.Robot.Received(Commands.Robo_1_1_Command.T_ACCELEROMETER).Single().Last());

			// Stopped: a loop set endless in its panel stays endless when the panel opens again.
			Tap("Start");
			Tap("Loop");
			Tap(Object.FindObjectOfType<ServoDataHolder>().GetComponentInParent<State>().gameObject);
			LoopDataHolder loop = Object.FindObjectOfType<LoopDataHolder>();
			Tap(loop.counter.gameObject);
			handle = Rig.Named("CountSliderHandle");
			// Dragging the count slider's handle 400 up reaches the endless setting, shown as ∞
			// and kept as count -1.
			Pointer.Drag(handle, null, handle.transform.position + new Vector3(0, 400));
			Tap("ClosePopup");
			Assert.Equal("∞", loop.counter.text);
			Tap(loop.counter.gameObject);
			Tap("ClosePopup");
			Assert.Equal(-1, loop.count);
		}

		[Fact]
		public void J20_AMissingModuleGreysItsBlockHidesItsItemAndHoldsOffStart()
		{
			var rig = Open(Program(new[] { St(1, -200, Led(0)), St(2, 200, Led(0)) }, Link(1, 2, "and", Button(0),
				new ObstacleTriggerDataHolder.ObstacleTriggerXml { type = "obstacle", value = 30 })));
			Grayer block = Object.FindObjectOfType<ObstacleTriggerDataHolder>().GetComponent<Grayer>();
			Text number = Object.FindObjectOfType<ClickedTriggerDataHolder>().GetComponent<Trigger>().number;
			Button start = Rig.Named("Start").GetComponent<Button>();
			Tap("Triggers");
			// Before any module change, Start is usable and the button trigger shows its number.
			Assert.True(start.interactable);
			Assert.True(number.gameObject.activeSelf);

			// No ultrasonic and one button: the obstacle is grey and not offered, the button needs no number.
			rig.Robot.ChangeModules(0xFF, 0x6F, 0x02, 0, 0, 0, 0, 0);
			Engine.Run(0.5f);
			Assert.Same(block.gray, block.target.sprite);
			Assert.Null(Rig.Named("Obstacle"));
			Assert.False(start.interactable);
			Assert.False(number.gameObject.activeSelf);

			// A second module report brings the obstacle back: its block regains its normal
			// sprite, the palette offers it again, and Start is usable.
			rig.Robot.ChangeModules(0xFF, 0x7F, 0x03, 0, 0, 0, 0, 0);
			Engine.Run(0.5f);
			Assert.NotSame(block.gray, block.target.sprite);
			Assert.NotNull(Rig.Named("Obstacle"));
			Assert.True(start.interactable);

			// A drop while running: once the robot is back, the program starts again.
			Tap("Start");
			rig.Robot.Drop();
			Engine.Run(1);
			// T_PROXIMITY frames are counted before the robot returns, so a higher count shows the
			// program was sent again.
			int starts = rig.Robot.Received(Commands.Robo_1_1_Command.T_PROXIMITY).Count;
			rig.Robot.ComeBack();
			Rig.Until(() => rig.Robot.Received(Commands.Robo_1_1_Command.T_PROXIMITY).Count > starts);
			Assert.True(Rig.Find<WorkspaceCode>().Running);
		}

		[Fact]
		public void J18_RunsTheProgramOnTheRobotAndStops()
		{
			var rig = Open(Program(new[] { St(1, -200, Motor(0, 20)), St(2, 200, Led(0)) }, Link(1, 2, "and", Button(0))));
			WorkspaceCode workspace = Rig.Find<WorkspaceCode>();
			Trigger trigger = Object.FindObjectOfType<Trigger>();
			// Frames are counted first, so only those sent by Start are examined.
			int start = rig.Robot.Frames.Count;
			Tap("Start");
			Assert.True(workspace.Running);
			var sent = rig.Robot.Frames.Skip(start).ToList();
			// Start sends PROGRAM_START, then the trigger of the start state's link, then the
			// start state's motor action.
			Assert.Equal(new[] { (byte)Commands.RoboCommand.PROGRAM_START, (byte)Commands.Robo_1_1_Command.T_BUTTON, (byte)Commands.Robo_1_1_Command.MOTOR },
				sent.Select(f => f.Command));
			// PROGRAM_START goes with body {0} here. It is also the last frame when the program
			// ends by itself and when it is stopped.
			Assert.Equal(new byte[] { 0 }, sent[0].Body);
			Assert.Equal(new byte[] { 0, 1 }, sent[1].Body.Skip(1));
			Assert.Equal(new byte[] { 0, 0, 100, 0, 88, 0, 20 }, sent[2].Body.Skip(1));
			// Byte 0 differs between the trigger frame and the motor frame, so each item sent
			// carries its own value there.
			Assert.NotEqual(sent[1].Body[0], sent[2].Body[0]);

			// The motor is done, yet only the button moves the program on.
			Engine.Run(1);
			Assert.Empty(rig.Robot.Received(Commands.Robo_1_1_Command.LED));
			rig.Robot.PressButton(0);
			Rig.Until(() => !workspace.Running);
			Assert.Single(rig.Robot.Received(Commands.Robo_1_1_Command.LED));
			// Once the LED state has run, no link leaves it, so the program ends with a
			// PROGRAM_START {0} frame.
			Assert.Equal(new byte[] { 0 }, rig.Robot.Frames.Last().Body);
			Assert.Equal((byte)Commands.RoboCommand.PROGRAM_START, rig.Robot.Frames.Last().Command);

			// Stopped by hand: the highlight of the trigger that fired is cleared.
			Engine.Run(1);
			Tap("Start");
			rig.Robot.PressButton(0);
			Rig.Until(() => rig.Robot.Received(Commands.Robo_1_1_Command.LED).Count == 2);
			Engine.Run(0.1f);
			// A fired trigger shows (75, 216, 99); after a stop by hand it shows (251, 73, 113).
			// Color32 is cast to Color so that it compares with body.color.
			Assert.Equal((Color)new Color32(75, 216, 99, 255), trigger.body.color);
			Tap("Start");
			Assert.False(workspace.Running);
			Assert.Equal((Color)new Color32(251, 73, 113, 255), trigger.body.color);
			Assert.Equal((byte)Commands.RoboCommand.PROGRAM_START, rig.Robot.Frames.Last().Command);
		}

		[Fact]
		public void J19_LeavingSavesTheProjectAndItOpensAsSaved()
		{
			ProjectCodeXml program = Program(new[] { St(1, -200, Motor(0, -30), Motor(1, 40)), St(2, 200, Led(1)) },
				Link(1, 2, "or", Button(0), new TimerTriggerDataHolder.TimerTriggerXml { type = "timer", value = 2000, value2 = 3000 }));
			// Start is moved to state 2, so the reopened project must show the pointer on the LED
			// state.
			program.startId = 2;
			program.motorSetup.rotations.AddRange(new[] { MotorController.Rotation.Right, MotorController.Rotation.Ignore,
				MotorController.Rotation.Left, MotorController.Rotation.Right });
			program.motorSetup.reverse = true;
			Open(program);
			Rig.Named("ProjectName").GetComponent<InputField>().Submit("Rover");
			Tap("Back");
			Engine.Frame();
			Assert.Equal("my_robot", SceneManager.GetActiveScene().name);
			// Leaving the workspace returns to my_robot with ScreenOnStartup set to 2.
			Assert.Equal(2, MyRobot.ScreenOnStartup);
			Assert.True(File.Exists(CodeFolder + "Rover.xml"));
			Assert.True(File.Exists(CodeFolder + "Rover.xml.png"));
			program.name = "Rover";
			// The saved file must serialize the same as the program built here, with only the name
			// changed to Rover.
			Assert.Equal(Text(program), Text(Read(CodeFolder + "Rover.xml")));

			// Opened from the list, it is the same program again; a new project of that name is Rover0.
			Tap("OpenProject");
			Assert.Equal("workspace", SceneManager.GetActiveScene().name);
			Assert.Equal("Rover", Rig.Named("ProjectName").GetComponent<InputField>().text);
			Assert.Equal(new[] { -30, 40 }, Object.FindObjectsOfType<MoveDataHolder>().Select(m => m.distance).OrderBy(d => d));
			Assert.Same(Object.FindObjectOfType<LightDataHolder>().GetComponentInParent<State>(), Object.FindObjectOfType<ProgramPointer>().GetComponentInParent<State>());
			Assert.Equal(MotorController.Rotation.Ignore, Rig.Find<MotorSetupWindow>().MotorSetup.GetRotation(1));
			Assert.True(Rig.Find<MotorSetupWindow>().MotorSetup.reverse);
			// Saving the reopened project elsewhere gives the same XML, so nothing was lost on
			// opening.
			Assert.Equal(Text(program), Text(ProjectCode.Save("Rover", CodeFolder + "Copy.xml")));
			Tap("Back");
			Tap("NewProject");
			Rig.Named("ProjectName").GetComponent<InputField>().Submit("Rover");
			Place("Lights", "Light1", 0, 0);
			Tap("Back");
			// Rover.xml already exists, so a new project given that name is saved as Rover0.xml.
			Assert.True(File.Exists(CodeFolder + "Rover0.xml"));
		}

		[Fact]
		public void J19_AScreenBlockKeepsItsRotationThroughSaveAndOpen()
		{
			var rig = Open(Program(new[] { St(1, 0, new ScreenDataHolder.ScreenActionXml { type = "screen", index = 0, rows = new[] { 1, 0, 0, 0, 0, 0, 0, 0 } }) }));
			Tap(Object.FindObjectOfType<ScreenDataHolder>().gameObject);
			Tap("ScreenRotate");
			Tap("ClosePopup");
			Tap("Back");
			Tap("OpenProject");
			Tap("Start");
			// Turned a quarter, the first row's first pixel is its last.
			Assert.Equal(128, rig.Robot.Received(Commands.Robo_1_1_Command.LED_SCREEN).Single()[2]);
		}

		[Fact]
		public void J15_ListsRenamesAndDeletesProjects()
		{
			var rig = new Rig("Rex");
			Directory.CreateDirectory(CodeFolder);
			foreach (var (name, age) in new[] { ("Old", 2), ("New", 1) })
			{
				string path = CodeFolder + name + ".xml";
				ProjectCodeXml xml = Program(new[] { St(1, 0, Motor(0, 10)), St(2, 1) }, Link(1, 2, "and", Button(0)));
				xml.name = name;
				using (FileStream file = File.Create(path)) new XmlSerializer(typeof(ProjectCodeXml)).Serialize(file, xml);
				File.WriteAllBytes(path + ".png", new byte[0]);
				// Old is backdated two hours and New one hour, so the list, newest first, shows
				// New and then Old.
				File.SetLastWriteTime(path, DateTime.Now.AddHours(-age));
			}
			rig.Load("my_robot");
			Engine.Run(0.5f);
			CardCode[] cards = Object.FindObjectsOfType<CardCode>();
			Assert.Equal(new[] { "New", "Old" }, cards.Select(c => c.name.text));
			// A card lights the icons of its project's blocks: motor 1 and the button trigger.
			Assert.Equal(new[] { 1, 12 }, Enumerable.Range(0, 18).Where(i => cards[0].modules[i].activeSelf));

			Tap(cards[1].transform.Find("RenameProject").gameObject);
			Assert.True(cards[1].name.interactable);
			cards[1].name.Submit("Renamed");
			// Renaming changes the name inside the file; the file keeps its Old.xml path.
			Assert.Equal("Renamed", Read(CodeFolder + "Old.xml").name);

			Tap("EditProjects");
			// Edit mode shows each card's delete cross at full scale.
			Assert.Equal(Vector3.one, cards[0].cross.localScale);
			Tap(cards[0].transform.Find("DeleteProject").gameObject);
			Assert.False(File.Exists(CodeFolder + "New.xml"));
			// Deleting removes the project's picture along with its XML.
			Assert.False(File.Exists(CodeFolder + "New.xml.png"));
			Assert.Equal(new[] { "Renamed" }, Object.FindObjectsOfType<CardCode>().Select(c => c.name.text));
		}
	}
}
