/// <summary>
/// Kinds of robot modules. Scenes store the value as an int, so the order must not change.
/// </summary>
public enum ModuleType {
	Unknown = 0,
	Motor,
	Servo,
	LedRgb,
	LedMatrix,
	Ir,
	Camera,
	Button,
	Lightsensor,
	Meteo,
	Ultrasonic,
	Motion,
	Accelerometer,
	Linetracker
}
