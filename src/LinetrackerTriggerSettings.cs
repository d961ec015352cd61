/*
 * Edits a line-tracker trigger with a pair of toggles. It polls the sensor for the trigger's
 * element every half second and shows one of two labels depending on the reading.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinetrackerTriggerSettings : SettingsCode
{
	public Toggle motion;

	public Toggle noMotion;

	public GameObject motionLabel;

	public GameObject noMotionLabel;

	private float cooldown;

	private void Start()
	{
		RoboInterface.LinetrackerEvent += LinetrackerEvent;
	}

	private void OnDestroy()
	{
		RoboInterface.LinetrackerEvent -= LinetrackerEvent;
	}

	private void LinetrackerEvent(ushort left, ushort center, ushort right, int index, byte bleft, byte bcenter, byte bright)
	{
		if (holder.trigger.elementNumber == index)
		{
			// Any nonzero byte among the three counts as motion, so exactly one label is active.
			motionLabel.SetActive(bleft != 0 || bcenter != 0 || bright != 0);
			noMotionLabel.SetActive(bleft == 0 && bcenter == 0 && bright == 0);
		}
	}

	private new void Update()
	{
		cooldown -= Time.deltaTime;
		if (cooldown <= 0f)
		{
			RoboInterface.RequestLinetracker(holder.trigger.elementNumber);
			cooldown = 0.5f;
		}
	}

	/// <summary>
	/// The stored flag is the inverse of the motion toggle: motion on stores rising as false, and
	/// the setter reverses this when loading.
	/// </summary>
	public void MotionChanged()
	{
		((LinetrackerTriggerDataHolder)holder).rising = !motion.isOn;
	}

	public override DataHolder holder
	{
		set
		{
			base.holder = value;
			motion.isOn = !((LinetrackerTriggerDataHolder)holder).rising;
			noMotion.isOn = ((LinetrackerTriggerDataHolder)holder).rising;
		}
	}
}
