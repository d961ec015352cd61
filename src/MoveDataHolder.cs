/*
 * Holds the distance, speed and reverse flag of a single motor block. The label shows the signed
 * distance, clipped to ±∞ beyond ±100. The service gets distance and speed as bytes, and the
 * action sends a speed whose sign comes from both distance and reverse.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class MoveDataHolder : DataHolder
{
	public Text label;

	private int distance_;
	public int distance
	{
		get { return distance_; }
		set {
			distance_ = value;
			if (value < -100) {
				label.text = "-∞";
			} else if (value > 100) {
				label.text = "∞";
			} else {
				label.text = value.ToString ();
			}
		}
	}

	public bool reverse = false;

	private int speed_ = 100;
	public int speed
	{
		get { return speed_; }
		set { speed_ = value; }
	}

	protected override void Awake()
	{
		base.Awake ();
		distance = 20;
	}

	public override void RefreshService(StateService service)
	{
        var motors = service.Motors;
        // The byte cast keeps the low 8 bits, so a distance of -20 is stored as 236.
        motors[0].distance = (byte)distance;
        motors[0].speed = (byte)speed;
        service.Motors = motors;
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			// Distance -30 and speed 100 with reverse set send speed 100 and distance 30, because
			// the two signs cancel.
			RoboInterface.Robo_1_1_SetMotor (id, action.elementNumber, speed_ * (int)Mathf.Sign(distance_) * (reverse ? -1 : 1), 88, Mathf.Abs(distance_));
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new MoveActionXml {
			type = action.type,
			index = action.elementNumber,
			distance = distance,
			speed = speed,
			reverse = reverse
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		MoveActionXml mxml = (MoveActionXml)xml;
		action.elementNumber = mxml.index;
		distance = mxml.distance;
		speed = mxml.speed;
		reverse = mxml.reverse;
	}

	public class MoveActionXml : ActionXml
	{
		[XmlAttribute("distance")]
		public int distance;
		[XmlAttribute("speed")]
		public int speed;
		[XmlAttribute("reverse")]
		public bool reverse;
	}
}
