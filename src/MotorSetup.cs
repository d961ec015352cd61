using UnityEngine;

/// <summary>
/// Forward direction of each motor and a reverse flag, shared by the drive controls.
/// </summary>
public class MotorSetup : MonoBehaviour, ISettingsData
{
	/// <summary>
	/// One rotation per motor slot. Mirrored motors turning the same way make the robot turn, so
	/// the default alternates.
	/// </summary>
	public MotorController.Rotation[] rotations = new MotorController.Rotation[]
	{
		MotorController.Rotation.Left,
		MotorController.Rotation.Right,
		MotorController.Rotation.Left,
		MotorController.Rotation.Right
	};

	[SerializeField]
	private bool reverse_;

	public SettingsLive settingsPrefab;

	public bool reverse
	{
		get { return reverse_; }
		set { reverse_ = value; }
	}

	public MotorController.Rotation GetRotation(int motor)
	{
		return rotations[motor];
	}

	public void SetRotation(int motor, MotorController.Rotation rotation)
	{
		rotations[motor] = rotation;
	}

	/// <summary>
	/// The joystick's axis to motor speeds: forward (y) along each motor's rotation, backward with
	/// reverse, and the turn (x) against every motor, so that the mirrored pair pivots the robot;
	/// -1..1 gives -100..100. An ignored motor gets nothing.
	/// </summary>
	public void SetAxis(Vector2 axis)
	{
		for (int i = 0; i < rotations.Length; i++)
		{
			if (rotations[i] == MotorController.Rotation.Ignore)
				continue;
			float forward = rotations[i] == MotorController.Rotation.Left ? -axis.y : axis.y;
			float speed = Mathf.Clamp((reverse ? -forward : forward) - axis.x, -1f, 1f);
			RemoteService.Instance.SetMotor(i, (sbyte)Mathf.RoundToInt(speed * 100));
		}
	}

	void EditMode()
	{
		SetAxis(Vector2.zero);
	}

	/// <summary>
	/// Opens the motor settings popup on this setup.
	/// </summary>
	public void ShowSettings()
	{
		SettingsLive settings = Instantiate(settingsPrefab, GetComponentInParent<Canvas>().rootCanvas.transform, false);
		settings.data = this;
	}
}
