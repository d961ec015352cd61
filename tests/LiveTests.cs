/*
 * Drives the live control panel end to end against a simulated robot. Each test builds a rig,
 * connects, and opens or builds a panel by simulated pointer input on named scene objects. It
 * steps the engine forward, then reads back the command payloads the robot received. The helpers
 * share one pattern: act through Pointer, then Engine.Run, so updates and sends finish before any
 * assert. Motor and LED checks look only at the newest payload per slot, so earlier sends in the
 * same test do not disturb them. Saving is checked through the project file under the persistent
 * data path and through ProjectLive.Load.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Rotation = MotorController.Rotation;

namespace Tests
{
	public class LiveTests
	{
		/// <summary>
		/// One grid cell straight up in screen units. Hold uses it as the offset, so a joystick
		/// stick or slider handle is pushed upward by one cell.
		/// </summary>
		static readonly Vector3 Up = new Vector3(0, LiveScene.CellSize, 0);

		/// <summary>Connected to the robot, on a new live panel.</summary>
		static Rig NewPanel(byte[] config = null)
		{
			var rig = new Rig("Rex");
			// A config replaces the robot's default modules before the scene loads, so it is in
			// force from the first connection; null keeps the default.
			if (config != null) rig.Robot.Config = config;
			rig.Load("my_robot");
			rig.Connect();
			Pointer.Tap(Rig.Named("NewLiveProject"));
			// The wait ends once the live workspace exists. The extra 0.2 s lets its start-up
			// finish before any control is dropped.
			Rig.Until(() => Rig.Find<WorkspaceLive>() != null);
			Engine.Run(0.2f);
			return rig;
		}

		/// <summary>Drags a control from its menu button onto the grid, over cells from (x, y).</summary>
		static RoboComponent Place(string creator, int x, int y, int width = 1, int height = 1)
		{
			// The drop point is the grid rectangle starting at cell (x, y) and spanning width by
			// height cells. For example, (0, 2, 2, 2) yields a joystick whose recorded origin is
			// (0, 2).
			Pointer.Drag(Rig.Named(creator), LiveScene.Current.grid.gameObject, LiveScene.Current.Cell(x, y, width, height));
			Engine.Run(0.5f);
			// The creator button keeps the control it made last, which is how the new control is
			// returned. The 0.5 s run lets the drop settle first.
			return Rig.Named(creator).GetComponent<ComponentCreator>().component;
		}

		/// <summary>
		/// If no child has that name, Find returns null and reading gameObject throws.
		/// </summary>
		static GameObject Child(Component c, string name) { return c.transform.Find(name).gameObject; }

		/// <summary>Presses a handle and holds it moved by the offset while the values go out.</summary>
		static PointerEventData Hold(GameObject handle, Vector3 by)
		{
			// The event is returned without a release, so the handle stays held. The caller must
			// pass it to Pointer.Up later. The 0.2 s run gives the held value time to be sent.
			PointerEventData e = Pointer.Down(handle);
			Pointer.Move(e, handle.transform.position + by, handle);
			Engine.Run(0.2f);
			return e;
		}

		/// <summary>Turns a dial a quarter turn to the left by its grip, from the rim's top.</summary>
		static void Turn(GameObject dial)
		{
			GameObject grip = dial.transform.Find("Dial/DialGrip").gameObject;
			Vector3 rim = grip.transform.position - dial.transform.position;
			PointerEventData e = Pointer.Down(grip);
			Pointer.Move(e, grip.transform.position, dial);
			// (-rim.y, rim.x) is the grip offset rotated 90 degrees counterclockwise, so a grip
			// above the centre ends at its left. The earlier move at the grip's own position
			// starts the drag before the turn.
			Pointer.Move(e, dial.transform.position + new Vector3(-rim.y, rim.x, 0), dial);
			Pointer.Up(e);
		}

		static sbyte Motor(Rig rig, int index)
		{
			// Reads the second byte of the newest SET_MOTOR payload for this slot as signed, so a
			// byte of 156 comes back as -100. Last throws if the slot never received a payload.
			return (sbyte)rig.Robot.Received(Commands.RoboCommand.SET_MOTOR).Last(b => b[0] == index)[1];
		}

		[Fact]
		public void BuildsAndPlaysAPanel()
		{
			var rig = NewPanel();
			WorkspaceLive live = LiveScene.Current.workspace;
			// The empty-panel hint shows until the first control is placed.
			Assert.True(live.hint.activeSelf);
			RoboComponent joystick = Place("AddJoystick1", 0, 2, 2, 2);
			RoboComponent slider = Place("AddMotorSlider3", 3, 2, 1, 2);
			RoboComponent led = Place("AddLedWheel1", 4, 0);
			Assert.Equal((0, 2, 3, 2), (joystick.x, joystick.y, slider.x, slider.y));
			Assert.False(live.hint.activeSelf);

			Pointer.Tap(Rig.Named("Start"));
			Engine.Run(0.2f);
			Assert.False(live.hideOnPlay[0].activeSelf);
			PointerEventData e = Hold(Child(joystick, "Stick"), Up);
			// Pushing the stick up drives the two motors with opposite signs.
			Assert.Equal(new sbyte[] { -100, 100 }, new[] { Motor(rig, 0), Motor(rig, 1) });
			Pointer.Up(e);
			e = Hold(Child(slider, "Handle"), Up);
			Assert.Equal(100, Motor(rig, 2));
			Pointer.Up(e);

			Pointer.Drag(led.gameObject, null, led.transform.position + new Vector3(0, 98, 0));
			Pointer.Tap(Child(led, "LedSwitch"));
			Engine.Run(0.2f);
			// The LED payload is the slot, the on flag, then three colour bytes.
			Assert.Equal(new byte[] { 0, 1, 255, 0, 0 }, rig.Robot.Received(Commands.RoboCommand.SET_LED).Last(b => b[0] == 0));

			// Stopping while the stick is held sends the motors to 0 at once.
			e = Hold(Child(joystick, "Stick"), Up);
			// There is no engine run between the tap and the check, so stopping must zero the
			// motors within the same step.
			Pointer.Tap(Rig.Named("Start"));
			Assert.Equal(new sbyte[] { 0, 0 }, new[] { Motor(rig, 0), Motor(rig, 1) });
			Pointer.Up(e);
			// After stop the control is still enabled, and the parts hidden during play are shown
			// again.
			Assert.True(joystick.enabled);
			Assert.True(live.hideOnPlay[0].activeSelf);
		}

		[Fact]
		public void SavesListsReopensRenamesAndDeletesAPanel()
		{
			var rig = NewPanel();
			RoboComponent joystick = Place("AddJoystick1", 1, 3, 2, 2);
			Place("AddMotorSlider2", 4, 0, 1, 2);
			RoboComponent dial = Place("AddServoDial1", 4, 4);
			// A control dropped on the delete area is removed, so only two controls reach the
			// saved project.
			Pointer.Drag(dial.gameObject, LiveScene.Current.deleteArea.gameObject);
			Engine.Run(0.2f);
			Pointer.Tap(Child(joystick, "JoystickSettings"));
			Pointer.Tap(Rig.Named("Reverse"));
			Pointer.Tap(Rig.Named("Rotation3"));
			Pointer.Tap(Rig.Named("CloseSettings"));
			Rig.Named("PanelName").GetComponent<InputField>().Submit("Rover");
			Pointer.Tap(Rig.Named("Exit"));
			Rig.Until(() => Rig.Find<CardLive>() != null);
			Engine.Run(0.5f);
			// The file name comes from the name submitted in the panel name field.
			string path = Application.persistentDataPath + "/Projects/Live/Rover.xml";
			Assert.True(File.Exists(path));
			Assert.Equal("Rover", Rig.Find<CardLive>().name.text);

			Pointer.Tap(Rig.Named("OpenLiveProject"));
			Rig.Until(() => Rig.Find<WorkspaceLive>() != null);
			Engine.Run(0.2f);
			// After reopening, the joystick keeps its cell, slot 0, its reverse flag and the
			// rotations chosen in settings. The slider takes slot 1, and the creator button points
			// at the reloaded joystick.
			joystick = Rig.Find<MotorSetup>().GetComponent<RoboComponent>();
			Assert.Equal(2, Object.FindObjectsOfType<RoboComponent>().Length);
			Assert.Equal((1, 3, 0), (joystick.x, joystick.y, joystick.index));
			Assert.True(joystick.GetComponent<MotorSetup>().reverse);
			Assert.Equal(new[] { Rotation.Left, Rotation.Right, Rotation.Ignore, Rotation.Right }, joystick.GetComponent<MotorSetup>().rotations);
			Assert.Equal(1, Rig.Find<MotorController>().GetComponent<RoboComponent>().index);
			Assert.Same(joystick, Rig.Named("AddJoystick1").GetComponent<ComponentCreator>().component);
			Pointer.Tap(Rig.Named("Start"));
			Engine.Run(0.2f);
			PointerEventData e = Hold(Child(joystick, "Stick"), Up);
			// With these settings the joystick gives the opposite signs to the first test's -100,
			// 100.
			Assert.Equal(new sbyte[] { 100, -100 }, new[] { Motor(rig, 0), Motor(rig, 1) });
			Pointer.Up(e);
			Pointer.Tap(Rig.Named("Exit"));
			Rig.Until(() => Rig.Find<CardLive>() != null);
			Engine.Run(0.5f);

			Pointer.Tap(Rig.Named("RenameLiveProject"));
			Rig.Named("LiveCardName").GetComponent<InputField>().Submit("Racer");
			// Renaming rewrites the saved project, so Load returns one project under the new name.
			Assert.Equal("Racer", ProjectLive.Load().Single().name);
			Pointer.Tap(Rig.Named("EditLive"));
			Pointer.Tap(Rig.Named("DeleteLiveProject"));
			Engine.Run(0.5f);
			// Deleting removes both the file and the card.
			Assert.False(File.Exists(path));
			Assert.Null(Rig.Find<CardLive>());
		}

		[Fact]
		public void AControlWhoseModuleIsAbsentStaysGreyAndSendsNothing()
		{
			// Servo 1 is attached, servo 0 is not.
			var rig = NewPanel(new byte[] { 0xEF, 0x7F, 3, 0, 0, 0, 0, 0 });
			RoboComponent absent = Place("AddServoDial1", 0, 0);
			RoboComponent present = Place("AddServoDial2", 2, 0);
			// A control whose module is missing gets the greyscale material as soon as it is
			// placed, before play starts.
			Assert.Equal(LiveScene.Current.greyscale, absent.GetComponent<Image>().material);
			Assert.NotEqual(LiveScene.Current.greyscale, present.GetComponent<Image>().material);

			Pointer.Tap(Rig.Named("Start"));
			Engine.Run(0.2f);
			// In play its dial is disabled, so turning it produces no servo 0 value.
			Assert.False(absent.GetComponent<RoboDial>().enabled);
			Turn(absent.gameObject);
			Turn(present.gameObject);
			Engine.Run(0.2f);
			var servo = rig.Robot.Received(Commands.RoboCommand.SET_SERVO);
			// Every servo 0 payload, if there are any, must hold 0; Assert.All also passes when
			// there are none.
			Assert.All(servo.Where(b => b[0] == 0), b => Assert.Equal(0, b[1]));
			// The quarter turn on the present dial ends with 90 sent to servo 1.
			Assert.Equal(90, servo.Last(b => b[0] == 1)[1]);
		}

		[Fact]
		public void RemoteServiceSendsOnlyChangedSlotsWithTheLedColourAsBytes()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			RemoteService service = RemoteService.Instance;
			// Clear followed by Send puts out each motor slot once, four payloads in all. The
			// counts saved here are baselines for the later checks.
			service.Clear();
			service.Send();
			Assert.Equal(4, rig.Robot.Received(Commands.RoboCommand.SET_MOTOR).Count);
			int motors = 4, leds = rig.Robot.Received(Commands.RoboCommand.SET_LED).Count;

			// A repeated equal SetMotor and a zero for a slot already at zero count as no change.
			// The second Send finds nothing new. So exactly one motor payload and one LED payload
			// follow.
			service.SetMotor(1, 40);
			service.SetMotor(1, 40);
			service.SetMotor(2, 0);
			service.SetLedColor(1, new Color(0.5f, 1f, 0f));
			service.SetLedOn(1, true);
			service.Send();
			service.Send();
			Engine.Run(0.2f);
			Assert.Equal(new byte[] { 1, 40 }, rig.Robot.Received(Commands.RoboCommand.SET_MOTOR).Skip(motors).Single());
			// Colour channels are scaled by 255 and rounded: 0.5 gives 127.5, which becomes 128; 1
			// gives 255 and 0 gives 0.
			Assert.Equal(new byte[] { 1, 1, 128, 255, 0 }, rig.Robot.Received(Commands.RoboCommand.SET_LED).Skip(leds).Single());
			Assert.Equal(2, rig.Robot.Received(Commands.RoboCommand.SET_SERVO).Count);

			service.ClearFlags();
			service.Send();
			// After ClearFlags the motor count goes from motors + 1 to motors + 5, so all four
			// slots go out again.
			Assert.Equal(motors + 5, rig.Robot.Received(Commands.RoboCommand.SET_MOTOR).Count);
		}

		[Fact]
		public void AWorkshopBuildOpensItsOwnPanelAndSavesNothingUnchanged()
		{
			var rig = new Rig("Rex");
			// Left from a live project opened before.
			ProjectLive.current = new ProjectLiveXml { name = "Old", controls = { new ControlXml { type = "servo" } } };
			rig.Load("my_robot");
			rig.Connect();
			Pointer.Tap(Rig.Named("Build4"));
			Rig.Until(() => Rig.Find<RobotWorkshop>().codeButton.interactable);
			Pointer.Tap(Rig.Named("WorkshopCode"));
			Rig.Until(() => Rig.Find<WorkspaceLive>() != null);
			Engine.Run(0.2f);

			// The panel is built from the workshop build's controls, not from the leftover
			// project's servo.
			Assert.Equal(new[] { "joystick", "led" }, Object.FindObjectsOfType<ControlData>().Select(c => c.type).OrderBy(t => t));
			Assert.Equal(new[] { Rotation.Left, Rotation.Right, Rotation.Ignore, Rotation.Ignore }, Rig.Find<MotorSetup>().rotations);
			Assert.Equal("Build 4", LiveScene.Current.workspace.projectName.text);
			Pointer.Tap(Rig.Named("Exit"));
			Rig.Until(() => Rig.Find<MyRobot>() != null);
			// Leaving an unchanged build panel writes no live project.
			Assert.Empty(ProjectLive.Load());
			Assert.Equal(1, MyRobot.ScreenOnStartup);
		}
	}
}
