/*
 * Saves and restores a drive control's motor setup: one rotation per motor slot plus the reverse
 * flag, stored in DriveXml.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class DriveData : ControlData {

	private MotorSetup setup;

	protected override void Awake() {
		base.Awake();

		setup = GetComponent<MotorSetup>();
	}

	public override ControlXml CreateControlXml(ControlXml xml) {
		if (xml == null) {
			xml = new DriveXml();
		}
		base.CreateControlXml(xml);

		// One entry is written per motor slot, in slot order, so list position i maps back to slot
		// i on load.
		for (int i = 0; i < Module.NumberForType(ModuleType.Motor); i++) {
			(xml as DriveXml).setup.Add(setup.GetRotation(i));
		}

		(xml as DriveXml).reverse = setup.reverse;

		return xml;
	}

	public override void ReadControlXml(ControlXml xml) {
		base.ReadControlXml(xml);

		// Entries are applied by list position; slots beyond the saved list keep their current
		// rotation.
		for (int i = 0; i < (xml as DriveXml).setup.Count; i++) {
			setup.SetRotation(i, (xml as DriveXml).setup[i]);
		}

		setup.reverse = (xml as DriveXml).reverse;
	}

	public class DriveXml : ControlXml {
		[XmlArray("setup"), XmlArrayItem("rotation")]
		public List<MotorController.Rotation> setup = new List<MotorController.Rotation>();

		[XmlAttribute("reverse")]
		public bool reverse;
	}
}
