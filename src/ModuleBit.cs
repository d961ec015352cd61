/// <summary>
/// The module bits of RoboInterface.configInt (config byte * 8 + bit).
/// </summary>
[System.Flags]
public enum ModuleBit : long {
	/// <summary>
	/// Module.BitmaskForType shifts a type's first bit by the index, so each type's bits must stay
	/// consecutive: Motor3 is Motor1 &lt;&lt; 2.
	/// </summary>
	Motor1 = 1L << 0,
	Motor2 = 1L << 1,
	Motor3 = 1L << 2,
	Motor4 = 1L << 3,
	Servo1 = 1L << 4,
	Servo2 = 1L << 5,
	Led1 = 1L << 6,
	Led2 = 1L << 7,
	Screen = 1L << 8,
	Ir = 1L << 9,
	Camera = 1L << 10,
	Button1 = 1L << 11,
	Button2 = 1L << 12,
	Lightsensor = 1L << 13,
	Meteo = 1L << 14,
	/// <summary>
	/// No module uses bit 15; bit 16 is config byte 2, bit 0 (16 / 8 = 2, 16 % 8 = 0).
	/// </summary>
	Ultrasonic = 1L << 16,
	Motion = 1L << 17,
	Accelerometer1 = 1L << 18,
	Accelerometer2 = 1L << 19,
	Linetracker = 1L << 20
}
