/*
 * Holds the speed, reverse flag and kp and kd gains of a line-tracking block. The action builds
 * motor and direction bitmasks from the motor setup window, the same way the drive block does, and
 * sends them with its element number, speed and gains. Saving marks both gains as present, and
 * loading checks those marks.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class LinetrackerDataHolder : DataHolder
{
	private int speed_ = 100;
	public int speed
	{
		get { return speed_; }
		set { speed_ = value; }
	}

	public int kp;
	public int kd;

	public bool reverse = false;

	protected override void Awake()
	{
		base.Awake ();
	}

	public override StateMachine.Action GetStateMachineAction()
	{
		return new StateMachine.Action ((id) => {
			int motors = 0;
			int dir = 0;
			// Looked up on every run of the action, and a scene without a MotorSetupWindow throws
			// here.
			var motorSetup = GameObject.FindObjectOfType<MotorSetupWindow>().MotorSetup;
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
				// Flips every bit of dir, as in Drive. Only the bits set in motors should matter.
				dir = ~dir;
			}
			RoboInterface.Robo_1_1_SetLinetracker (id, action.elementNumber, motors, dir, speed, kp, kd);
		});
	}

	public override ActionXml CreateActionXml()
	{
		return new LinetrackerXml {
			type = action.type,
			index = action.elementNumber,
			reverse = reverse,
			speed = speed,
			kp = kp,
			kpSpecified = true,
			kd = kd,
			kdSpecified = true
		};
	}

	public override void ReadActionXml(ActionXml xml)
	{
		base.ReadActionXml (xml);
		reverse = ((LinetrackerXml)xml).reverse;
		speed = ((LinetrackerXml)xml).speed;
		// A block saved without its gains keeps the prefab's.
		if (((LinetrackerXml)xml).kpSpecified) kp = ((LinetrackerXml)xml).kp;
		if (((LinetrackerXml)xml).kdSpecified) kd = ((LinetrackerXml)xml).kd;
	}

	public class LinetrackerXml : ActionXml
	{
		[XmlAttribute("speed")]
		public int speed;

		[XmlAttribute("reverse")]
		public bool reverse;

		[XmlAttribute("kp")]
		public int kp;
		/// <summary>
		/// XmlSerializer treats a public bool named after a member plus Specified as that member's
		/// presence flag, writing kp only when the flag is true and setting the flag when it reads
		/// the attribute, so an absent kp leaves it false.
		/// </summary>
		[XmlIgnore]
		public bool kpSpecified;

		[XmlAttribute("kd")]
		public int kd;
		[XmlIgnore]
		public bool kdSpecified;
	}
}
