/*
 * Keeps one state record for a hardware state machine, with an id chosen at construction as the
 * lowest value not held by any StatePlugin's service. Each property setter stores a value only
 * when it differs from the current one and then raises the changed flag. Send serialises the
 * fields into a byte record in a fixed order and lowers the flag, while Clear resets the fields
 * and raises it again. The record has no length prefixes, so its size follows the array lengths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

/// <summary>
/// StateService encapsulates mechanism for exchanging state protocol data with hardware state
/// </summary>
public class StateService
{
	/// <summary>
	/// Condition which is used for button triggers and comparison
	/// </summary>
	public enum ButtonTriggerCondition
	{
		/// <summary>
		/// Implicit numbering runs from No = 0 to Click3 = 5, so reordering members changes their
		/// byte values.
		/// </summary>
		No = 0,
		Push,
		Release,
		Click1,
		Click2,
		Click3
	}

	/// <summary>
	/// Condition used for comparison in sound and distance triggers
	/// </summary>
	public enum TriggerComparison
	{
		/// <summary>
		/// Numbering runs from NotEqual = 0 to Less = 5; inserting or reordering members shifts
		/// every later value.
		/// </summary>
		NotEqual = 0,
		More,
		MoreOrEqual,
		Equal,
		LessOrEqual,
		Less
	}

	// Timer info
	public struct TimerInfo
	{
		public uint milliseconds;
		public byte transition;
	}

	// Clock info
	public struct ClockInfo
	{
		public byte hours;
		public byte minutes;
		public byte transition;
	}

	// Mic info
	public struct MicrophoneInfo
	{
		public byte comparison;
		public byte level;
		public byte transition;
	}

	// Ultrasonic info
	public struct UltrasonicInfo
	{
		public byte comparison;
		public byte distance;
		public byte transition;
	}

	// Button info
	public struct ButtonInfo
	{
		public byte condition;
		public byte transition;
	}

	// Motor configuration and settings
	public struct MotorInfo
	{
		public byte speed;
		public byte distance;
	}

	// Servo configuration and settings
	public struct ServoInfo
	{
		public byte speed;
		/// <summary>
		/// Signed, unlike the other motor and servo fields, but still written as one byte.
		/// </summary>
		public SByte position;
	}

	// LED configuration and settings
	public struct LedInfo
	{
		public byte red;
		public byte green;
		public byte blue;
		public byte mode;
		public byte blinks;
	}

	/// <summary>
	/// Fixed for the life of the instance: set once by the constructor and written first in each
	/// record.
	/// </summary>
	byte id;
	byte transition;
	byte transitionInLoop;
	byte loopCount;
	/// <summary>
	/// Default sizes are five action bytes, two motors, one servo, one LED and eight matrix bytes;
	/// Send writes as many entries as these arrays hold.
	/// </summary>
	byte[] actions = new byte[5];
	MotorInfo[] motors = new MotorInfo[2];
	ServoInfo[] servos = new ServoInfo[1];
	LedInfo[] leds = new LedInfo[1];
	byte[] ledMatrix = new byte[8];

	byte soundToPlay;
	byte irToPlay;
	byte lightTransition;
	byte lightValue;
	byte temperatureTransition;
	byte temperatureValue;
	byte irTransition;
	byte irToScan;
	byte motionTransition;
	byte motionValue;
	byte pickUpTransition;
	byte putDownTransition;

	TimerInfo timer;
	ClockInfo clock;
	MicrophoneInfo microphone;
	UltrasonicInfo ultrasonic;
	ButtonInfo button;

	/// <summary>
	/// Starts true so a new instance counts as pending before its first Send.
	/// </summary>
	bool changed = true;

    /// <summary>
    /// While constructing the state machine takes the first free id and sets it. It's bother to have additional behaviors for binding to the specific service
    /// </summary>
	public StateService()
	{
		// Chosen once, from the services already held by StatePlugin components in the scene.
		this.id = StateService.FindFreeId();
	}

	public byte Id
	{
		get { return this.id; }
	}

	public byte Transition
	{
		set { 
			// Same pattern as every scalar setter here: assigning the current value leaves changed
			// untouched.
			if (this.transition != value)
			{
				this.transition = value;
				this.changed = true;
			}
		}
	}

	public byte TransitionInLoop
	{
		set
		{
			if (this.transitionInLoop != value)
			{
				this.transitionInLoop = value;
				this.changed = true;
			}
		}
	}

	public byte LoopCount
	{
		set
		{
			if (this.loopCount != value)
			{
				this.loopCount = value;
				this.changed = true;
			}
		}
	}

	public byte[] Actions
	{
		// Returns the live array, so editing it in place bypasses the change check and does not
		// set changed.
		get { return this.actions; }
		set
		{
			// SequenceEqual compares element by element, so an equal array does not set changed,
			// and a null value makes it throw ArgumentNullException; the caller's array is then
			// kept by reference, not copied.
			if (!this.actions.SequenceEqual(value))
			{
				this.actions = value;
				this.changed = true;
			}
		}
	}

	public MotorInfo[] Motors
	{
		get { return this.motors; }
		set
		{
			// MotorInfo holds only value fields, so default equality compares speed and distance
			// of each entry.
			if (!this.motors.SequenceEqual(value))
			{
				this.motors = value;
				this.changed = true;
			}
		}
	}

	public ServoInfo[] Servos
	{
		get { return this.servos; }
		set
		{
			if (!this.servos.SequenceEqual(value))
			{
				this.servos = value;
				this.changed = true;
			}
		}
	}

	public LedInfo[] Leds
	{
		get { return this.leds; }
		set
		{
			if (!this.leds.SequenceEqual(value))
			{
				this.leds = value;
				this.changed = true;
			}
		}
	}

	public byte[] LedMatrix
	{
		set
		{
			if (!this.ledMatrix.SequenceEqual(value))
			{
				this.ledMatrix = value;
				this.changed = true;
			}
		}
	}

	public byte SoundToPlay
	{
		set
		{
			if (this.soundToPlay != value)
			{
				this.soundToPlay = value;
				this.changed = true;
			}
		}
	}

	public byte IrToPlay
	{
		set
		{
			if (this.irToPlay != value)
			{
				this.irToPlay = value;
				this.changed = true;
			}
		}
	}

	public byte LightTransition
	{
		set
		{
			if (this.lightTransition != value)
			{
				this.lightTransition = value;
				this.changed = true;
			}
		}
	}

	public byte LightValue
	{
		set
		{
			if (this.lightValue != value)
			{
				this.lightValue = value;
				this.changed = true;
			}
		}
	}

	public byte TemperatureTransition
	{
		set
		{
			if (this.temperatureTransition != value)
			{
				this.temperatureTransition = value;
				this.changed = true;
			}
		}
	}

	public byte TemperatureValue
	{
		set
		{
			if (this.temperatureValue != value)
			{
				this.temperatureValue = value;
				this.changed = true;
			}
		}
	}

	public byte IrTransition
	{
		set
		{
			if (this.irTransition != value)
			{
				this.irTransition = value;
				this.changed = true;
			}
		}
	}

	public byte IrToScan
	{
		set
		{
			if (this.irToScan != value)
			{
				this.irToScan = value;
				this.changed = true;
			}
		}
	}

	public byte MotionTransition
	{
		set
		{
			if (this.motionTransition != value)
			{
				this.motionTransition = value;
				this.changed = true;
			}
		}
	}

	public byte MotionValue
	{
		set
		{
			if (this.motionValue != value)
			{
				this.motionValue = value;
				this.changed = true;
			}
		}
	}

	public byte PickUpTransition
	{
		set
		{
			if (this.pickUpTransition != value)
			{
				this.pickUpTransition = value;
				this.changed = true;
			}
		}
	}

	public byte PutDownTransition
	{
		set
		{
			if (this.putDownTransition != value)
			{
				this.putDownTransition = value;
				this.changed = true;
			}
		}
	}

	public TimerInfo Timer
	{
		set
		{
			// ValueType.Equals compares the struct field by field, so the flag rises only when
			// some field differs.
			if (!this.timer.Equals(value))
			{
				this.timer = value;
				this.changed = true;
			}
		}
	}

	public ClockInfo Clock
	{
		set
		{
			if (!this.clock.Equals(value))
			{
				this.clock = value;
				this.changed = true;
			}
		}
	}

	public MicrophoneInfo Microphone
	{
		set
		{
			if (!this.microphone.Equals(value))
			{
				this.microphone = value;
				this.changed = true;
			}
		}
	}

	public UltrasonicInfo Ultrasonic
	{
		set
		{
			if (!this.ultrasonic.Equals(value))
			{
				this.ultrasonic = value;
				this.changed = true;
			}
		}
	}

	public ButtonInfo Button
	{
		set
		{
			if (!this.button.Equals(value))
			{
				this.button = value;
				this.changed = true;
			}
		}
	}

    /// <summary>
    /// Getter for checking the change status - for preventing set requests while passive.
    /// </summary>
    /// <value><c>true</c> if changed; otherwise, <c>false</c>.</value>
	public bool Changed
	{
		// True after any differing set or a Clear, false after Send completes.
		get { return this.changed; }
	}

    /// <summary>
    /// Finds the free identifier (to register it on hardware).
    /// </summary>
    /// <returns>The free identifier.</returns>
	private static byte FindFreeId()
	{
		// The search starts at 1; plugins without a service map to 0, which therefore never blocks
		// an id.
		byte id = 1;

		StatePlugin[] plugins = GameObject.FindObjectsOfType<StatePlugin>();
		if (plugins != null)
		{
			// Example: existing ids 1, 2 and 4 give 3, the first gap; with no plugins found the
			// result is 1.
			IEnumerable<byte> ids = plugins.Select(p => p.Service != null ? p.Service.Id : (byte)0);
			while (ids.Contains(id)) id++;
		}
		return id;
	}

    /// <summary>
    /// Clears all the control fields with default values.
    /// </summary>
	public void Clear()
	{
		this.transition = 0;
		this.transitionInLoop = 0;
		this.loopCount = 0;
		// 5 action bytes, as at construction, so Send writes a record of the same length.
		this.actions = new byte[5];
		this.motors = new MotorInfo[2];
		this.servos = new ServoInfo[1];
		this.leds = new LedInfo[1];
		this.ledMatrix = new byte[8];

		this.soundToPlay = 0;
		this.irToPlay = 0;
		this.lightTransition = 0;
		this.lightValue = 0;
		this.temperatureTransition = 0;
		this.temperatureValue = 0;
		this.irTransition = 0;
		this.irToScan = 0;
		this.motionTransition = 0;
		this.motionValue = 0;
		this.pickUpTransition = 0;
		this.putDownTransition = 0;

		this.timer = new TimerInfo();
		this.clock = new ClockInfo();
		this.microphone = new MicrophoneInfo();
		this.ultrasonic = new UltrasonicInfo();
		this.button = new ButtonInfo();
		// Raising the flag makes the reset state pending like any other change.
		this.changed = true;
	}

    /// <summary>
    /// Sends data to remote hardware
    /// </summary>
	public void Send()
	{
		// Disposing the BinaryWriter at the end of the using block also closes this stream.
		MemoryStream ms = new MemoryStream();
		using (BinaryWriter bw = new BinaryWriter(ms))
		{
			// With default array sizes the record is 39 bytes: 4 header bytes, 5 actions, 4 motor,
			// 2 servo and 5 LED bytes, then 19 bytes of sound, timer, clock, sensor and button
			// fields.
			bw.Write(id);
			bw.Write(transition);
			bw.Write(transitionInLoop);
			bw.Write(loopCount);
			// Writes the raw bytes with no length prefix, so a reader must already know the action
			// count.
			bw.Write(actions);

			// Two bytes per motor, speed then distance, in array order.
			foreach (MotorInfo motor in motors)
			{
				bw.Write(motor.speed);
				bw.Write(motor.distance);
			}

			foreach (ServoInfo servo in servos)
			{
				bw.Write(servo.speed);
				bw.Write(servo.position);
			}

			// Five bytes per LED: red, green, blue, then mode and blink count.
			foreach (LedInfo led in leds)
			{
				bw.Write(led.red);
				bw.Write(led.green);
				bw.Write(led.blue);
				bw.Write(led.mode);
				bw.Write(led.blinks);
			}

			bw.Write(soundToPlay);
			// BinaryWriter writes this uint as four little-endian bytes, the only multi-byte value
			// in the record.
			bw.Write(timer.milliseconds);
			bw.Write(timer.transition);
			bw.Write(clock.hours);
			bw.Write(clock.minutes);
			bw.Write(clock.transition);
			bw.Write(microphone.comparison);
			bw.Write(microphone.level);
			bw.Write(microphone.transition);
			bw.Write(ultrasonic.comparison);
			bw.Write(ultrasonic.distance);
			bw.Write(ultrasonic.transition);
			bw.Write(pickUpTransition);
			bw.Write(putDownTransition);
			bw.Write(button.condition);
			bw.Write(button.transition);
		}

		// Cleared only after the whole record is built, so an exception while writing leaves the
		// state pending.
		this.changed = false;
	}
}
