/*
 * Runs a motor at its speed slider's value until the reported magic-motor value reaches its
 * distance slider's value, then stops it. The speeds, distances and targets arrays share the motor
 * index, and a target of -1 means nothing is being watched.
 */
using UnityEngine;

public class TestNewBoard : MonoBehaviour {

	public RoboSlider[] speeds;

	public RoboSlider[] distances;

	public RoboSlider frequency;

	int[] targets;

	void Start() {
		targets = new int[speeds.Length];
		for(int i = 0; i < targets.Length; i++) {
			targets[i] = -1;
		}
		RoboInterface.MagicMotorValueEvent += MagicMotorValueChanged;
	}

	void OnDestroy() {
		RoboInterface.MagicMotorValueEvent -= MagicMotorValueChanged;
	}

	void MagicMotorValueChanged(int index, int value) {
		// Resetting the target to -1 keeps later reports from stopping the motor again.
		if(targets[index] >= 0 && value >= targets[index]) {
			targets[index] = -1;
			RoboInterface.SetMotor(index, 0);
		}
	}

	public void RunMotor(int index) {
		targets[index] = (int)distances[index].value;
		RoboInterface.SetMotor(index, (sbyte)speeds[index].value);
	}
}
