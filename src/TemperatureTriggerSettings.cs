/*
 * Edits a temperature threshold in Celsius with a slider and a less/more toggle pair, and shows it
 * in Celsius or Fahrenheit. A marker for the current temperature is placed once in Awake from a
 * random value between -30 and 50, not from a sensor reading. celsius caches the last slider value
 * so that ToggleFahrenheit can redraw the label without the slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class TemperatureTriggerSettings : SettingsCode
{
	public RoboSlider slider;

	public Toggle lessThan;

	public Toggle moreThan;

	public Image indicator;

	public Text value;

	public Text type;

	public RectTransform current;

	public Text currentText;

	private bool fahrenheit;

	private float celsius;

	private void Awake()
	{
		SetCurrent(Random.Range(-30f, 50f));
	}

	public void UpdateIndicator(RoboSlider slider)
	{
		indicator.fillAmount = ((!lessThan.isOn) ? (1f - slider.normalizedValue) : slider.normalizedValue);
		((TemperatureTriggerDataHolder)holder).value = Mathf.RoundToInt(slider.value);
		SetValue(slider.value);
	}

	public void LessThanChanged(bool on)
	{
		((TemperatureTriggerDataHolder)holder).comparison = ((!on) ? Trigger.Comparison.More : Trigger.Comparison.Less);
		indicator.fillOrigin = ((!on) ? 1 : 0);
		indicator.fillAmount = ((!lessThan.isOn) ? (1f - slider.normalizedValue) : slider.normalizedValue);
	}

	private void SetCurrent(float c)
	{
		// Maps -30..50 °C onto anchor 0..1; for example 10 °C gives 40 / 80 = 0.5, the middle.
		current.anchorMin = current.anchorMax = new Vector2((c + 30f) / 80f, 0f);
		int degrees = Mathf.RoundToInt(c);
		currentText.text = "Current: " + degrees + "°C";
	}

	private void SetValue(float c)
	{
		celsius = c;
		float degrees = c;
		if (fahrenheit)
		{
			// Only the label is converted, for example 25 °C shows 77 °F; the stored value stays
			// in Celsius.
			degrees = c * 9f / 5f + 32f;
		}
		int shown = Mathf.RoundToInt(degrees);
		value.text = shown + ((!fahrenheit) ? "°C" : "°F");
	}

	public void ToggleFahrenheit()
	{
		fahrenheit = !fahrenheit;
		type.text = ((!fahrenheit) ? "C" : "F");
		SetValue(celsius);
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			slider.value = ((TemperatureTriggerDataHolder)holder).value;
			moreThan.isOn = ((TemperatureTriggerDataHolder)holder).comparison == Trigger.Comparison.More;
		}
	}
}
