/*
 * Finds its parent Transition in RefreshService but writes nothing to the service.
 */
using UnityEngine;

public class IRTriggerDataHolder : DataHolder
{
	public override void RefreshService(StateService service)
	{
		var trans = GetComponentInParent<Transition> ();
		if (trans == null)
			return;
	}
}
