/*
 * Builds a robot trigger that arms the accelerometer in pick-up mode for this trigger's element;
 * RefreshService only checks for a parent Transition and sets nothing.
 */
using UnityEngine;

public class PickUpTriggerDataHolder : DataHolder
{
	public override void RefreshService( StateService service )
	{
		Transition t = GetComponentInParent<Transition> ();
		if (t == null)
			return;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger( ( int id ) => {
			// Mode 1 means pick-up; put-down uses 0 and movement 2.
			RoboInterface.Robo_1_1_SetAccelerometerTrigger( id, trigger.elementNumber, (int)AccelerometerTriggerDataHolder.Condition.PickUp );
		} );
	}
}
