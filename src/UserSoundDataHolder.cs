/*
 * Builds an action that plays the recorded sound at the action's element number. RefreshService
 * checks that number's bit in userSounds and looks through the parent State's outgoing transitions
 * for one with no triggers.
 */
using UnityEngine;

public class UserSoundDataHolder: DataHolder {

	public override void RefreshService( StateService service )
	{
        if ((RoboInterface.userSounds & (1 << action.elementNumber)) == 0)
        {
            Transition untriggered = null;
            State s = GetComponentInParent<State>();
            // Keeps the last outgoing transition that has no triggers.
            foreach (Transition t in s.outs)
                if (t.Triggers.Count > 0)
                    continue;
                else
                    untriggered = t;
			if (untriggered == null)
				return;
		}
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action( ( int id ) => {
			RoboInterface.Robo_1_1_PlayRecordedSound( id, action.elementNumber );
		} );
	}
}
