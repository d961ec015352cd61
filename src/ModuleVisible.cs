/*
 * Keeps its game object active only while every bit of its module mask is set in
 * RoboInterface.configInt, and rechecks on each configuration event. A zero requirement falls back
 * to the mask for the type and index.
 */
using UnityEngine;

public class ModuleVisible : MonoBehaviour {

	public long requirement = 0;
	public ModuleType type;
	public int index;

	void Awake() {
		RoboInterface.RoboConfigurationEvent += ConfigurationChanged;
		ConfigurationChanged(RoboInterface.config);
	}

	void OnDestroy() {
		RoboInterface.RoboConfigurationEvent -= ConfigurationChanged;
	}


	void ConfigurationChanged(byte[] config) {
		gameObject.SetActive(visible);
	}

	public virtual bool visible {
		get {
			long mask = requirement;
			if (mask == 0) {
				mask = Module.BitmaskForType(type, index);
			}
			return (RoboInterface.configInt & mask) == mask;
		}
	}

}
