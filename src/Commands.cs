/// <summary>
/// The command bytes of the robot link. Every frame starts with one of these values, followed by
/// the body length and the body. All three enums share that one byte, so no value repeats across
/// them: RoboCommand uses 0x01-0x32, RoboGui 0x40-0x4C and Robo_1_1_Command 0x80-0x90.
/// </summary>
public static class Commands
{
	/// <summary>
	/// Requests, settings and the robot's reports.
	/// </summary>
	public enum RoboCommand : byte
	{
		// Reports (robot to app).
		ROBO_CONFIG = 0x01,
		FIRMWARE_UPDATE = 0x02,
		GET_TIME = 0x03,
		FIRMWARE_VERSION = 0x04,
		DOWNLOAD_PROGRESS = 0x05,
		WIFI_STATUS = 0x06,
		GET_WIFI_INFO = 0x07,
		WIFI_STATUS_STRING = 0x08,
		SOUNDS = 0x09,
		USERSOUNDS = 0x0A,
		IRS = 0x0B,
		IR_RECORDED = 0x0C,
		LIGHT_LEVEL = 0x0D,
		SOUND_LEVEL = 0x0E,
		TEMP_LEVEL = 0x0F,
		MOTION_DETECTOR = 0x10,
		ULTRASONIC = 0x11,
		BATTERY = 0x12,
		BUTTON = 0x13,
		LINETRACKER = 0x14,
		ACCELERATION = 0x15,
		BATTERYALERT = 0x16,
		ACTION_RESPONSE = 0x17,

		// Both directions.
		PROGRAM_START = 0x18,
		CURRENT_STATE = 0x19,
		MODULE_UPDATE = 0x1A,
		LONGSENSORMODE = 0x1B,

		// Requests and settings (app to robot).
		CONFIG_REQUEST = 0x1C,
		FIRMWARE_VERSION_REQUEST = 0x1D,
		BATTERY_REQUEST = 0x1E,
		SOUNDS_REQUEST = 0x1F,
		DELETE_SOUND = 0x20,
		USERSOUNDS_REQUEST = 0x21,
		PLAY_USERSOUND = 0x22,
		IRS_REQUEST = 0x23,
		IR = 0x24,
		DELETE_IR = 0x25,
		IR_RECORD = 0x26,
		LIGHT_REQUEST = 0x27,
		SOUND_REQUEST = 0x28,
		MOTION_REQUEST = 0x29,
		ULTRASONIC_REQUEST = 0x2A,
		BUTTON_REQUEST = 0x2B,
		LINETRACKER_REQUEST = 0x2C,
		ACCELERATION_REQUEST = 0x2D,
		SET_MOTOR = 0x2E,
		SET_SERVO = 0x2F,
		SET_MATRIX = 0x30,
		SET_LED = 0x31,
		SOUND = 0x32,
	}

	/// <summary>
	/// Settings of the robot itself (app to robot).
	/// </summary>
	public enum RoboGui : byte
	{
		SET_TIME = 0x40,
		APPLICATION = 0x41,
		GET_WIFI_STATUS = 0x42,
		SET_WIFI = 0x43,
		SET_SSID = 0x44,
		SET_PASSWORD = 0x45,
		WIFI_ENABLE = 0x46,
		FILE_TRANSFER_START = 0x47,
		FILE_TRANSFER_CHUNK = 0x48,
		FIRMWARE_UPDATE = 0x49,
		MOUNT_USB = 0x4A,
		SET_ROBO_NAME = 0x4B,
		LONG_TEST = 0x4C,
	}

	/// <summary>
	/// Program actions and triggers (app to robot). Body byte 0 is the action id, except for
	/// LED_SCREEN_TEXT2; the robot answers with RoboCommand.ACTION_RESPONSE.
	/// </summary>
	public enum Robo_1_1_Command : byte
	{
		MOTOR = 0x80,
		DRIVE = 0x81,
		SERVO = 0x82,
		LED = 0x83,
		LED_SCREEN = 0x84,
		SOUND = 0x85,
		RECORDED_SOUND = 0x86,
		LED_SCREEN_TEXT1 = 0x87,
		LED_SCREEN_TEXT2 = 0x88,
		LINETRACKER = 0x89,
		T_PROXIMITY = 0x8A,
		T_BUTTON = 0x8B,
		T_LIGHT = 0x8C,
		T_MOTION = 0x8D,
		T_SOUND = 0x8E,
		T_LINETRACKER = 0x8F,
		T_ACCELEROMETER = 0x90,
	}
}
