/*
 * Runs a live motor-setup panel from the MotorSetup held in data. Each motor has a row of left,
 * ignore and right graphics that shows its rotation, clicks cycle that rotation, and a demo
 * briefly spins one motor on the robot. Setting data redraws every row and the reverse indicator.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class JoystickSettings : SettingsLive
{
	private static readonly Color Active = Color.white;
	private static readonly Color Inactive = new Color(1,1,1,0.5f);

	public Graphic[]			left;
	public Graphic[]			minus;
	public Graphic[]			right;
	
	public Graphic				reverse;

	#region public methods
	
	public void ToggleRotation(int index)
	{
		MotorSetup setup = (MotorSetup)data;
		MotorController.Rotation rotation = setup.GetRotation(index);
		// Cycles Left → Ignore → Right → Left; any other rotation value is written back unchanged.
		if (rotation == MotorController.Rotation.Left)
			rotation = MotorController.Rotation.Ignore;
		else if (rotation == MotorController.Rotation.Ignore)
			rotation = MotorController.Rotation.Right;
		else if (rotation == MotorController.Rotation.Right)
			rotation = MotorController.Rotation.Left;
		setup.SetRotation(index, rotation);
		RefreshButton(index);
	}
	
	public void ToggleReverse()
	{
		MotorSetup setup = (MotorSetup)data;
		setup.reverse = !setup.reverse;
		RefreshReverse();
	}
	
	public void PlayDemo (int index)
	{
		StartCoroutine(DemoCoroutine(index));
	}
	
	private IEnumerator DemoCoroutine(int index)
	{
		MotorSetup setup = (MotorSetup)data;
		MotorController.Rotation rotation = setup.GetRotation(index);

		// Other available motors are set to 0 first so only the chosen one moves. It runs at -50
		// for Left or 50 for Right for half a second, then is set to 0. An Ignore motor is not
		// started but still receives the final 0.
		for (int i=0; i<Module.NumberForType(ModuleType.Motor); i++)
		{
			if (i != index && Module.ModuleAvailable (ModuleType.Motor, i))
			{
				RoboInterface.SetMotor(i, 0);
			}
		}
		if (rotation == MotorController.Rotation.Left)
		{
			RoboInterface.SetMotor(index, -50);
		}
		else if (rotation == MotorController.Rotation.Right)
		{
			RoboInterface.SetMotor(index, 50);
		}
		
		yield return new WaitForSeconds(0.5f);
		
		RoboInterface.SetMotor(index, 0);
	}
	
	#endregion
	
	#region private methods
	
	private void RefreshButton(int index)
	{
		MotorSetup setup = (MotorSetup)data;
		MotorController.Rotation rotation = setup.GetRotation(index);
		// Exactly one of the three graphics is drawn Active, the one matching the current
		// rotation.
		left[index].color = rotation == MotorController.Rotation.Left ? Active : Inactive;
		minus[index].color = rotation == MotorController.Rotation.Ignore ? Active : Inactive;
		right[index].color = rotation == MotorController.Rotation.Right ? Active : Inactive;
	}
	
	private void RefreshReverse()
	{
		MotorSetup setup = (MotorSetup)data;
		if (reverse) reverse.color = setup.reverse ? Active : Inactive;
	}
	
	#endregion
	
	#region implemented abstract members of SettingsLive
	
	public override ISettingsData data
	{
		get
		{
			return base.data;
		}
		set
		{
			base.data = value;
			
			// left, minus and right need at least as many entries as there are motor slots, or the
			// refresh throws.
			for (int i=0; i<Module.NumberForType(ModuleType.Motor); i++)
			{
				RefreshButton(i);
			}
			RefreshReverse();
		}
	}
	
	#endregion
}
