/*
 * Binds a blink block's settings panel to its BlinkDataHolder. The color wheel, the times and
 * frequency sliders and the random toggle write into the holder through the methods below, and
 * assigning holder loads the stored values back into those widgets. Each method casts holder to
 * BlinkDataHolder, so a holder of that type must be assigned before any widget callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkSettings : SettingsCode
{
	
	public ColorWheel			colorWheel;
	public RoboSlider			slider;
	public RoboSlider			frequencySlider;
	public Sprite				wheelGrey;

	private Sprite				wheelOriginal;

	public Image				timesIndicator;
	public Text					timesValue;
	public Image				frequencyIndicator;
	public Text					frequencyValue;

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
		((BlinkDataHolder)holder).color = color;
	}
	
	public void UpdateTimesIndicators(RoboSlider slider)
	{
		timesIndicator.fillAmount = slider.normalizedValue;
		int times = Mathf.RoundToInt(slider.value);
		// Rounded values up to 10 show as digits and 11 or more as ∞, but the holder always gets
		// the rounded number, e.g. 11 is stored as 11.
		timesValue.text = times < 11 ? "" + times : "∞";
		((BlinkDataHolder)holder).times = times;
	}
	
	public void UpdateFrequencyIndicators(RoboSlider slider)
	{
		frequencyIndicator.fillAmount = slider.normalizedValue;
		int frequency = Mathf.RoundToInt(slider.value);
		frequencyValue.text = "" + frequency;
		((BlinkDataHolder)holder).frequency = frequency;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			colorWheel.value = ((BlinkDataHolder)holder).color;
			slider.value = ((BlinkDataHolder)holder).times;
			frequencySlider.value = ((BlinkDataHolder)holder).frequency;

			randomToggle.isOn = ((BlinkDataHolder)holder).random;
		}
	}
	
	#endregion

	public void SetRandom (bool random)
	{
		((BlinkDataHolder)holder).random = random;
		// Random mode draws the wheel at half alpha and hides its handle, input and swatch; the
		// stored color stays as it was.
		colorWheel.GetComponent<Image>().color = random
			? new Color(1, 1, 1, 0.5f)
			: Color.white;
		handle.gameObject.SetActive(!random);
		colorWheel.enabled = !random;
		colorIndicator.gameObject.SetActive(!random);
	}
}
