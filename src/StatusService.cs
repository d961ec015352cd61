/*
 * Singleton that holds robot status fields and derives component counts from a three-byte
 * configuration bitmask, each count being the number of set bits in a fixed window of one byte.
 */
using UnityEngine;

public class StatusService
{
	private static readonly StatusService instance = new StatusService();

	ushort roboId;
	byte batteryCapacity;
	ushort batteryVoltage;
	byte batteryStatus;
	byte chargerType;
	byte runStop;

	byte currentState;
	byte appType;
	byte updateMode;
	byte wifiConnectionState;
	byte wifiNeeded;
	byte wifiConnectionCommand;

	byte wifiPasswordType;

	/// <summary>
	/// Starts with every bit set, so each count initially equals its window width, for example four
	/// motors and two servos.
	/// </summary>
	byte[] roboConfiguration = new byte[] { 0xFF, 0xFF, 0xFF };

	byte[] wifiName1 = new byte[20];
	byte[] wifiName2 = new byte[20];
	byte[] wifiPassword1 = new byte[20];
	byte[] wifiPassword2 = new byte[20];

	private StatusService()
	{
	}

	public static StatusService Instance
	{
		get { return instance; }
	}

	public void Clear()
	{

	}

	/// <summary>
	/// Counts set bits from startBit through startBit + maxBits - 1 of one byte; for byte 0 equal
	/// to 0x35, bits 0-3 give 2 motors and bits 4-5 give 2 servos.
	/// </summary>
	private int GetCount(int startByte, int startBit, int maxBits)
	{
		int count = 0;
		for (int bit = 0; bit < maxBits; bit++)
		{
			if ((roboConfiguration[startByte] & (0x0001 << (bit + startBit))) != 0)
				count++;
		}
		return count;
	}

	public int GetMotorCount()
	{
		return GetCount(0, 0, 4);
	}

	public int GetServoCount()
	{
		return GetCount(0, 4, 2);
	}

	public int GetLedCount()
	{
		return GetCount(0, 6, 2);
	}

	public int GetMatrixCount()
	{
		return GetCount(1, 0, 1);
	}

	public int GetIrCount()
	{
		return GetCount(1, 1, 1);
	}

	public int GetCameraCount()
	{
		return GetCount(1, 2, 1);
	}

	public int GetButtonCount()
	{
		return GetCount(1, 3, 2);
	}

	public int GetLightCount()
	{
		return GetCount(1, 5, 1);
	}

	public int GetTemperatureCount()
	{
		return GetCount(1, 6, 1);
	}

	public int GetMotionCount()
	{
		return GetCount(2, 0, 1);
	}
}
