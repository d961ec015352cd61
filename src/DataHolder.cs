/*
 * Base class for the settings of a block, found beside that block's Action or Trigger component.
 * Subclasses override the hooks to write into a StateService, build a state machine action or
 * trigger, and save to or load from XML. The defaults here carry only the type and the element
 * number.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class DataHolder : MonoBehaviour
{
	public int pluginByte;
	public int pluginBit;

	public Action action;
	public Trigger trigger;

	protected virtual void Awake()
	{
		action = GetComponent<Action> ();
		// GetComponent returns null when the component is absent; subclasses that override Awake
		// call this first.
		trigger = GetComponent<Trigger> ();
	}

    /// <summary>
    /// A holder equals only itself; subclasses may compare their settings instead.
    /// </summary>
    public override bool Equals(object other)
    {
        return base.Equals(other);
    }

	public virtual void RefreshService(StateService service)
	{
		RefreshServiceActions (service);
	}

	protected void RefreshServiceActions(StateService service)
	{
		var actions = service.Actions;
		// Sets one bit per element, so pluginBit 2 with elementNumber 1 sets bit 3 of byte
		// pluginByte, and bits set earlier stay set.
		actions[pluginByte] |= (byte)(1 << (pluginBit + action.elementNumber));
		service.Actions = actions;
	}

	public virtual ActionXml CreateActionXml()
	{
		return new ActionXml {
			type = action.type,
			index = action.elementNumber
		};
	}
	public virtual void ReadActionXml(ActionXml xml)
	{
		action.elementNumber = xml.index;
	}

	public virtual TriggerXml CreateTriggerXml()
	{
		return new TriggerXml {
			type = trigger.type,
			index = trigger.elementNumber
		};
	}
	public virtual void ReadTriggerXml(TriggerXml xml)
	{
		trigger.elementNumber = xml.index;
	}

	public virtual StateMachine.Action GetStateMachineAction()
	{
		return null;
	}

	public virtual StateMachine.Trigger GetStateMachineTrigger()
	{
		return null;
	}
}
