using UnityEngine;
using UnityEngine.UI;

public class SoundSettings : SettingsCode
{
	
	#region public methods

	public void PreviewSound ()
	{
		// Sound blocks preview by element index alone; this panel has no fields of its own. The
		// robot numbers sounds from 1.
		RoboInterface.PlaySound(elementIndex + 1);
	}

	#endregion
}
