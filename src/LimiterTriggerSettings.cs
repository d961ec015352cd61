/*
 * Edits how many times a trigger may fire. The slider's rounded value is stored as the limit and
 * shown, for example, as "3 times", and the holder setter loads the stored limit back into the
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimiterTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Image indicator;

	public Text value;

	public void UpdateIndicator(RoboSlider slider)
	{
		int limit = Mathf.RoundToInt(slider.value);
		indicator.fillAmount = slider.normalizedValue;
		value.text = limit + " times";
		((LimiterTriggerDataHolder)holder).limit = limit;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((LimiterTriggerDataHolder)holder).limit;
		}
	}
}
