/*
 * Holds a light trigger's comparison and threshold. It saves and loads them as XML attributes. It
 * writes them into a StateService for the target state of the parent Transition. It also builds a
 * state machine trigger that sends them to the robot as a converted command value.
 */
using UnityEngine;
using System.Xml.Serialization;

public class LightTriggerDataHolder : DataHolder
{
	private Trigger.Comparison comparison_;
	/// <summary>
	/// The threshold appears to be on a 0 to 100 scale, judging from commandValue; the default is
	/// 50.
	/// </summary>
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
		// Points the service at the Id of the state the parent transition leads to.
		service.LightTransition = t.to.GetComponentInChildren<StatePlugin> ().Service.Id;
		// The cast to byte keeps only the low 8 bits, so values above 255 wrap.
		service.LightValue = (byte)value_;
	}

	int commandValue {
		get
		{
			// 100 is special-cased because the formula would divide by zero.
			if( value == 100 )
				return 65535;
			// ln((100+v)/(100-v)) times 5000/3, rounded. For example, 50 gives ln 3 times 1666.7,
			// which is 1831, and 0 gives 0.
			return Mathf.RoundToInt( Mathf.Log( ( 100.0f + value ) / ( 100.0f - value ) ) * 5000.0f / 3.0f );
		}	
	}
	
	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger( ( int id ) => {
			RoboInterface.Robo_1_1_SetLightTrigger( id, trigger.elementNumber, (int)comparison_, commandValue );
		} );
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new LightTriggerXml { type = trigger.type, index = trigger.elementNumber, value = value_, comparison = (int)comparison_ };
	}

	public override void ReadTriggerXml (TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		LightTriggerXml temp = (LightTriggerXml)xml;
		value = temp.value;
		comparison = (Trigger.Comparison) temp.comparison;
	}

	public class LightTriggerXml : TriggerXml {
		[XmlAttribute("value")]
		public int value;
		[XmlAttribute("comparison")]
		public int comparison;
	}
}
