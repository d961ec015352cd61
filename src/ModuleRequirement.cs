using UnityEngine;

/// <summary>
/// The module bits a block needs on the robot; blocks of one container must not share bits.
/// </summary>
public class ModuleRequirement : MonoBehaviour {

	[EnumFlag("ModuleBit")]
	public long requirement = 0;

	/// <summary>
	/// Without a requirement, a container holds one block per non-empty tag.
	/// </summary>
	public new string tag = "";

	/// <summary>
	/// True while every required bit is present in the robot configuration; 0 always passes.
	/// </summary>
	public bool Meet {
		get {
			return (RoboInterface.configInt & requirement) == requirement;
		}
	}
}
