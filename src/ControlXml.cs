/*
 * Describes one placed control for XML as attributes: a type string, an index, x and y position,
 * and horizontal and vertical alignment. The XmlInclude attributes let the serializer handle
 * MotorData.MotorXml and DriveData.DriveXml instances held as ControlXml.
 */
using System.Xml.Serialization;
//======================================================================
// ControlXml
//======================================================================
[XmlInclude(typeof(MotorData.MotorXml))]
[XmlInclude(typeof(DriveData.DriveXml))]
public class ControlXml {
  #region Constants
  public enum HorizontalAlign {
    Left, Center, Right
  }

  public enum VerticalAlign {
    Bottom, Center, Top
  }
  #endregion

  #region Variables
  [XmlAttribute("type")]
  public string type;
  [XmlAttribute("index")]
  public int index;
  [XmlAttribute("x")]
  public int x;
  [XmlAttribute("y")]
  public int y;
  [XmlAttribute("alignx")]
  public HorizontalAlign alignx;
  [XmlAttribute("aligny")]
  public VerticalAlign aligny;
  #endregion
}
