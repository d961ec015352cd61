/*
 * Holds a timer trigger's range in milliseconds, with defaults of 30000 for both ends. It writes
 * the lower bound and the target state's Id into a StateService and saves both ends as XML
 * attributes. Its state machine trigger picks a random delay within the range each time it is set,
 * then fires once that time has passed.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TimerTriggerDataHolder : DataHolder
{
	int value_ = 30000;
	int value2_ = 30000;
	
	public int value {
		get { return value_; }
		set { value_ = value; }
	}

	public int value2 {
		get { return value2_; }
		set { value2_ = value; }
	}

	public override void RefreshService( StateService service )
	{
		Transition t = GetComponentInParent<Transition> ();
		if (t == null)
			return;

		StateService.TimerInfo info = new StateService.TimerInfo ();
		// Only the lower bound goes into the service; a negative value would wrap when cast to
		// uint.
		info.milliseconds = (uint)value_;
		info.transition = t.to.GetComponentInChildren<StatePlugin> ().Service.Id;
		service.Timer = info;
	}

	class StateMachineTrigger : StateMachine.Trigger
	{
		TimerTriggerDataHolder dh;

		float target;

		/// <summary>
		/// Passing null means no robot command is sent; the timer runs in code against Time.time.
		/// </summary>
		public StateMachineTrigger( TimerTriggerDataHolder dh ) : base( null )
		{
			this.dh = dh;
		}

		public override void Set()
		{
			// Converts milliseconds to seconds and picks a random float between them. For example,
			// 30000 and 60000 fire 30 to 60 seconds after Set.
			target = Time.time + Random.Range( dh.value_ / 1000.0f, dh.value2_ / 1000.0f );
			base.Set();
		}

		public override bool CheckCondition()
		{
			// Once done is set, it stays set until base.Set clears it.
			if( Time.time >= target )
				done = true;
			return base.CheckCondition();
		}
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachineTrigger( this );
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new TimerTriggerXml { type = trigger.type, value = value_, value2 = value2_ };
	}
	
	public override void ReadTriggerXml (TriggerXml xml)
	{
		TimerTriggerXml temp = (TimerTriggerXml)xml;
		value = temp.value;
		value2 = temp.value2;
	}

	public class TimerTriggerXml : TriggerXml {
		[XmlAttribute("value")]
		public int value;
		[XmlAttribute("value2")]
		public int value2;
	}
}
