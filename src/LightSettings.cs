/*
 * Binds a light block's panel to its LightDataHolder: the color wheel, brightness slider, time
 * slider and random toggle write into the holder, and assigning holder loads them back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LightSettings : SettingsCode
{
	
	public ColorWheel			colorWheel;
	public RoboSlider			brightnessSlider;
	public RoboSlider			timeSlider;
	public Sprite				wheelGrey;

	private Sprite				wheelOriginal;

	public Image				brightnessIndicator;
	public Text					brightnessValue;
	public Image				timeIndicator;
	public Text					timeValue;

	public Image				handle;
	public Graphic				colorIndicator;

	public Toggle				randomToggle;
	
	#region public methods
	
	void Awake()
	{
		wheelOriginal = colorWheel.GetComponent<Image>().sprite;
	}
	
	public void UpdateColorIndicators(Color color)
	{
		colorIndicator.color = color;
		((LightDataHolder)holder).color = color;
	}
	
	public void UpdateBrightnessIndicators(RoboSlider slider)
	{
		brightnessIndicator.fillAmount = slider.normalizedValue;
		// Brightness is stored as ten times the slider value, e.g. slider 7 stores 70; the holder
		// setter divides by ten to restore it.
		int brightness = Mathf.RoundToInt(slider.value);
		brightnessValue.text = "" + brightness;
		((LightDataHolder)holder).brightness = brightness * 10;
	}
	
	public void UpdateTimeIndicators(RoboSlider slider)
	{
		timeIndicator.fillAmount = slider.normalizedValue;
		int time = Mathf.RoundToInt(slider.value);
		// Up to 10 shows the number and 11 or more shows ∞; the holder gets the rounded value
		// either way.
		timeValue.text = time < 11 ? "" + time : "∞";
		((LightDataHolder)holder).time = time;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			colorWheel.value = ((LightDataHolder)holder).color;
			// Integer division, so a stored 75 would put the slider at 7.
			brightnessSlider.value = ((LightDataHolder)holder).brightness/10;
			timeSlider.value = ((LightDataHolder)holder).time;

			randomToggle.isOn = ((LightDataHolder)holder).random;
		}
	}
	
	#endregion

	public void SetRandom (bool random)
	{
		((LightDataHolder)holder).random = random;
		// Random mode dims the wheel to half alpha and hides its handle, input and swatch; the
		// chosen color is kept.
		colorWheel.GetComponent<Image>().color = random
			? new Color(1, 1, 1, 0.5f)
			: Color.white;
		handle.gameObject.SetActive(!random);
		colorWheel.enabled = !random;
		colorIndicator.gameObject.SetActive(!random);
	}
}
