using UnityEngine;

/// <summary>
/// Live control of a single motor.
/// </summary>
public class MotorController : MonoBehaviour
{
	/// <summary>
	/// The motor's forward direction: Left is a negative speed, Right a positive one, and an Ignore
	/// motor is not used. Saved by name, so the names must not change.
	/// </summary>
	public enum Rotation
	{
		Left,
		Ignore,
		Right
	}

	public Rotation rotation = Rotation.Right;

	/// <summary>
	/// The slider's -1..1 to this control's motor as -100..100 in the rotation's direction; an
	/// ignored motor gets 0.
	/// </summary>
	public void SetSpeed(RoboSlider slider)
	{
		int sign = rotation == Rotation.Left ? -1 : rotation == Rotation.Right ? 1 : 0;
		RemoteService.Instance.SetMotor(GetComponent<RoboComponent>().index, (sbyte)Mathf.RoundToInt(slider.value * 100 * sign));
	}

	void EditMode()
	{
		RemoteService.Instance.SetMotor(GetComponent<RoboComponent>().index, 0);
	}
}
