/*
 * Stores one saved state: its position, loop flag, id and actions, plus nested child states
 * serialised recursively under a states element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class StateXml
{
	[XmlAttribute("x")]
	public float x;
	[XmlAttribute("y")]
	public float y;
	[XmlAttribute("loop")]
	public bool loop;
	[XmlAttribute("id")]
	public int id;
	[XmlArray("actions")]
	[XmlArrayItem("action")]
	public List<ActionXml> actions = new List<ActionXml>();
	[XmlArray("states")]
	[XmlArrayItem("state")]
	public List<StateXml> states = new List<StateXml>();
}
