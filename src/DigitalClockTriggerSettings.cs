/*
 * Edits a clock trigger with two snapping scroll lists whose item index runs opposite to the
 * value. Item 0 is hour 23 or minute 59, so 23 - index and 59 - index convert in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class DigitalClockTriggerSettings : SettingsCode
{
	public Text labelPrefab;

	public ScrollSnap hoursScroll;

	public ScrollSnap minutesScroll;

	private void Start()
	{
	}

	public void HoursChanged(int value)
	{
		((ClockTriggerDataHolder)holder).hours = 23 - value;
	}

	public void MinutesChanged(int value)
	{
		((ClockTriggerDataHolder)holder).minutes = 59 - value;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			hoursScroll.SetTarget(23 - ((ClockTriggerDataHolder)holder).hours);
			minutesScroll.SetTarget(59 - ((ClockTriggerDataHolder)holder).minutes);
		}
	}
}
