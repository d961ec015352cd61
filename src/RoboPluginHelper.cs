using UnityEngine;

/// <summary>
/// Keeps the plugin helper object alive across scene loads and out of view.
/// </summary>
public class RoboPluginHelper : MonoBehaviour
{
	void Start()
	{
		DontDestroyOnLoad(this);
		// hide in hierarchy just to keep it from cluttering it up
		gameObject.hideFlags = HideFlags.HideInHierarchy;	
	}
}
