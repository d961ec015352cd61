/*
 * Holds an ultrasonic obstacle condition (a comparison and a distance) and passes it to three
 * places: the StateService's Ultrasonic info, a robot proximity trigger, and saved XML.
 * RefreshService fills the service only when the holder sits under a Transition. ReadTriggerXml
 * calls the base first, then restores the value and comparison that CreateTriggerXml wrote.
 */
using UnityEngine;
using System.Xml.Serialization;

public class ObstacleTriggerDataHolder : DataHolder
{
	private Trigger.Comparison comparison_;
	private int value_ = 50;

	public Trigger.Comparison comparison {
		get { return comparison_; }
		set { comparison_ = value; }
	}
	
	public int value {
		get { return value_; }
		set { value_ = value; }
	}

	public override void RefreshService( StateService service )
	{
		Transition t = GetComponentInParent<Transition> ();
		if (t == null)
			return;

		StateService.UltrasonicInfo info = new StateService.UltrasonicInfo ();
		// In the service, Less becomes 5 and any other comparison becomes 1.
		info.comparison = (byte)( ( comparison_ == Trigger.Comparison.Less ) ? StateService.TriggerComparison.Less : StateService.TriggerComparison.More );
		// The byte cast keeps only the low 8 bits, so distances above 255 wrap.
		info.distance = (byte)value_;
		// The target state is named by the Id of the service on the StatePlugin found under t.to.
		info.transition = t.to.GetComponentInChildren<StatePlugin> ().Service.Id;
		service.Ultrasonic = info;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		// The robot gets the full int distance, so a value of 300 reaches the robot as 300 while
		// the service stores 44.
		return new StateMachine.Trigger( ( int id ) => {
			// The robot command uses a different code: 0 for Less and 1 otherwise.
			RoboInterface.Robo_1_1_SetProximityTrigger( id, trigger.elementNumber, comparison_ == Trigger.Comparison.Less ? 0 : 1, value );
		} );
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new ObstacleTriggerXml { type = trigger.type, index = trigger.elementNumber, value = value_, comparison = (int)comparison_ };
	}

	public override void ReadTriggerXml (TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		ObstacleTriggerXml temp = (ObstacleTriggerXml)xml;
		value = temp.value;
		comparison = (Trigger.Comparison) temp.comparison;
	}

	public class ObstacleTriggerXml : TriggerXml {
		[XmlAttribute("value")]
		public int value;
		[XmlAttribute("comparison")]
		public int comparison;
	}
}
