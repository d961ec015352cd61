/*
 * Saves, renames and lists live projects the same way ProjectCode handles code projects, but in a
 * separate folder. Save writes one ControlXml for each ControlData found in the scene. Load
 * returns every file that parses, newest first.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
//======================================================================
// ProjectLive
//======================================================================
public class ProjectLive {
  #region Constants
  public const string Folder = "/Projects/Live/";
  #endregion

  #region Variables
  public static ProjectLiveXml current;
  #endregion

  #region Methods
  /// <summary>
  /// Rewrites the file in place, so only the stored name changes and the file name stays.
  /// </summary>
  public static void Rename(ProjectLiveXml xml, string name) {
    xml.name = name;
    using(FileStream fileStream = File.Create(xml.path)) {
      XmlSerializer serializer = new XmlSerializer(typeof(ProjectLiveXml));
      serializer.Serialize(fileStream, xml);
    }
  }

  /// <summary>
  /// Uses the same numbering: name.xml first, then name0.xml, name1.xml and so on.
  /// </summary>
  static string PathForName(string name) {
    string dir = Application.persistentDataPath + Folder;
    Directory.CreateDirectory(dir);
    string path = dir + name;
    if(File.Exists(path + ".xml")) {
      int index = 0;
      while(File.Exists(path + index + ".xml")) {
        index++;
      }
      path += index;
    }
    path += ".xml";
    return path;
  }

  public static ProjectLiveXml Save(string name, string path) {
    // A null path creates a new file, while a given path overwrites that file.
    if(path == null) path = PathForName(name);

    ProjectLiveXml xml = new ProjectLiveXml();
    xml.path = path;
    xml.name = name;

    ControlData[] controls = GameObject.FindObjectsOfType<ControlData>();
    foreach(ControlData control in controls) {
      // Each control builds its own entry, and CreateControlXml is called with null.
      xml.controls.Add(control.CreateControlXml(null));
    }

    using(FileStream file = File.Create(path)) {
      XmlSerializer serializer = new XmlSerializer(typeof(ProjectLiveXml));
      serializer.Serialize(file, xml);
    }
    return xml;
  }

  public static List<ProjectLiveXml> Load() {
    List<ProjectLiveXml> xmlList = new List<ProjectLiveXml>();
    string[] files;
    try {
      Debug.Log("path=" + Application.persistentDataPath + Folder);
      // A missing folder ends the load with an empty list.
      files = Directory.GetFiles(Application.persistentDataPath + Folder, "*.xml");
    }
    catch(System.Exception e) {
      Debug.Log("Load exception: " + e.Message);
      return xmlList;
    }

    foreach(string file in files) {
      try {
        using(FileStream stream = File.Open(file, FileMode.Open)) {
          XmlSerializer serializer = new XmlSerializer(typeof(ProjectLiveXml));
          ProjectLiveXml xml = (ProjectLiveXml)serializer.Deserialize(stream);
          xml.path = file;
          // The date is the file's last write time, which both Save and Rename update.
          xml.date = File.GetLastWriteTime(file);
          xmlList.Add(xml);
        }
      }
      catch(System.Exception) {
        // File probably not valid xml
        continue;
      }
    }
    xmlList.Sort(delegate(ProjectLiveXml x, ProjectLiveXml y) {
      return -x.date.CompareTo(y.date);
    });

    return xmlList;
  }
  #endregion
}
