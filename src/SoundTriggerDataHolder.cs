/*
 * Holds a microphone condition (a comparison and a level) and passes it to the StateService's
 * Microphone info, a robot sound trigger, and saved XML. The service entry is written only when
 * the holder has a parent Transition. It names the target state by the Id of the service on the
 * StatePlugin under t.to.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SoundTriggerDataHolder : DataHolder
{
	/// <summary>
	/// Defaults to firing when the level is above 22.
	/// </summary>
	Trigger.Comparison comparison_ = Trigger.Comparison.More;
	int value_ = 22;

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

		StateService.MicrophoneInfo info = new StateService.MicrophoneInfo ();
		info.transition = t.to.GetComponentInChildren<StatePlugin> ().Service.Id;
		// The byte cast keeps only the low 8 bits: a level of 300 is stored as 44, while the robot
		// trigger still receives 300.
		info.level = (byte)value_;
		// The service codes Less as 5 and others as 1, but the robot command below sends the raw
		// enum value.
		info.comparison = (byte)( ( comparison_ == Trigger.Comparison.Less ) ? StateService.TriggerComparison.Less : StateService.TriggerComparison.More );
		service.Microphone = info;
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger( ( int id ) => {
			RoboInterface.Robo_1_1_SetSoundTrigger( id, trigger.elementNumber, (int)comparison_, value_ );
		} );
	}

	public override TriggerXml CreateTriggerXml()
	{
		// The comparison is saved as its int enum value, the same number the robot command gets,
		// and ReadTriggerXml casts it straight back.
		return new SoundTriggerXml { type = trigger.type, index = trigger.elementNumber, value = value_, comparison = (int)comparison_ };
	}

	public override void ReadTriggerXml (TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		SoundTriggerXml temp = (SoundTriggerXml)xml;
		value = temp.value;
		comparison = (Trigger.Comparison) temp.comparison;
	}

	public class SoundTriggerXml : TriggerXml {
		[XmlAttribute("value")]
		public int value;
		[XmlAttribute("comparison")]
		public int comparison;
	}
}
