/*
 * Edits a sound-level trigger: a slider sets a threshold in decibels and a button toggles between
 * more-than and less-than. Every half second Update requests the sound level for the trigger's
 * element, and SoundChanged draws it as a bar. Both the live bar and the threshold bar are
 * normalized by the slider's own minimum and maximum, so they share one scale.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SoundTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Image indicator;

	public Image current;

	public Text value;

	public Text condition;

	private float cooldown;

	private void Start()
	{
		RoboInterface.SoundLevelEvent += SoundChanged;
	}

	private void OnDestroy()
	{
		RoboInterface.SoundLevelEvent -= SoundChanged;
	}

	private new void Update()
	{
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			RoboInterface.RequestSoundLevel(holder.trigger.elementNumber);
			cooldown = 0.5f;
		}
	}

	private void SoundChanged(byte value, int index)
	{
		// For example, with a slider range of 40..120, a reading of 80 fills (80 - 40) / 80 = 0.5.
		current.fillAmount = (value - slider.minValue) / (slider.maxValue - slider.minValue);
	}

	public void UpdateIndicator(RoboSlider slider)
	{
		int level = Mathf.RoundToInt(slider.value);
		// With More the bar fills the part above the threshold and with Less the part below it.
		indicator.fillAmount = ((((SoundTriggerDataHolder)holder).comparison != Trigger.Comparison.Less) ? (1f - slider.normalizedValue) : slider.normalizedValue);
		value.text = level + " db";
		((SoundTriggerDataHolder)holder).value = level;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((SoundTriggerDataHolder)holder).value;
			RefreshCondition();
		}
	}

	public void ConditionChanged()
	{
		((SoundTriggerDataHolder)holder).comparison = (((SoundTriggerDataHolder)holder).comparison == Trigger.Comparison.More) ? Trigger.Comparison.Less : Trigger.Comparison.More;
		RefreshCondition();
	}

	private void RefreshCondition()
	{
		if (((SoundTriggerDataHolder)holder).comparison == Trigger.Comparison.More)
		{
			condition.text = ">";
			indicator.fillOrigin = 1;
			// The stored level is normalized the same way as the live reading, then inverted for
			// More because the fill starts from the right.
			indicator.fillAmount = 1f - ((((SoundTriggerDataHolder)holder).value - slider.minValue) / (slider.maxValue - slider.minValue));
		}
		else
		{
			condition.text = "<";
			indicator.fillOrigin = 0;
			indicator.fillAmount = (((SoundTriggerDataHolder)holder).value - slider.minValue) / (slider.maxValue - slider.minValue);
		}
	}
}
