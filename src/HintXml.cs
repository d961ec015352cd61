/*
 * Holds a hint's text, size, position and offset as XML attributes. Any float attribute missing
 * from the file stays at zero.
 */
using System.Xml.Serialization;

public class HintXml
{
	[XmlAttribute("text")]
	public string text;
	[XmlAttribute("width")]
	public float width;
	[XmlAttribute("height")]
	public float height;
	[XmlAttribute("x")]
	public float x;
	[XmlAttribute("y")]
	public float y;
	[XmlAttribute("offsetx")]
	public float offsetx;
	[XmlAttribute("offsety")]
	public float offsety;
}
