/*
 * Holds the distance, speed and reverse flag of a drive block that moves several motors at once.
 * The distance setter shows the magnitude, or ∞ above 100, and picks a sprite by sign. The action
 * builds motor and direction bitmasks from the motor setup window and sends them with a signed
 * speed and the absolute distance.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class DriveDataHolder : DataHolder
{
	public Text label;
	public Image icon;
	public Sprite positive, negative;

	private int distance_;
	public int distance
	{
		get { return distance_; }
		set {
			distance_ = value;
			int magnitude = Mathf.Abs (value);
			if (magnitude > 100) {
				label.text = "∞";
			} else {
				label.text = magnitude.ToString ();
			}
			if (value < 0) {
				icon.sprite = negative;
			} else {
				icon.sprite = positive;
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
		// Goes through the setter, so the label and icon show 20 before any load.
		distance = 20;
	}

	public override void RefreshService(StateService service)
	{
				
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			int motors = 0;
			int dir = 0;
			// Looked up each time the action runs, and a scene without a MotorSetupWindow throws
			// here.
			var motorSetup = GameObject.FindObjectOfType<MotorSetupWindow>().MotorSetup;
			// motors marks the motors that take part. dir marks those set to Right, and Left motors
			// keep a 0 bit.
			for (int i = 0; i < Module.NumberForType(ModuleType.Motor); i++) {
				if (!Module.ModuleAvailable(ModuleType.Motor, i))
					continue;
				if (motorSetup.GetRotation(i) == MotorController.Rotation.Left) {
					motors |= 1 << i;
				} else if (motorSetup.GetRotation(i) == MotorController.Rotation.Right) {
					motors |= 1 << i;
					dir |= 1 << i;
				}
			}
			if (reverse) {
				// Inverts every bit, including bits above the motor count, so the receiver has to
				// mask dir with motors.
				dir = ~dir;
			}
			// The sign of distance sets the sign of speed, so distance -30 with speed 100 sends
			// -100 and 30.
			RoboInterface.Robo_1_1_SetDrive (id, motors, dir, speed_ * (int)Mathf.Sign(distance_), 88, Mathf.Abs(distance_));
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new DriveActionXml {
			type = action.type,
			distance = distance,
			speed = speed,
			reverse = reverse
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		DriveActionXml dxml = (DriveActionXml)xml;
		distance = dxml.distance;
		speed = dxml.speed;
		reverse = dxml.reverse;
	}

	public class DriveActionXml : ActionXml
	{
		[XmlAttribute("distance")]
		public int distance;
		[XmlAttribute("speed")]
		public int speed;
		[XmlAttribute("reverse")]
		public bool reverse;
	}
}
