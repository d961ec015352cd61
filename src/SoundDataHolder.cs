/*
 * Plays the sound numbered by its element number when its action runs, and counts two sound
 * holders as equal when they use the same element number.
 */
using System;
using UnityEngine;

public class SoundDataHolder : DataHolder
{
	public override void RefreshService(StateService service)
	{
		
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			RoboInterface.Robo_1_1_PlaySound (id, this.action.elementNumber);
		});
	}

	public override bool Equals(object other)
	{
		if (other is SoundDataHolder) {
			var sdh = (SoundDataHolder)other;
			return action.elementNumber == sdh.action.elementNumber;
		}
		return false;
	}
}
