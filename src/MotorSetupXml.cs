/*
 * Serialises the motor setup as a reverse flag and a rotations element, with one rotation child
 * per list entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class MotorSetupXml
{
	[XmlAttribute("reverse")]
	public bool reverse;
	[XmlArray("rotations")]
	[XmlArrayItem("rotation")]
	public List<MotorController.Rotation> rotations = new List<MotorController.Rotation>();
}
