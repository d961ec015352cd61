/*
 * Builds programs as XML with WorkspaceTests' helpers, opens them in the workspace with the robot
 * connected, starts them, and checks the frames the robot receives, mostly by counting LED
 * commands. The first three tests cover how links fire (and, or, no triggers, a limiter), loops,
 * and unset text. The last loads one program holding every action and trigger type listed and
 * checks that saving gives back identical XML.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;
using static Tests.WorkspaceTests;

namespace Tests
{
	/// <summary>The rules a program runs by on the robot, and the saved form of every block.</summary>
	public class StateMachineTests
	{
		/// <summary>
		/// Counts the LED frames the robot has received since the Rig was made.
		/// </summary>
		static int Leds(Rig rig) { return rig.Robot.Received(Commands.Robo_1_1_Command.LED).Count; }

		[Fact]
		public void AndNeedsEveryTriggerOrAnyOneAndATimerNeedsNoRobot()
		{
			var rig = Open(Program(new[] { St(1, -300, Motor(0, 20)), St(2, 0, Led(0)), St(3, 300, Led(1)) },
				Link(1, 2, "and", Button(0), new LightTriggerDataHolder.LightTriggerXml { type = "light", value = 50, comparison = 1 }),
				Link(2, 3, "or", new ObstacleTriggerDataHolder.ObstacleTriggerXml { type = "obstacle", value = 20, comparison = 0 },
					new TimerTriggerDataHolder.TimerTriggerXml { type = "timer", value = 500, value2 = 500 })));
			Tap("Start");
			// The and-link needs both triggers. The button alone moves nothing for a second, and
			// only setting the light level lets the LED state run.
			rig.Robot.PressButton(0);
			Engine.Run(1);
			Assert.Equal(0, Leds(rig));
			rig.Robot.LightLevel = 3000;
			Rig.Until(() => Leds(rig) == 1);
			// The or-link's timer has both values at 500 and no obstacle is set. So 0.3 s after
			// the first LED the second must not have arrived yet.
			Engine.Run(0.3f);
			Assert.Equal(1, Leds(rig));
			Rig.Until(() => Leds(rig) == 2);
			// Byte 1 of an LED frame holds the light's index, so the second frame comes from
			// Led(1).
			Assert.Equal(1, rig.Robot.Received(Commands.Robo_1_1_Command.LED)[1][1]);
			Rig.Until(() => !Rig.Find<WorkspaceCode>().Running);
		}

		[Fact]
		public void TheLinkWithoutTriggersWaitsForTheActionsAndTheProgramEndsWhenNoTriggerIsPossible()
		{
			var rig = Open(Program(new[] { St(1, -200, Motor(0, 20)), St(2, 200, Led(0)) },
				Link(1, 2, "and"), Link(2, 1, "and", new LimiterTriggerDataHolder.LimiterTriggerXml { type = "limiter", limit = 2 })));
			Tap("Start");
			// The motor still drives.
			Assert.Equal(0, Leds(rig));
			// State 1 → 2 waits for the motor, and 2 → 1 fires twice under the limiter of 2. That
			// gives 1,2,1,2,1,2, which is three MOTOR and three LED frames, and then the program
			// stops.
			Rig.Until(() => !Rig.Find<WorkspaceCode>().Running);
			Assert.Equal(3, rig.Robot.Received(Commands.Robo_1_1_Command.MOTOR).Count);
			Assert.Equal(3, Leds(rig));
		}

		[Fact]
		public void TheStatesOfALoopRunInTurnAndATextNeverTypedIsSentEmpty()
		{
			StateXml loop = new StateXml { id = 2, loop = true, states = { St(3, -100, Led(0)), St(4, 100, Led(1)) } };
			var rig = Open(Program(new[] { St(1, -400, new ScreenTextDataHolder.ScreenTextActionXml { type = "screentext" }), loop }, Link(1, 2, "and")));
			Tap("Start");
			Rig.Until(() => !Rig.Find<WorkspaceCode>().Running);
			// Byte 5 of the screen text frame is expected to be 0 for a text that was left unset.
			Assert.Equal(0, rig.Robot.Received(Commands.Robo_1_1_Command.LED_SCREEN_TEXT1).Single()[5]);
			// Inside the loop, state 3 runs before state 4, giving LED indexes 0 then 1, each
			// once.
			Assert.Equal(new byte[] { 0, 1 }, rig.Robot.Received(Commands.Robo_1_1_Command.LED).Select(f => f[1]));
		}

		[Fact]
		public void EveryActionAndTriggerTypeIsSavedAsItWasLoaded()
		{
			ActionXml[] actions =
			{
				new MoveDataHolder.MoveActionXml { type = "motor", index = 1, distance = -30, speed = 60, reverse = true },
				new ServoDataHolder.ServoActionXml { type = "servo", index = 1, angle = -45, angle2 = 30, speed = 50 },
				new TurnDataHolder.TurnActionXml { type = "turn", angle = 90, angle2 = 45, speed = 70 },
				new DriveDataHolder.DriveActionXml { type = "drive", distance = 40, speed = 80, reverse = true },
				new LinetrackerDataHolder.LinetrackerXml { type = "linetracker", index = 1, speed = 60, reverse = true, kp = 12, kpSpecified = true, kd = 5, kdSpecified = true },
				new LightDataHolder.LightActionXml { type = "light", index = 1, red = 1, green = 0.5f, brightness = 60, time = 3, random = true },
				new BlinkDataHolder.BlinkActionXml { type = "blink", blue = 1, times = 4, frequency = 2 },
				new ScreenDataHolder.ScreenActionXml { type = "screen", time = 2, rows = new[] { 1, 2, 4, 8, 16, 32, 64, 128 } },
				new ScreenTextDataHolder.ScreenTextActionXml { type = "screentext", text = "Hi", repeat = 2, rate = 3, rotation = 1 },
				new ActionXml { type = "sound", index = 4 },
				new ActionXml { type = "usersound", index = 2 },
				new WaitDataHolder.WaitActionXml { type = "standby", time = 5 },
				new NotificationDataHolder.NotificationActionXml { type = "notification", message = "Done" },
				new ActionXml { type = "photo" },
				new ActionXml { type = "signal", index = 1 },
			};
			TriggerXml[] triggers =
			{
				new ClickedTriggerDataHolder.ClickedTriggerXml { type = "clicked", index = 1, times = 3, eventType = 1 },
				new ClockTriggerDataHolder.ClockTriggerXml { type = "clock", hours = 7, minutes = 30 },
				new ClickedTriggerDataHolder.ClickedTriggerXml { type = "hold", times = 1, eventType = 0 },
				new TriggerXml { type = "irsignal", index = 1 },
				new LightTriggerDataHolder.LightTriggerXml { type = "light", value = 70, comparison = 0 },
				new MotionTriggerDataHolder.MotionTriggerXml { type = "motion", motion = true },
				new ObstacleTriggerDataHolder.ObstacleTriggerXml { type = "obstacle", value = 25, comparison = 1 },
				new TriggerXml { type = "pickup" },
				new TriggerXml { type = "putdown" },
				new ClickedTriggerDataHolder.ClickedTriggerXml { type = "release", times = 1, eventType = -1 },
				new SoundTriggerDataHolder.SoundTriggerXml { type = "sound", value = 40, comparison = 1 },
				new TemperatureTriggerDataHolder.TemperatureTriggerXml { type = "temperature", value = 25, comparison = 1 },
				new TimerTriggerDataHolder.TimerTriggerXml { type = "timer", value = 1500, value2 = 2500 },
				new LimiterTriggerDataHolder.LimiterTriggerXml { type = "limiter", limit = 4 },
				new TriggerXml { type = "movement" },
				new LinetrackerTriggerDataHolder.LinetrackerTriggerXml { type = "linetracker_trigger", rising = true },
				new AccelerometerTriggerDataHolder.AccelerometerTriggerXml { type = "accelerometer", condition = 1 },
			};
			// Fifteen actions go five to a state into states 1–3. Nine links cycle 1→2, 2→3, 3→1,
			// alternate and/or, and take two triggers each, so the seventeenth trigger
			// (accelerometer) sits alone on the last link.
			ProjectCodeXml program = Program(Enumerable.Range(0, 3).Select(i => St(i + 1, 300 * i, actions.Skip(5 * i).Take(5).ToArray())).ToArray(),
				Enumerable.Range(0, 9).Select(i => Link(i % 3 + 1, (i + 1) % 3 + 1, i % 2 == 0 ? "and" : "or", triggers.Skip(2 * i).Take(2).ToArray())).ToArray());
			program.motorSetup.rotations.AddRange(new[] { MotorController.Rotation.Left, MotorController.Rotation.Right,
				MotorController.Rotation.Ignore, MotorController.Rotation.Right });
			string text = Text(program);

			// Loading from the serialized text rather than from the objects makes the round trip
			// start from what XmlSerializer reads back.
			Open((ProjectCodeXml)new XmlSerializer(typeof(ProjectCodeXml)).Deserialize(new StringReader(text)));
			Engine.Run(0.5f);
			ProjectCodeXml saved = ProjectCode.Save("Test", Application.persistentDataPath + "/All.xml");
			// Each link's first trigger is a distinct entry of triggers, taken in link order.
			// Sorting by its index lines the saved links up with the built ones, whatever order
			// Save returns them in.
			saved.transitions = saved.transitions.OrderBy(t => System.Array.FindIndex(triggers, x => x.type == t.triggers[0].type)).ToList();
			Assert.Equal(text, Text(saved));
		}
	}
}
