/// <summary>
/// Maps module types to their bits in RoboInterface.configInt; a module is present when all its
/// bits are set.
/// </summary>
public static class Module {

	/// <summary>
	/// The bit of the module of this type with this index; 0 for Unknown or an index out of range.
	/// </summary>
	public static long BitmaskForType(ModuleType type, int index = 0) {
		if (index < 0 || index >= NumberForType(type)) {
			return 0;
		}
		return (long)FirstBit(type) << index;
	}

	/// <summary>
	/// How many modules of this type the robot can hold.
	/// </summary>
	public static int NumberForType(ModuleType type) {
		switch (type) {
			case ModuleType.Motor:
				return 4;
			case ModuleType.Servo:
			case ModuleType.LedRgb:
			case ModuleType.Button:
			case ModuleType.Accelerometer:
				return 2;
			case ModuleType.Unknown:
				return 0;
			default:
				return 1;
		}
	}

	public static bool ModuleAvailable(ModuleType type, int index) {
		long mask = BitmaskForType(type, index);
		return (RoboInterface.configInt & mask) == mask;
	}

	public static int NumberAvailableModulesForType(ModuleType type) {
		int count = 0;
		for (int i = 0; i < NumberForType(type); i++) {
			if (ModuleAvailable(type, i)) {
				count++;
			}
		}
		return count;
	}

	// The bit of index 0; the other indices follow it.
	static ModuleBit FirstBit(ModuleType type) {
		switch (type) {
			case ModuleType.Motor:
				return ModuleBit.Motor1;
			case ModuleType.Servo:
				return ModuleBit.Servo1;
			case ModuleType.LedRgb:
				return ModuleBit.Led1;
			case ModuleType.LedMatrix:
				return ModuleBit.Screen;
			case ModuleType.Ir:
				return ModuleBit.Ir;
			case ModuleType.Camera:
				return ModuleBit.Camera;
			case ModuleType.Button:
				return ModuleBit.Button1;
			case ModuleType.Lightsensor:
				return ModuleBit.Lightsensor;
			case ModuleType.Meteo:
				return ModuleBit.Meteo;
			case ModuleType.Ultrasonic:
				return ModuleBit.Ultrasonic;
			case ModuleType.Motion:
				return ModuleBit.Motion;
			case ModuleType.Accelerometer:
				return ModuleBit.Accelerometer1;
			case ModuleType.Linetracker:
				return ModuleBit.Linetracker;
			default:
				return 0;
		}
	}
}
