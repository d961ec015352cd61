/*
 * Acts as the root of a saved project XML. The name and start state id are attributes, followed by
 * state and transition lists and the motor setup. path and date are kept only at runtime and never
 * serialised.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("project")]
public class ProjectCodeXml
{
	[XmlIgnore]
	public string path;
	[XmlIgnore]
	public DateTime date;
	[XmlAttribute("name")]
	public string name;
	[XmlAttribute("start")]
	public int startId;
	[XmlArray("states")]
	[XmlArrayItem("state")]
	public List<StateXml> states = new List<StateXml>();
	/// <summary>
	/// The lists and motor setup start non-null, so a new project serialises with empty elements.
	/// </summary>
	[XmlArray("transitions")]
	[XmlArrayItem("transition")]
	public List<TransitionXml> transitions = new List<TransitionXml>();
	[XmlElement("motorsetup")]
	public MotorSetupXml motorSetup = new MotorSetupXml();
}
