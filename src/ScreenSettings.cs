/*
 * Edits a screen block's 8×8 matrix, rotation and display time, and sends the matrix to the robot.
 * Edits only set the changed flag, and Update sends at most one SetMatrix call every 0.05 seconds.
 * On destroy, eight zero bytes go to the same element.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenSettings : SettingsCode
{
	public LedScreenCode		ledScreen;
	public RoboSlider			timeSlider;
	public Image				timeIndicator;
	public Text					timeValue;

	#region public methods

	private	float				cooldown = 0f;
	private bool				changed = false;

	private void Start()
	{
	}

	void OnDestroy()
	{
		RoboInterface.SetMatrix(new byte[8], holder.action.elementNumber);
	}

	void Update()
	{
		// The cooldown counts down each frame. When it runs out, any pending change is sent and
		// the timer restarts at 0.05 s, so a burst of edits becomes a single send.
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			if (changed)
			{
				RoboInterface.SetMatrix(ScreenDataHolder.ByteValueFromMatrix(((ScreenDataHolder)holder).matrix, ((ScreenDataHolder)holder).rotation), holder.action.elementNumber);
				changed = false;
			}
			cooldown = 0.05f;
		}
	}

	public void UpdateScreenValue(bool[,] matrix)
	{
		((ScreenDataHolder)holder).matrix = matrix;
		changed = true;
	}

	public void Reset()
	{
		bool[,] matrix = new bool[8,8];
		((ScreenDataHolder)holder).matrix = matrix;
		ledScreen.SetMatrix(matrix);
		changed = true;
	}

	/// <summary>
	/// Rotation steps 0→1→2→3→0; for example, 3 becomes 4 and wraps to 0.
	/// </summary>
	public void Rotate()
	{
		((ScreenDataHolder)holder).rotation++;
		((ScreenDataHolder)holder).rotation %= 4;
		changed = true;
	}
	
	public void UpdateTimeIndicators(RoboSlider slider)
	{
		timeIndicator.fillAmount = slider.normalizedValue;
		int time = Mathf.RoundToInt(slider.value);
		timeValue.text = time < 11 ? "" + time : "∞";
		((ScreenDataHolder)holder).time = time;
	}
		
	#endregion
	
	#region implemented abstract members of SettingsCode
	
	public override DataHolder holder
	{
		set
		{
			base.holder = value;

			ledScreen.SetMatrix(((ScreenDataHolder)holder).matrix);
			timeSlider.value = ((ScreenDataHolder)holder).time;
			// Marks the matrix as changed so the loaded matrix is sent on the next cooldown tick.
			changed = true;
		}
	}
	
	#endregion
}
