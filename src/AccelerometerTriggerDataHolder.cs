/*
 * Stores the condition of an accelerometer trigger, shows it on an icon, and turns it into a robot
 * trigger call or an XML record, both of which carry the condition as its int value.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class AccelerometerTriggerDataHolder : DataHolder
{
	public Image icon;
	public Sprite[] sprites;

	public enum Condition:int {
		PutDown =  0,
		PickUp = 1,
		Movement = 2
	}

	private Condition condition_ = Condition.PickUp;
	public Condition condition
	{
		get { return condition_; }
		set {
			condition_ = value;
			// Sprites are indexed by the enum value, so PickUp (1) shows sprites[1], and a stored
			// value outside 0 to 2 throws here.
			icon.sprite = sprites[(int)value];
		}
	}

	public override StateMachine.Trigger GetStateMachineTrigger()
	{
		return new StateMachine.Trigger ((id) => {
			RoboInterface.Robo_1_1_SetAccelerometerTrigger (id, this.trigger.elementNumber, (int)condition);
		});
	}

	public override TriggerXml CreateTriggerXml()
	{
		return new AccelerometerTriggerXml {
			type = trigger.type,
			index = trigger.elementNumber,
			condition = (int)condition
		};
	}

	public override void ReadTriggerXml(TriggerXml xml)
	{
		base.ReadTriggerXml (xml);
		AccelerometerTriggerXml axml = (AccelerometerTriggerXml)xml;
		condition = (Condition)axml.condition;
	}

	public class AccelerometerTriggerXml : TriggerXml
	{
		[XmlAttribute("condition")]
		public int condition;
	}
}
