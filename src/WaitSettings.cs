/*
 * Edits a wait time with a slider. The value is rounded, filled into the indicator, shown as
 * seconds or ∞ above 60, and written to the WaitDataHolder. Setting holder loads the slider from
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaitSettings : SettingsCode
{
	public RoboSlider slider;
	public Image indicator;
	public Text value;

	public void UpdateIndicator(RoboSlider slider)
	{
		int intValue = Mathf.RoundToInt(slider.value);
		indicator.fillAmount = slider.normalizedValue;
		value.text = intValue <= 60 ? intValue + " sec" : "∞";
		((WaitDataHolder)holder).time = intValue;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((WaitDataHolder)holder).time;
		}
	}
}
