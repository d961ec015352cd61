/*
 * Edits an obstacle trigger: a slider sets a distance threshold in centimeters and a button
 * toggles between more-than and less-than. Every half second Update requests an ultrasonic reading
 * for the trigger's element, and ProximityChanged draws it as a bar. The threshold bar fills from
 * the right for More and from the left for Less.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ObstacleTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Image indicator;

	public Image current;

	public Text value;

	public Text condition;

	private float cooldown;

	private void Start()
	{
		RoboInterface.ProximityEvent += ProximityChanged;
	}

	private void OnDestroy()
	{
		RoboInterface.ProximityEvent -= ProximityChanged;
	}

	private new void Update()
	{
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			RoboInterface.RequestUltrasonic(holder.trigger.elementNumber);
			cooldown = 0.5f;
		}
	}

	private void ProximityChanged(uint value, int index)
	{
		// Readings are scaled so that 150 fills the bar completely; for example 75 fills half of
		// it.
		current.fillAmount = value / 150f;
	}

	public void UpdateIndicator(RoboSlider slider)
	{
		int distance = Mathf.RoundToInt(slider.value);
		// With More the bar fills the part above the threshold; for example a slider at 0.3 fills
		// 0.7.
		indicator.fillAmount = ((((ObstacleTriggerDataHolder)holder).comparison != Trigger.Comparison.Less) ? (1f - slider.normalizedValue) : slider.normalizedValue);
		value.text = distance + " cm";
		((ObstacleTriggerDataHolder)holder).value = distance;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((ObstacleTriggerDataHolder)holder).value;
			RefreshCondition();
		}
	}

	public void ConditionChanged()
	{
		((ObstacleTriggerDataHolder)holder).comparison = (((ObstacleTriggerDataHolder)holder).comparison == Trigger.Comparison.More) ? Trigger.Comparison.Less : Trigger.Comparison.More;
		RefreshCondition();
	}

	private void RefreshCondition()
	{
		if (((ObstacleTriggerDataHolder)holder).comparison == Trigger.Comparison.More)
		{
			condition.text = ">";
			indicator.fillOrigin = 1;
			// The fill uses the stored centimeters over 150, the same scale as the live reading
			// bar.
			indicator.fillAmount = 1f - ((ObstacleTriggerDataHolder)holder).value / 150f;
		}
		else
		{
			condition.text = "<";
			indicator.fillOrigin = 0;
			indicator.fillAmount = ((ObstacleTriggerDataHolder)holder).value / 150f;
		}
	}
}
