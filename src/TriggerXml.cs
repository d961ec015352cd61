/*
 * Gives the base XML form of one transition trigger: type name and index attributes plus an
 * optional hint element.
 */
using System.Xml.Serialization;

/// <summary>
/// Each XmlInclude registers a trigger type that XmlSerializer must accept where a TriggerXml is
/// expected. Such elements are written and read with an xsi:type marker.
/// </summary>
[XmlInclude(typeof(ClickedTriggerDataHolder.ClickedTriggerXml))]
[XmlInclude(typeof(ClockTriggerDataHolder.ClockTriggerXml))]
[XmlInclude(typeof(LightTriggerDataHolder.LightTriggerXml))]
[XmlInclude(typeof(MotionTriggerDataHolder.MotionTriggerXml))]
[XmlInclude(typeof(ObstacleTriggerDataHolder.ObstacleTriggerXml))]
[XmlInclude(typeof(SoundTriggerDataHolder.SoundTriggerXml))]
[XmlInclude(typeof(TemperatureTriggerDataHolder.TemperatureTriggerXml))]
[XmlInclude(typeof(TimerTriggerDataHolder.TimerTriggerXml))]
[XmlInclude(typeof(LimiterTriggerDataHolder.LimiterTriggerXml))]
[XmlInclude(typeof(LinetrackerTriggerDataHolder.LinetrackerTriggerXml))]
[XmlInclude(typeof(AccelerometerTriggerDataHolder.AccelerometerTriggerXml))]
public class TriggerXml
{
	[XmlAttribute("type")]
	public string type;
	[XmlAttribute("index")]
	public int index;
	[XmlElement("hint")]
	public HintXml hint;
}
