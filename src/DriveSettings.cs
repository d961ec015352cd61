/*
 * Edits a drive block's DriveDataHolder from a signed distance slider, a speed slider and a
 * reverse toggle, and loads the holder's values into those widgets when holder is assigned; it
 * also labels the panel with the motor number and can open the scene's MotorSetupWindow.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriveSettings : SettingsCode
{
	
	public RoboSlider			distanceSlider;
	public RoboSlider			speedSlider;
	public Text					name;
	public Image				indicatorPositive;
	public Image				indicatorNegative;
	public Image				indicator;
	public Text					distanceIndicator;
	public Text					speedIndicator;
	public Toggle				reverseToggle;

	#region public methods
	
	public void UpdateDistanceIndicators(RoboSlider slider)
	{
		// The bar splits at the slider's midpoint: normalizedValue 0.75 gives positive fill 0.5
		// and negative fill 0, and 0.25 gives the reverse.
		indicatorPositive.fillAmount = Mathf.Max(0, (slider.normalizedValue - 0.5f) * 2f);
		indicatorNegative.fillAmount = Mathf.Max(0, (0.5f - slider.normalizedValue) * 2f);
		int distance = Mathf.RoundToInt(slider.value);
		// Beyond ±100 the label shows an infinity sign, while the holder still stores the rounded
		// value.
		if (distance < -100) distanceIndicator.text = "-∞";
		else if (distance > 100) distanceIndicator.text = "∞";
		else distanceIndicator.text = "" + distance;
		((DriveDataHolder)holder).distance = distance;
	}
	
	public void UpdateSpeedIndicators(RoboSlider slider)
	{
		indicator.fillAmount = slider.normalizedValue;
		int speed = Mathf.RoundToInt(slider.value);
		speedIndicator.text = "" + speed;
		((DriveDataHolder)holder).speed = speed;
	}
	
	public void SetReverse (bool reverse)
	{
		((DriveDataHolder)holder).reverse = reverse;
	}
	
	public void MotorSetup()
	{
		FindObjectOfType<MotorSetupWindow>().Show();
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override int elementIndex
	{
		set
		{
			base.elementIndex = value;
			
			// elementIndex counts from 0 and the label from 1, so index 2 reads Motor 3.
			if (name) name.text = "Motor " + (value + 1);
		}
	}
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			distanceSlider.value = ((DriveDataHolder)holder).distance;
			speedSlider.value = ((DriveDataHolder)holder).speed;

			reverseToggle.isOn = ((DriveDataHolder)holder).reverse;
		}
	}
	
	#endregion
}
