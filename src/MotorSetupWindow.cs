using UnityEngine;

/// <summary>
/// Motor direction popup of the code workspace: a JoystickSettings panel editing one MotorSetup.
/// </summary>
public class MotorSetupWindow : MonoBehaviour
{
	public MotorSetup setup;
	public JoystickSettings panel;

	public MotorSetup MotorSetup
	{
		get { return setup; }
	}

	public void Show()
	{
		panel.gameObject.SetActive(true);
		panel.data = setup;
	}

	/// <summary>
	/// Redraws the panel after the rotations were changed from code.
	/// </summary>
	public void Refresh()
	{
		panel.data = setup;
	}
}
