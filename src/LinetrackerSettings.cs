/*
 * Edits a line-tracker block's LinetrackerDataHolder: speed from a slider, the Kp and Kd gains
 * from input fields, and reverse from a toggle; assigning holder fills all four widgets.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinetrackerSettings : SettingsCode
{
	
	public RoboSlider			speedSlider;
	public Image				indicator;
	public Text					speedIndicator;
	public Toggle				reverseToggle;
	public InputField			Kp;
	public InputField			Kd;
	
	#region public methods
		
	public void UpdateSpeedIndicators(RoboSlider slider)
	{
		indicator.fillAmount = slider.normalizedValue;
		int speed = Mathf.RoundToInt(slider.value);
		speedIndicator.text = "" + speed;
		((LinetrackerDataHolder)holder).speed = speed;
	}
	
	/// <summary>
	/// int.Parse throws on text that is not a whole number, such as an empty field or 1.5, and kp
	/// is then left unchanged; KdEditEnd does the same for kd.
	/// </summary>
	public void KpEditEnd()
	{
		((LinetrackerDataHolder)holder).kp = int.Parse(Kp.text);
	}
	
	public void KdEditEnd()
	{
		((LinetrackerDataHolder)holder).kd = int.Parse(Kd.text);
	}

	public void SetReverse (bool reverse)
	{
		((LinetrackerDataHolder)holder).reverse = reverse;
	}
	
	public void MotorSetup()
	{
		FindObjectOfType<MotorSetupWindow>().Show();
	}
	
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			
			speedSlider.value = ((LinetrackerDataHolder)holder).speed;
			Kp.text = "" + ((LinetrackerDataHolder)holder).kp;
			Kd.text = "" + ((LinetrackerDataHolder)holder).kd;

			reverseToggle.isOn = ((LinetrackerDataHolder)holder).reverse;
		}
	}
	
	#endregion
}
