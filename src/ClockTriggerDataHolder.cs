/*
 * Holds an hour and minute for a clock trigger block. RefreshService writes them as bytes into the
 * service's ClockInfo, together with the id of the transition's target state. The state machine
 * trigger instead polls the system clock and fires once both the hour and the minute match. Both
 * values round-trip through ClockTriggerXml.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class ClockTriggerDataHolder : DataHolder
{
	private int minutes_;

	public int hours
	{
		get { return hours_; }
		set { hours_ = value; }
	}

	private int hours_ = 12;
	public int minutes
	{
		get { return minutes_; }
		set { minutes_ = value; }
	}

	protected override void Awake()
	{
		base.Awake ();
		// Defaults to the current time; a load, which comes after Awake, keeps its own.
		var time = DateTime.Now;
		hours_ = time.Hour;
		minutes_ = time.Minute;
	}

	public override void RefreshService(StateService service)
	{
		var trans = GetComponentInParent<Transition> ();
		if (trans == null)
			return;

        StateService.ClockInfo clockInfo;
        clockInfo = new StateService.ClockInfo();
        clockInfo.transition = trans.to.GetComponentInChildren<StatePlugin>().Service.Id;
        // The byte cast keeps only the low 8 bits, which is enough to hold any real hour or
        // minute.
        clockInfo.hours = (byte)hours_;
        clockInfo.minutes = (byte)minutes_;

        service.Clock = clockInfo;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		// The trigger is built with a null callback, and firing comes from CheckCondition below.
		return new StateMachineTrigger (this);
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new ClockTriggerXml {
			type = trigger.type,
			hours = hours_,
			minutes = minutes_
		};
	}

	public override void ReadTriggerXml(TriggerXml xml)
	{
		var cxml = (ClockTriggerXml)xml;
		hours = cxml.hours;
		minutes = cxml.minutes;
	}

	private class StateMachineTrigger : StateMachine.Trigger
	{
		private ClockTriggerDataHolder holder;

		public StateMachineTrigger (ClockTriggerDataHolder holder)
			: base(null)
		{
			this.holder = holder;
		}

		public override bool CheckCondition()
		{
			var time = DateTime.Now;
			// Matching is to the minute only, so done can be set anywhere in that 60-second
			// window, and a check that never runs during that minute never sets it.
			if (holder.hours_ == time.Hour && holder.minutes_ == time.Minute) {
				done = true;
			}
			return base.CheckCondition ();
		}
	}

	public class ClockTriggerXml : TriggerXml
	{
		[XmlAttribute("hours")]
		public int hours;
		[XmlAttribute("minutes")]
		public int minutes;
	}
}
