/*
 * Edits a turn's angle and speed. A round slider gives the angle, or a range between two handles
 * in random mode, and a linear slider gives the speed as a percentage. Each change writes angle,
 * angle2 and speed to the holder, with angle2 equal to angle unless random. RefreshAngles redraws
 * the arc and the angle text and rotates a preview cube to the angle or to the middle of the
 * range.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnSettings : SettingsCode
{
	public RoundSlider roundSlider;

	public RoboSlider slider;

	public Toggle randomToggle;

	public Image angleIndicator;

	public Text angleValue;

	public Image speedIndicator;

	public Text speedValue;

	public GameObject secondHandle;

	public GameObject dot;

	public Transform cube;

	private bool random;

	public void UpdateAngleIndicators(float value, int index)
	{
		RefreshAngles();
		if (holder)
		{
			if (random)
			{
				// In random mode only the moved handle's field changes; otherwise both fields get
				// handle 0's rounded angle.
				if (index == 0)
				{
					((TurnDataHolder)holder).angle = Mathf.RoundToInt(roundSlider.Get(0));
				}
				else
				{
					((TurnDataHolder)holder).angle2 = Mathf.RoundToInt(roundSlider.Get(1));
				}
			}
			else
			{
				int angle = Mathf.RoundToInt(roundSlider.Get(0));
				((TurnDataHolder)holder).angle = angle;
				((TurnDataHolder)holder).angle2 = angle;
			}
		}
	}

	public void UpdateSpeedIndicators(RoboSlider slider)
	{
		speedIndicator.fillAmount = slider.value;
		// The slider runs from 0 to 1, so 0.75 stores and shows 75.
		int speed = Mathf.RoundToInt(slider.value * 100f);
		speedValue.text = speed.ToString();
		if (holder)
		{
			((TurnDataHolder)holder).speed = speed;
		}
	}

	public void SetRandom(bool random)
	{
		this.random = random;
		secondHandle.SetActive(random);
		dot.SetActive(!random);
		if (random)
		{
			float angle = roundSlider.value;
			// Splits the single angle into handles 15 degrees either side, for example -60 becomes
			// -75 and -45.
			roundSlider.Set(angle - 15f, 0, bounce: false);
			roundSlider.Set(angle + 15f, 1, bounce: false);
		}
		else
		{
			// Leaving random mode collapses the handles to their midpoint.
			roundSlider.value = (roundSlider.Get(0) + roundSlider.Get(1)) / 2f;
		}
	}

	private void RefreshAngles()
	{
		float z;
		if (random)
		{
			angleIndicator.transform.localScale = Vector3.one;
			// The arc spans the gap between the handles and is rotated to start at the larger
			// angle.
			angleIndicator.fillAmount = Mathf.Abs(roundSlider.Get(0) - roundSlider.Get(1)) / 360f;
			angleIndicator.transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Max(roundSlider.Get(0), roundSlider.Get(1)));
			// Angles are shown negated and in ascending order, so handles at -30 and -90 read "30
			// - 90".
			int angle1 = Mathf.RoundToInt(-roundSlider.Get(0));
			int angle2 = Mathf.RoundToInt(-roundSlider.Get(1));
			if (angle1 > angle2)
			{
				int tmp = angle1;
				angle1 = angle2;
				angle2 = tmp;
			}
			angleValue.text = angle1 + " - " + angle2;
			z = (roundSlider.Get(0) + roundSlider.Get(1)) / 2f;
		}
		else
		{
			// A positive angle flips the arc horizontally so that it grows the other way from
			// zero.
			angleIndicator.transform.localScale = new Vector3((roundSlider.value > 0f) ? (-1) : 1, 1f, 1f);
			angleIndicator.fillAmount = Mathf.Abs(roundSlider.value) / 360f;
			angleIndicator.transform.localRotation = Quaternion.identity;
			int angle = Mathf.RoundToInt(-roundSlider.value);
			angleValue.text = angle.ToString();
			z = roundSlider.value;
		}
		// The cube turns to the single angle or to the middle of the range.
		cube.localEulerAngles = new Vector3(0f, 0f, z);
	}

	public override DataHolder holder
	{
		set
		{
			// Unequal stored angles mean a random range, so the random toggle is switched on
			// before both handles are set.
			if (((TurnDataHolder)value).angle == ((TurnDataHolder)value).angle2)
			{
				roundSlider.value = ((TurnDataHolder)value).angle;
			}
			else
			{
				randomToggle.isOn = true;
				roundSlider.Set(((TurnDataHolder)value).angle, 0, bounce: false);
				roundSlider.Set(((TurnDataHolder)value).angle2, 1, bounce: false);
			}
			// Stored speed is a percentage, and the slider takes a fraction, so 40 becomes 0.4.
			slider.value = ((TurnDataHolder)value).speed / 100f;
			base.holder = value;
		}
	}
}
