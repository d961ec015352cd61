/*
 * Edits a loop block's repeat count with one slider whose top step means endless.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoopSettings : SettingsCode
{
	
	public RoboSlider			slider;
	public Image				indicator;
	public Text					value;
	
	#region public methods
	
	public void UpdateIndicator(RoboSlider slider)
	{
		indicator.fillAmount = slider.normalizedValue;
		int value = Mathf.RoundToInt(slider.value);
		this.value.text = value < 11 ? "" + value : "∞";
		// Counts 1 to 10 are stored as they are and anything from 11 up as -1; the null check lets
		// the slider move before a holder is assigned.
		if (holder != null) ((LoopDataHolder)holder).count = value < 11 ? value : -1;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			// An endless count (-1) puts the slider at its upper end, the endless step.
			slider.value = ((LoopDataHolder)holder).count > 0 ? ((LoopDataHolder)holder).count : slider.maxValue;
		}
	}
	
	#endregion
}
