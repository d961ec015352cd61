/*
 * Builds a trigger that sets an accelerometer trigger on the robot with the Movement condition; it
 * saves nothing and adds nothing to the service.
 */
using UnityEngine;

public class MovementTriggerDataHolder : DataHolder
{
	public override void RefreshService( StateService service )
	{
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger( ( int id ) => {
			RoboInterface.Robo_1_1_SetAccelerometerTrigger( id, trigger.elementNumber, (int)AccelerometerTriggerDataHolder.Condition.Movement );
		} );
	}
}
