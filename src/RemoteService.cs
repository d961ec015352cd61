using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// operates remote control services - values sent from the smartphone
/// </summary>
public class RemoteService
{
	#region incoming fields
	private byte motionDetected;
	private byte lightLevel;
	private byte soundLevel;
	private byte temperatureLevel;
	#endregion

	#region outgoing fields
	private SByte[] motors = new sbyte[6];
	private SByte[] servos = new SByte[2];
	private byte[][] matrices = new byte[][] { new byte[8], new byte[8], new byte[8], new byte[8], new byte[8], new byte[8], new byte[8], new byte[8] };
	private Color[] ledsColor = new Color[8];
	private bool[] ledsOn = new bool[8];
	private byte availableSounds = 0xFF;
	private byte availableIrs = 0xFF;
	#endregion

	#region control flags
	/// <summary>
	/// All slots start flagged so the first Send pushes every value, even the defaults.
	/// </summary>
	private bool[] motorsChanged = new bool[] { true, true, true, true, true, true };
	private bool[] servosChanged = new bool[] { true, true };
	public bool[] matricesChanged = new bool[] { true, true, true, true, true, true, true, true };
	public bool[] ledsChanged = new bool[] { true, true, true, true, true, true, true, true };
	#endregion

	/// <summary>
	/// Created in a static initializer, so construction happens once; the setters and Send have no
	/// locking.
	/// </summary>
	private static readonly RemoteService instance = new RemoteService();

	/// <summary>
	/// thread safe singleton, all requests and responses are made via singleton
	/// </summary>
	private RemoteService() 
	{

	}

	/// <summary>
	/// Setting the motor power. If the value was not changed for this "slot" it will not be set during the next Send() call
	/// </summary>
	/// <param name="index"></param>
	/// <param name="value"></param>
	public void SetMotor(int index, SByte value)
	{
		if (motors[index] != value)
		{
			motors[index] = value;
			motorsChanged[index] = true;
		}
	}

	/// <summary>
	/// Setting the servo position. If the value was not changed for this "slot" it will not be set during the next Send() call
	/// </summary>
	/// <param name="index"></param>
	/// <param name="value"></param>
	public void SetServo(int index, SByte value)
	{
		if (servos[index] != value)
		{
			servos[index] = value;
			servosChanged[index] = true;
		}
	}

	#region incoming properties

	/// <summary>
	/// Getting motion detection status (the value was set by server request)
	/// </summary>
	public byte MotionDetected
	{
		get { return motionDetected; }
	}

	/// <summary>
	/// Setting the values for the RGB Matrix. The value are sent only to changed slot.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="value"></param>
	public void SetMatrix(int index, byte[] value)
	{
		// A copy is stored, so later edits by the caller to its own array are seen as changes.
		if (!matrices[index].SequenceEqual(value))
		{
			matrices[index] = (byte[])value.Clone();
			matricesChanged[index] = true;
		}
	}

	/// <summary>
	/// Setting the led color. The value are sent only to changed slot.
	/// </summary>
	/// <param name="index"></param>
	/// <param name="value"></param>
	public void SetLedColor(int index, Color color)
	{
		if (ledsColor[index] != color)
		{
			ledsColor[index] = color;
			ledsChanged[index] = true;
		}
	}

	/// <summary>
	/// Turning the LED on and off
	/// </summary>
	/// <param name="index"></param>
	/// <param name="value"></param>
	public void SetLedOn(int index, bool on)
	{
		if (ledsOn[index] != on)
		{
			ledsOn[index] = on;
			ledsChanged[index] = true;
		}
	}

	/// <summary>
	/// Getting the available sound effects bitmask. 1 bit = 1 sound effect.
	/// </summary>
	public byte AvailableSounds
	{
		get
		{
			return availableSounds;
		}
	}

	/// <summary>
	/// Getting the available ir codes bitmask. 1 bit = 1 ir code.
	/// </summary>
	public byte AvailableIrs
	{
		get
		{
			return availableIrs;
		}
	}

	/// <summary>
	/// Get light level sensor detection data
	/// </summary>
	public byte LightLevel
	{
		get { return lightLevel; }
	}

	/// <summary>
	/// Get sound level sensor detection data
	/// </summary>
	public byte SoundLevel
	{
		get { return soundLevel; }
	}

	/// <summary>
	/// Get temperature sensor detection data
	/// </summary>
	public byte TemperatureLevel
	{
		get { return temperatureLevel; }
	}
	#endregion

	/// <summary>
	/// Method for clearing the incoming data
	/// </summary>
	public void Clear()
	{
		// Sizes here replace the arrays from the field initializers; ClearFlags sizes the motor
		// flags from this array so Send loops stay in range.
		motors = new sbyte[4];
		servos = new SByte[2];
        
		motionDetected = 0;

		matrices = new byte[][]{new byte[8], new byte[8], new byte[8], 
			new byte[8], new byte[8], new byte[8], new byte[8], new byte[8]};
		ledsColor = new Color[8];
		ledsOn = new bool[8];

		// After Clear the sound and IR masks read 0, unlike the 0xFF they start with.
		availableSounds = 0;
		availableIrs = 0;

		lightLevel = 0;
		soundLevel = 0;
		temperatureLevel = 0;

		ClearFlags();
	}

	/// <summary>
	/// Clears the control flags (changes order), so resets all the changes (except sensors). Since all the values are sent only if changed this may lead to the values remained not sent.
	/// </summary>
	public void ClearFlags()
	{
        // Sets every flag to true, so the next Send resends all outgoing values.
        this.motorsChanged = Enumerable.Repeat(true, motors.Length).ToArray();
        this.servosChanged = new bool[] { true, true };
        this.matricesChanged = new bool[] { true, true, true, true, true, true, true, true };
        this.ledsChanged = new bool[] { true, true, true, true, true, true, true, true };
	}

	/// <summary>
	/// Send all the changed values for actuators to the server
	/// </summary>
	public void Send()
	{
		for (int i = 0; i < motors.Length; i++)
		{
			if (motorsChanged[i])
			{
				RoboInterface.SetMotor(i, motors[i]);
				this.motorsChanged[i] = false;
			}
		}

		for (int i = 0; i < servos.Length; i++)
		{
			if (servosChanged[i])
			{
				RoboInterface.SetServo(i, servos[i]);
				this.servosChanged[i] = false;
			}
		}

		// Loops over the flag arrays, so they and the value arrays must keep the same length.
		for (int i = 0; i < matricesChanged.Length; i++)
		{
			if (matricesChanged[i])
			{
				RoboInterface.SetMatrix(matrices[i], i);
				this.matricesChanged[i] = false;
			}
		}

		for (int i = 0; i < ledsChanged.Length; i++)
		{
			if (ledsChanged[i])
			{
				byte[] color = new byte[3];
				// Channels in 0..1 map to 0..255; 0.5 rounds to 128.
				color[0] = (byte)Mathf.RoundToInt(ledsColor[i].r * 255);
				color[1] = (byte)Mathf.RoundToInt(ledsColor[i].g * 255);
				color[2] = (byte)Mathf.RoundToInt(ledsColor[i].b * 255);
				// On/off goes as 1 or 0 beside the color, so switching an LED off still sends its
				// color.
				RoboInterface.SetLed(i, (byte)(ledsOn[i] ? 1 : 0), color);
				this.ledsChanged[i] = false;
			}
		}
	}

	/// <summary>
	/// Singleton instance
	/// </summary>
	public static RemoteService Instance
	{
		get { return instance; }
	}
}
