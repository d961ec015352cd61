/*
 * Edits a button trigger. Three toggles choose the type, stored as 1 for clicked, 0 for pressed
 * and -1 for released, and for clicks a slider sets a count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickedTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Toggle clicked;

	public Toggle pressed;

	public Toggle released;

	public Image indicator;

	public Text value;

	public Text name;

	public Text message;

	public void UpdateIndicator(RoboSlider slider)
	{
		// The count is rounded, so 2.6 stores and shows 3, while the fill follows the unrounded
		// normalized position.
		int times = Mathf.RoundToInt(slider.value);
		indicator.fillAmount = slider.normalizedValue;
		value.text = times.ToString();
		((ClickedTriggerDataHolder)holder).times = times;
	}

	public void TypeChanged()
	{
		// Released is checked last, so it wins if pressed is also on.
		int type = 1;
		if (pressed.isOn)
		{
			type = 0;
		}
		if (released.isOn)
		{
			type = -1;
		}
		((ClickedTriggerDataHolder)holder).type = type;
		if (type == 1)
		{
			value.gameObject.SetActive(true);
			slider.gameObject.SetActive(true);
			message.gameObject.SetActive(false);
			name.text = "Button clicked";
		}
		else
		{
			value.gameObject.SetActive(false);
			slider.gameObject.SetActive(false);
			message.gameObject.SetActive(true);
			if (type == 0)
			{
				name.text = "Button pressed";
			}
			else
			{
				name.text = "Button released";
			}
		}
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((ClickedTriggerDataHolder)holder).times;
			// A stored type of 1 leaves the toggles as they are.
			if (((ClickedTriggerDataHolder)holder).type == 0)
			{
				pressed.isOn = true;
			}
			else if (((ClickedTriggerDataHolder)holder).type == -1)
			{
				released.isOn = true;
			}
		}
	}
}
