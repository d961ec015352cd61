/*
 * Holds whether a motion trigger reacts to motion, which defaults to true. It saves this as an XML
 * attribute and sends it as 1 or 0 with the element number when the state machine trigger is set
 * up.
 */
using UnityEngine;
using System.Xml.Serialization;

public class MotionTriggerDataHolder : DataHolder
{
	bool motion_ = true;

	public bool motion {
		get { return motion_; }
		set { motion_ = value; }
	}
	
	public override void RefreshService( StateService service )
	{
		Transition t = GetComponentInParent<Transition> ();
		if (t == null)
			return;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger( ( int id ) => {
			// The id comes from the state machine when it sets up the trigger.
			RoboInterface.Robo_1_1_SetMotionTrigger( id, trigger.elementNumber, motion ? 1 : 0 );
		} );
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new MotionTriggerXml { type = trigger.type, index = trigger.elementNumber, motion = motion_ };
	}

	public override void ReadTriggerXml (TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		MotionTriggerXml temp = (MotionTriggerXml)xml;
		// The element index is restored by base.ReadTriggerXml before the flag is read.
		motion = temp.motion;
	}

	public class MotionTriggerXml : TriggerXml {
		[XmlAttribute("motion")]
		public bool motion;
	}
}
