/*
 * Edits a timer trigger's delay on a round slider in ms, sec or min units, optionally as a random
 * range between two handles. Angles are negative for positive delays, and a full turn is 1000 ms,
 * 60 s or 60 min depending on the unit. The holder stores milliseconds in value and value2, which
 * are equal unless the timer is random. The holder setter picks the unit from the stored delay,
 * loads the handles, and attaches the holder last.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimerTriggerSettings : SettingsCode
{
	public RoundSlider roundSlider;

	public Toggle msToggle;

	public Toggle secToggle;

	public Toggle minToggle;

	public Toggle randomToggle;

	public Image angleIndicator;

	public Text value;

	public GameObject secondHandle;

	private bool random;

	public void UpdateAngleIndicators(float value, int index)
	{
		RefreshAngles();
		if (msToggle.isOn)
		{
			// Converts the angle to milliseconds; for example -90 degrees gives 250 ms in ms mode,
			// 15000 ms in sec mode and 900000 ms in min mode.
			value = -value * 100f / 36f;
		}
		else if (secToggle.isOn)
		{
			value = -value * 1000f / 6f;
		}
		else
		{
			value = -value * 60f * 1000f / 6f;
		}
		if (holder)
		{
			if (random)
			{
				// In random mode only the moved handle's field changes; otherwise both fields get
				// the same value.
				if (index == 0)
				{
					((TimerTriggerDataHolder)holder).value = Mathf.RoundToInt(value);
				}
				else
				{
					((TimerTriggerDataHolder)holder).value2 = Mathf.RoundToInt(value);
				}
			}
			else
			{
				int ms = Mathf.RoundToInt(value);
				((TimerTriggerDataHolder)holder).value = ms;
				((TimerTriggerDataHolder)holder).value2 = ms;
			}
		}
		RefreshText();
	}

	private void RefreshAngles()
	{
		if (random)
		{
			angleIndicator.transform.localScale = Vector3.one;
			// The arc spans the gap between the handles and is rotated to start at the larger
			// angle.
			angleIndicator.fillAmount = Mathf.Abs(roundSlider.Get(0) - roundSlider.Get(1)) / 360f;
			angleIndicator.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Max(roundSlider.Get(0), roundSlider.Get(1)));
		}
		else
		{
			// A positive angle flips the arc horizontally so that it grows the other way from
			// zero.
			angleIndicator.transform.localScale = new Vector3((roundSlider.value > 0f) ? (-1) : 1, 1f, 1f);
			angleIndicator.fillAmount = Mathf.Abs(roundSlider.value) / 360f;
			angleIndicator.transform.localRotation = Quaternion.identity;
		}
	}

	public void MsChanged(bool on)
	{
		FormatChanged();
	}

	public void SecChanged(bool on)
	{
		FormatChanged();
	}

	private void FormatChanged()
	{
		if (msToggle.isOn)
		{
			// 36 degrees is one 100 ms step in ms mode, and 6 degrees is one second or one minute
			// in the other units.
			roundSlider.integerStep = 36;
		}
		else
		{
			roundSlider.integerStep = 6;
		}
		if (holder)
		{
			// Re-expresses the stored milliseconds as angles in the newly chosen unit.
			SetMsValue(((TimerTriggerDataHolder)holder).value);
			SetMsValue2(((TimerTriggerDataHolder)holder).value2);
		}
	}

	private void RefreshText()
	{
		string label = string.Empty;
		// In random mode first is the larger angle, which is the shorter delay, so the text reads
		// shortest-longest, for example "10-20 sec".
		int first = (random ? Mathf.Max((int)roundSlider.Get(0), (int)roundSlider.Get(1)) : ((int)roundSlider.Get(0)));
		int second = Mathf.Min((int)roundSlider.Get(0), (int)roundSlider.Get(1));
		if (msToggle.isOn)
		{
			first = -first * 100 / 36;
			second = -second * 100 / 36;
		}
		else
		{
			// Seconds and minutes both use 6 degrees per unit, so -90 degrees shows "15" in either
			// mode; integer division truncates toward zero.
			first = -first / 6;
			second = -second / 6;
		}
		string text = (random ? (first + "-" + second) : first.ToString());
		if (msToggle.isOn)
		{
			label = text + " ms";
		}
		if (secToggle.isOn)
		{
			label = text + " sec";
		}
		if (minToggle.isOn)
		{
			label = text + " min";
		}
		value.text = label;
	}

	private void SetMsValue(int value)
	{
		if (minToggle.isOn)
		{
			// For example 90000 ms gives -9 degrees, which is 1.5 minutes; fractions of a degree
			// are truncated by integer division.
			roundSlider.Set(6 * -value / 1000 / 60, 0, bounce: true);
		}
		else if (secToggle.isOn)
		{
			roundSlider.Set(6 * -value / 1000, 0, bounce: true);
		}
		else
		{
			roundSlider.Set(36 * -value / 100, 0, bounce: true);
		}
	}

	private void SetMsValue2(int value)
	{
		if (minToggle.isOn)
		{
			roundSlider.Set(6 * -value / 1000 / 60, 1, bounce: true);
		}
		else if (secToggle.isOn)
		{
			roundSlider.Set(6 * -value / 1000, 1, bounce: true);
		}
		else
		{
			roundSlider.Set(36 * -value / 100, 1, bounce: true);
		}
	}

	public void SetRandom(bool random)
	{
		this.random = random;
		secondHandle.SetActive(random);
		if (random)
		{
			float angle = roundSlider.value;
			// Spreads the handles two steps either side of the current angle, for example 12
			// degrees in sec mode.
			float spread = roundSlider.integerStep * 2;
			roundSlider.Set(angle - spread, 0, bounce: true);
			roundSlider.Set(angle + spread, 1, bounce: true);
		}
		else
		{
			// Leaving random mode puts handle 0 at the midpoint of the two handles.
			roundSlider.Set((roundSlider.Get(0) + roundSlider.Get(1)) / 2f, 0, bounce: true);
		}
	}

	public override DataHolder holder
	{
		set
		{
			int ms = ((TimerTriggerDataHolder)value).value;
			int ms2 = ((TimerTriggerDataHolder)value).value2;
			// Over 60000 ms selects minutes and over 1000 ms selects seconds, so exactly 60000
			// stays in seconds and exactly 1000 stays in ms.
			if (ms > 60000)
			{
				minToggle.isOn = true;
			}
			else if (ms > 1000)
			{
				secToggle.isOn = true;
			}
			else
			{
				msToggle.isOn = true;
			}
			FormatChanged();
			// Unequal values mean a random range, so the random toggle is switched on before both
			// handles are set.
			if (ms == ms2)
			{
				SetMsValue(ms);
			}
			else
			{
				randomToggle.isOn = true;
				SetMsValue(ms);
				SetMsValue2(ms2);
			}
			// The holder is attached only after the unit and handles have been set from the
			// incoming values.
			base.holder = value;
		}
	}
}
