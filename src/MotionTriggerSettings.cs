/*
 * Edits a motion trigger with a motion/no-motion toggle pair. MotionChanged stores the motion
 * toggle's state and shows each label from its own toggle, and the holder setter restores both
 * toggles from the stored flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class MotionTriggerSettings : SettingsCode
{
	public Toggle motion;

	public Toggle noMotion;

	public GameObject motionLabel;

	public GameObject noMotionLabel;

	public void MotionChanged()
	{
		((MotionTriggerDataHolder)holder).motion = motion.isOn;
		motionLabel.SetActive(motion.isOn);
		noMotionLabel.SetActive(noMotion.isOn);
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			motion.isOn = ((MotionTriggerDataHolder)holder).motion;
			noMotion.isOn = !((MotionTriggerDataHolder)holder).motion;
		}
	}
}
