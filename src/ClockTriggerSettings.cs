/*
 * Edits a clock trigger's time of day as minutes since midnight. The time is shown with two hands,
 * an hh:mm text and a scrolling strip of lines, and dragging the gear moves it. Each change is
 * written back as hours and minutes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClockTriggerSettings : SettingsCode
{
	public RectTransform minuteArrow;

	public RectTransform hourArrow;

	public Text time;

	public RectTransform lines;

	private float minutes_;

	public float minutes
	{
		get
		{
			return minutes_;
		}
		set
		{
			// Repeat wraps the value into 0..1440, so dragging past midnight continues; for
			// example -30 becomes 1410 and shows 23:30.
			minutes_ = Mathf.Repeat(value, 1440f);
			int hour = Mathf.FloorToInt(minutes_ / 60f);
			int minute = Mathf.FloorToInt(minutes_) % 60;
			// 1410 minutes is 23.5 hours, which is 11.5 on the twelve-hour dial, so the hour hand
			// sits at -345 degrees.
			hourArrow.localEulerAngles = new Vector3(0f, 0f, -360f * Mathf.Repeat(minutes_ / 60f, 12f) / 12f);
			minuteArrow.localEulerAngles = new Vector3(0f, 0f, -360f * Mathf.Repeat(minutes_, 60f) / 60f);
			time.text = $"{hour:D2}:{minute:D2}";
			lines.anchoredPosition = new Vector2(0f, Mathf.Repeat(-minutes_, lines.sizeDelta.x));
			if (holder)
			{
				((ClockTriggerDataHolder)holder).hours = hour;
				((ClockTriggerDataHolder)holder).minutes = minute;
			}
		}
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			minutes = ((ClockTriggerDataHolder)holder).minutes + ((ClockTriggerDataHolder)holder).hours * 60;
		}
	}

	public void GearDrag(BaseEventData eventData)
	{
		PointerEventData pointerEventData = (PointerEventData)eventData;
		// Dragging upward moves the time back by one minute per unit of pointer delta.
		minutes -= pointerEventData.delta.y;
	}
}
