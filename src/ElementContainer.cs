using UnityEngine;

/// <summary>
/// List of robot elements (sounds, IR signals): shows the creator of each element the robot has.
/// </summary>
public class ElementContainer : MonoBehaviour
{
	/// <summary>
	/// Bit elementIndex of available (byte index / 8, bit index % 8) shows or hides each creator.
	/// </summary>
	public virtual void RefreshElements(byte[] available)
	{
		foreach (ObjectCreator creator in GetComponentsInChildren<ObjectCreator>(true))
		{
			int index = creator.elementIndex;
			creator.gameObject.SetActive(index / 8 < available.Length && available.CheckBit(index / 8, index % 8));
		}
	}

	public virtual void ElementRemoved(ObjectCreator creator)
	{
	}
}
