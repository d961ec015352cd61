/*
 * Edits a light-level trigger: a slider sets a threshold percentage and a button toggles between
 * more-than and less-than. Every half second Update requests the light level for the trigger's
 * element, and LightChanged draws the reading as a bar. The threshold bar fills from the right for
 * More and from the left for Less, covering the side of the threshold the comparison selects.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LightTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Image indicator;

	public Image current;

	public Text value;

	public Text condition;

	private float cooldown;

	private void Start()
	{
		RoboInterface.LightLevelEvent += LightChanged;
	}

	private void OnDestroy()
	{
		RoboInterface.LightLevelEvent -= LightChanged;
	}

	private new void Update()
	{
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			RoboInterface.RequestLightLevel(holder.trigger.elementNumber);
			cooldown = 0.5f;
		}
	}

	private void LightChanged(ushort value, int index)
	{
		// tanh squashes the raw reading into 0..1; for example 3000 gives tanh(0.9), about 0.72.
		current.fillAmount = (float)Math.Tanh(value * 0.0003);
	}

	public void UpdateIndicator(RoboSlider slider)
	{
		// The slider holds a fraction, so 0.42 stores and shows 42%.
		int percent = Mathf.RoundToInt(slider.value * 100f);
		indicator.fillAmount = ((((LightTriggerDataHolder)holder).comparison != Trigger.Comparison.Less) ? (1f - slider.normalizedValue) : slider.normalizedValue);
		value.text = percent + "%";
		((LightTriggerDataHolder)holder).value = percent;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((LightTriggerDataHolder)holder).value / 100f;
			RefreshCondition();
		}
	}

	public void ConditionChanged()
	{
		((LightTriggerDataHolder)holder).comparison = (((LightTriggerDataHolder)holder).comparison == Trigger.Comparison.More) ? Trigger.Comparison.Less : Trigger.Comparison.More;
		RefreshCondition();
	}

	private void RefreshCondition()
	{
		if (((LightTriggerDataHolder)holder).comparison == Trigger.Comparison.More)
		{
			condition.text = ">";
			indicator.fillOrigin = 1;
			indicator.fillAmount = 1f - ((LightTriggerDataHolder)holder).value / 100f;
		}
		else
		{
			condition.text = "<";
			indicator.fillOrigin = 0;
			indicator.fillAmount = ((LightTriggerDataHolder)holder).value / 100f;
		}
	}
}
