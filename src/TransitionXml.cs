/*
 * Links two state ids, from and to, with an operator string and a list of triggers under a
 * triggers element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class TransitionXml
{
	[XmlAttribute("from")]
	public int from;
	[XmlAttribute("to")]
	public int to;
	[XmlAttribute("operator")]
	public string op;
	[XmlArray("triggers")]
	[XmlArrayItem("trigger")]
	public List<TriggerXml> triggers = new List<TriggerXml>();
}
