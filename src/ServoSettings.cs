/*
 * Edits a servo block's ServoDataHolder. A round slider sets either one angle or, in random mode,
 * a two-handle range, and a speed slider sets a 0 to 100 speed. Each change shows on the
 * indicators and a rotated cube. Equal angle and angle2 mean single-angle mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServoSettings : SettingsCode
{
	
	public RoundSlider			roundSlider;
	public RoboSlider			slider;
	public Text					name;
	public Image				indicatorLeft;
	public Image				indicatorRight;
	public Image				indicatorFull;
	public Text					angleValue;
	public Transform			cube;
	public Toggle				randomToggle;
	public Image				speedIndicator;
	public Text					speedValue;
	public GameObject			secondHandle;

	private bool				random = false;
	
	#region public methods
	
	public void UpdateAngleIndicators(float value, int index)
	{
		RefreshAngles();
		if (holder)
		{
			// In random mode each handle writes its own field; otherwise handle 0 writes both,
			// which keeps angle equal to angle2 as the holder setter expects.
			if (random)
			{
				if (index == 0)
					((ServoDataHolder)holder).angle = Mathf.RoundToInt(roundSlider.Get(0));
				else
					((ServoDataHolder)holder).angle2 = Mathf.RoundToInt(roundSlider.Get(1));
			}
			else
			{
				((ServoDataHolder)holder).angle =
					((ServoDataHolder)holder).angle2 =
					 Mathf.RoundToInt(roundSlider.Get(0));
			}
		}
	}
	
	public void UpdateSpeedIndicators(RoboSlider slider)
	{
		// This slider runs from 0 to 1 and is stored as a percentage, e.g. 0.37 saves 37; the
		// holder setter divides by 100 to restore it.
		speedIndicator.fillAmount = slider.value;
		int speed = Mathf.RoundToInt(slider.value * 100);
		speedValue.text = "" + speed;
		if (holder) ((ServoDataHolder)holder).speed = speed;
	}
	
	public void SetRandom(bool random)
	{
		this.random = random;
		secondHandle.SetActive(random);
		indicatorLeft.gameObject.SetActive(!random);
		indicatorRight.gameObject.SetActive(!random);
		indicatorFull.gameObject.SetActive(random);
		if (random)
		{
			float value = roundSlider.value;
			// Entering random mode splits the current angle into a 30° range, e.g. 40 becomes
			// handles at 25 and 55; leaving it puts the single handle at their midpoint.
			roundSlider.Set(value - 15, 0, false);
			roundSlider.Set(value + 15, 1, false);
		}
		else
		{
			roundSlider.value = (roundSlider.Get(0) + roundSlider.Get(1))/2;
		}
	}
	
	#endregion
	
	#region private methods
	
	private void RefreshAngles()
	{
		float angle;
		if (random)
		{
			// The arc fill is the span over 360, turned to the larger handle; for example, handles
			// 25 and 55 give fill 30/360 at 55°.
			indicatorFull.fillAmount = Mathf.Abs(roundSlider.Get(0) - roundSlider.Get(1)) / 360f;
			indicatorFull.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Max(roundSlider.Get(0), roundSlider.Get(1)));
			int value1 = Mathf.RoundToInt(roundSlider.Get(0));
			int value2 = Mathf.RoundToInt(roundSlider.Get(1));
			if (value1 > value2)
			{
				int tmp = value1;
				value1 = value2;
				value2 = tmp;
			}
			angleValue.text = "" + value1 + " - " + value2;
			angle = (roundSlider.Get(0) + roundSlider.Get(1))/2;
		}
		else
		{
			// The two halves start at 0.5 and trade fill with the angle, e.g. 90 gives left 0.75
			// and right 0.25.
			indicatorLeft.fillAmount = 0.5f + roundSlider.value / 360f;
			indicatorRight.fillAmount = 0.5f - roundSlider.value / 360f;
			int value = Mathf.RoundToInt(roundSlider.value);
			angleValue.text = "" + value;
			angle = roundSlider.value;
		}
		cube.localEulerAngles = new Vector3(0f, 0f, angle);
	}
	
	public void Reset()
	{
		RoboInterface.SetServo(elementIndex, 0);
	}

	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override int elementIndex
	{
		set
		{
			base.elementIndex = value;
			
			name.text = "Servo " + (value + 1);
		}
	}
	
	public override DataHolder holder
	{
		set
		{
			// Everything here reads from value, because base.holder is assigned only as the last
			// step; unequal angles switch the panel into random mode.
			if (((ServoDataHolder)value).angle == ((ServoDataHolder)value).angle2)
			{
				roundSlider.value = ((ServoDataHolder)value).angle;
			}
			else
			{
				randomToggle.isOn = true;
				roundSlider.Set(((ServoDataHolder)value).angle, 0, false);
				roundSlider.Set(((ServoDataHolder)value).angle2, 1, false);
			}
			slider.value = ((ServoDataHolder)value).speed / 100f;
			base.holder = value;
		}
	}
	
	#endregion
}
