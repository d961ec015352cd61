/*
 * Edits a move block's MoveDataHolder with a signed distance slider, a speed slider and a reverse
 * toggle, loads all three from the holder when it is assigned, and titles the panel by motor
 * number.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveSettings : SettingsCode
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
		// The positive and negative fills each cover half the range: normalizedValue 1 fills the
		// positive bar fully, and 0.5 leaves both empty.
		indicatorPositive.fillAmount = Mathf.Max(0, (slider.normalizedValue - 0.5f) * 2f);
		indicatorNegative.fillAmount = Mathf.Max(0, (0.5f - slider.normalizedValue) * 2f);
		int distance = Mathf.RoundToInt(slider.value);
		// Rounded distances past ±100 read as ±∞ on screen, but the holder stores the exact
		// number.
		if (distance < -100) distanceIndicator.text = "-∞";
		else if (distance > 100) distanceIndicator.text = "∞";
		else distanceIndicator.text = "" + distance;
		((MoveDataHolder)holder).distance = distance;
	}
	
	public void UpdateSpeedIndicators(RoboSlider slider)
	{
		indicator.fillAmount = slider.normalizedValue;
		int speed = Mathf.RoundToInt(slider.value);
		speedIndicator.text = "" + speed;
		((MoveDataHolder)holder).speed = speed;
	}
	
	public void SetReverse (bool reverse)
	{
		((MoveDataHolder)holder).reverse = reverse;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override int elementIndex
	{
		set
		{
			base.elementIndex = value;
			
			// The label is optional; when it is present it shows the index plus one.
			if (name) name.text = "Motor " + (value + 1);
		}
	}
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			distanceSlider.value = ((MoveDataHolder)holder).distance;
			speedSlider.value = ((MoveDataHolder)holder).speed;

			reverseToggle.isOn = ((MoveDataHolder)holder).reverse;
		}
	}
	
	#endregion
}
