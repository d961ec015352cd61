/*
 * Root XML shape of a live project: a name attribute and a controls list. Path and date are
 * XmlIgnore and are filled in by ProjectLive.Load.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
//======================================================================
// ProjectLiveXml
//======================================================================
[XmlRoot("project")]
public class ProjectLiveXml {
  #region Variables
  [XmlIgnore]
  public string path;
  [XmlIgnore]
  public DateTime date;
  [XmlAttribute("name")]
  public string name;
  [XmlArray("controls")]
  [XmlArrayItem("control")]
  public List<ControlXml> controls = new List<ControlXml>();
  #endregion
}
