/*
 * Describes one action inside a saved state for XML. It has a type name and an index as
 * attributes, plus an optional hint element.
 */
using System.Xml.Serialization;

/// <summary>
/// Each XmlInclude names an action type that XmlSerializer must recognise where an ActionXml is
/// expected. Such elements are written and read with an xsi:type marker.
/// </summary>
[XmlInclude(typeof(MoveDataHolder.MoveActionXml))]
[XmlInclude(typeof(ServoDataHolder.ServoActionXml))]
[XmlInclude(typeof(TurnDataHolder.TurnActionXml))]
[XmlInclude(typeof(LightDataHolder.LightActionXml))]
[XmlInclude(typeof(BlinkDataHolder.BlinkActionXml))]
[XmlInclude(typeof(ScreenDataHolder.ScreenActionXml))]
[XmlInclude(typeof(ScreenTextDataHolder.ScreenTextActionXml))]
[XmlInclude(typeof(NotificationDataHolder.NotificationActionXml))]
[XmlInclude(typeof(DriveDataHolder.DriveActionXml))]
[XmlInclude(typeof(WaitDataHolder.WaitActionXml))]
[XmlInclude(typeof(LinetrackerDataHolder.LinetrackerXml))]
public class ActionXml
{
	[XmlAttribute("type")]
	public string type;
	[XmlAttribute("index")]
	public int index;
	[XmlElement("hint")]
	public HintXml hint;
}
