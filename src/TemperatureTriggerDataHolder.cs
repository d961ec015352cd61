/*
 * Holds a temperature trigger's comparison and value. It saves them as XML attributes and writes
 * the value and the target state's Id into a StateService for the parent Transition. Unlike the
 * light trigger, it saves no element index.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TemperatureTriggerDataHolder : DataHolder
{
	private Trigger.Comparison comparison_;
	private int value_;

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

		service.TemperatureTransition = t.to.GetComponentInChildren<StatePlugin> ().Service.Id;
		// The byte cast wraps values outside 0 to 255, e.g. 300 becomes 44.
		service.TemperatureValue = (byte)value;
	}

    public override TriggerXml CreateTriggerXml()
    {
        return new TemperatureTriggerXml { type = trigger.type, value = value_, comparison = (int)comparison_ };
    }

    public override void ReadTriggerXml(TriggerXml xml)
    {
        // base.ReadTriggerXml is not called here, matching CreateTriggerXml, which writes no
        // index.
        TemperatureTriggerXml temp = (TemperatureTriggerXml)xml;
        value = temp.value;
        comparison = (Trigger.Comparison)temp.comparison;
    }

    public class TemperatureTriggerXml : TriggerXml
    {
        [XmlAttribute("value")]
        public int value;
        [XmlAttribute("comparison")]
        public int comparison;
    }
}
