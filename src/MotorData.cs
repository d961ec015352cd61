using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Saves and restores the rotation of a single-motor control.
/// </summary>
public class MotorData : ControlData {

	private MotorController controller;

	protected override void Awake() {
		base.Awake();

		controller = GetComponent<MotorController>();
	}

	public override ControlXml CreateControlXml(ControlXml xml) {
		// As in DriveData, a passed xml must be a MotorXml.
		if (xml == null) {
			xml = new MotorXml();
		}
		base.CreateControlXml(xml);

		(xml as MotorXml).rotation = controller.rotation;

		return xml;
	}

	public override void ReadControlXml(ControlXml xml) {
		base.ReadControlXml(xml);

		controller.rotation = (xml as MotorXml).rotation;
	}

	public class MotorXml : ControlXml {
		[XmlAttribute("rotation")]
		public MotorController.Rotation rotation;
	}
}
