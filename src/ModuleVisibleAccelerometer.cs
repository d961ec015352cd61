/*
 * Also hides any accelerometer with a nonzero index unless RoboInterface.Robo_2 is true.
 */
using UnityEngine;

public class ModuleVisibleAccelerometer : ModuleVisible{

	public override bool visible {
		get {	
			return base.visible && (index != 0 || RoboInterface.Robo_2);
		}
	}

}
