/*
 * Shows the line tracker only when the base mask check passes and at least two motor modules are
 * available.
 */
using UnityEngine;

public class ModuleVisibleLinetracker : ModuleVisible{

	public override bool visible {
		get {	
			return base.visible && Module.NumberAvailableModulesForType(ModuleType.Motor) >= 2;
		}
	}

}
