/*
 * Holds two angles and a speed for a servo block. The label shows one angle when the two match and
 * the range low:high otherwise. The service gets the first angle and the speed, and the action
 * sends a random angle between the two.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class ServoDataHolder : DataHolder
{
	public Text label;

	private int angle_;
	public int angle
	{
		get { return angle_; }
		set {
			angle_ = value;
			UpdateIcon ();
		}
	}

	private int angle2_;
	public int angle2
	{
		get { return angle2_; }
		set {
			angle2_ = value;
			UpdateIcon ();
		}
	}

	private void UpdateIcon ()
	{
		if (angle_ == angle2_) {
			label.text = angle_.ToString ();
		} else {
			// Angles 90 and 30 show as 30:90, whatever order they are set in.
			label.text = Mathf.Min(angle_, angle2_) + ":" + Mathf.Max(angle_, angle2_);
		}
	}

	private int speed_ = 100;
	public int speed
	{
		get { return speed_; }
		set { speed_ = value; }
	}

	public override void RefreshService(StateService service)
	{
        var servos = service.Servos;
        // Only angle_ is used here, cast to a signed byte.
        servos[0].position = (sbyte)angle_;
        servos[0].speed = (byte)speed;
        service.Servos = servos;
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			// Float Random.Range can return either end, and the result is rounded, so angles 30
			// and 31 can send 30 or 31.
			RoboInterface.Robo_1_1_SetServo (id, action.elementNumber, Mathf.RoundToInt (UnityEngine.Random.Range((float)angle_, (float)angle2_)));
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new ServoActionXml {
			type = action.type,
			index = action.elementNumber,
			angle = angle,
			angle2 = angle2,
			speed = speed
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		ServoActionXml sxml = (ServoActionXml)xml;
		action.elementNumber = sxml.index;
		angle = sxml.angle;
		angle2 = sxml.angle2;
		speed = sxml.speed;
	}

	public class ServoActionXml : ActionXml
	{
		[XmlAttribute("angle")]
		public int angle;
		[XmlAttribute("angle2")]
		public int angle2;
		[XmlAttribute("speed")]
		public int speed;
	}
}
