/*
 * Holds the event type and click count of a button trigger block and translates them two ways.
 * RefreshService turns them into a ButtonInfo on the state service, aimed at the state its parent
 * Transition leads to, and GetStateMachineTrigger turns them into a SetButtonTrigger call. type
 * and times are saved as eventType and times.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class ClickedTriggerDataHolder : DataHolder
{
	public enum Type:int {
		Clicked   = 1,
		Pressed   = 0,
		Released  = -1
	}

	private int type_ = (int)Type.Clicked;
	public int type
	{
		get { return type_; }
		set { type_ = value; }
	}

	private int times_ = 1;
	public int times
	{
		get { return times_; }
		set { times_ = value; }
	}

	public override void RefreshService(StateService service)
	{
		var trans = GetComponentInParent<Transition> ();
		if (trans == null)
			return;

        StateService.ButtonInfo buttonInfo;
        buttonInfo = new StateService.ButtonInfo();
        // The target is the service id of the first StatePlugin found under the transition's
        // destination.
        buttonInfo.transition = trans.to.GetComponentInChildren<StatePlugin>().Service.Id;

		if (type_ == (int)Type.Pressed) {
			buttonInfo.condition = (byte)StateService.ButtonTriggerCondition.Push;
		} else if (type_ == (int)Type.Released) {
			buttonInfo.condition = (byte)StateService.ButtonTriggerCondition.Release;
		} else {
			// Click counts map onto consecutive conditions starting at Click1, so times 2 gives
			// Click1 + 1.
			buttonInfo.condition = (byte)((int)StateService.ButtonTriggerCondition.Click1 + times_ - 1);
		}

        service.Button = buttonInfo;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger ((id) => {
			// Clicked passes the count, while Pressed and Released pass their own values, 0 and
			// -1.
			RoboInterface.Robo_1_1_SetButtonTrigger (id, this.trigger.elementNumber, type_ == (int)Type.Clicked ? times_ : type_);
		});
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new ClickedTriggerXml {
			type = trigger.type,
			index = trigger.elementNumber,
			times = times_,
			eventType = type_
		};
	}

	public override void ReadTriggerXml(TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		var cxml = (ClickedTriggerXml)xml;
		times = cxml.times;
		type = cxml.eventType;
	}

	public class ClickedTriggerXml : TriggerXml
	{
		[XmlAttribute("times")]
		public int times;
		[XmlAttribute("eventType")]
		public int eventType;
	}
}
