/*
 * Saves, renames and lists code projects as XML files in the app's persistent data folder. Save
 * gathers the scene: active top-level states with their actions and nested substates, connected
 * transitions with their triggers, the motor rotations and reverse flag, and the start state's id.
 * Load reads each .xml file back, skips any that fail to parse, and returns them newest first. The
 * static current field carries the chosen project into the next scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
//======================================================================
// ProjectCode
//======================================================================
public class ProjectCode {
  #region Constants
  public const string Folder = "/Projects/Code/";
  #endregion

  #region Variables
  public static ProjectCodeXml current;
  #endregion

  #region Methods
  /// <summary>
  /// Rewrites the whole file at xml.path with the new name, and File.Create truncates the old
  /// contents. The file name is kept, so the path and the name can differ afterwards.
  /// </summary>
  public static void Rename(ProjectCodeXml xml, string name) {
    xml.name = name;
    using(FileStream fileStream = File.Create(xml.path)) {
      XmlSerializer serializer = new XmlSerializer(typeof(ProjectCodeXml));
      serializer.Serialize(fileStream, xml);
    }
  }

  /// <summary>
  /// Returns the first free path: for name robot this is robot.xml if that is unused, else
  /// robot0.xml, robot1.xml and so on. The folder is created first so the later write can succeed.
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

  public static ProjectCodeXml Save(string name, string path) {
    // A null path gives a new file, while a given path overwrites that project.
    if(path == null) path = PathForName(name);

    ProjectCodeXml xml = new ProjectCodeXml();
    xml.path = path;
    xml.name = name;

    ProgramPointer programPointer = GameObject.FindObjectOfType<ProgramPointer>();
    if(programPointer) {
      // The start id is the in plugin id of the state that holds the program pointer. Without a
      // pointer, startId keeps its default.
      xml.startId = programPointer.GetComponentInParent<State>().GetInPlugin().Service.Id;
    }

    // Only the root canvas's StateContainer supplies top-level states. Nested states are reached
    // through BuildStateXml.
    StateContainer stateContainer = GameObject.FindObjectOfType<Canvas>().rootCanvas.GetComponentInChildren<StateContainer>();

    // Build state xml structure
    List<State> states = new List<State>(stateContainer.states);
    foreach(State state in states) {
      if(state.gameObject.activeInHierarchy)
      xml.states.Add(BuildStateXml(state));
    }

    Transition[] transitions = GameObject.FindObjectsOfType<Transition>();
    foreach(Transition transition in transitions) {
      // A transition that lacks either end is not saved.
      if(transition.from && transition.to) {
        TransitionXml transitionXml = BuildTransitionXml(transition);

        foreach(Trigger trigger in transition.Triggers) {
          transitionXml.triggers.Add(trigger.GetComponent<DataHolder>().CreateTriggerXml());
        }

        xml.transitions.Add(transitionXml);
      }
    }

    MotorSetup motorSetup = GameObject.FindObjectOfType<MotorSetupWindow>().MotorSetup;
    for(int i = 0; i < Module.NumberForType(ModuleType.Motor); i++) {
      xml.motorSetup.rotations.Add(motorSetup.GetRotation(i));
    }
    xml.motorSetup.reverse = motorSetup.reverse;

    using(FileStream file = File.Create(path)) {
      XmlSerializer serializer = new XmlSerializer(typeof(ProjectCodeXml));
      serializer.Serialize(file, xml);
    }
    return xml;
  }

  /// <summary>
  /// Recurses through StateContainer children, so the XML nesting follows the scene hierarchy.
  /// Substates are saved whether or not they are active.
  /// </summary>
  static StateXml BuildStateXml(State state) {
    // Create StateXml
    StateXml stateXml = new StateXml();
    stateXml.x = state.transform.localPosition.x;
    stateXml.y = state.transform.localPosition.y;
    stateXml.loop = state.GetComponent<LoopStateContainer>() != null;
    stateXml.id = state.GetInPlugin().Service.Id;

    // Create xml actions
    ActionContainer actionContainer = state.GetComponent<ActionContainer>();
    if(actionContainer != null) {
      foreach(Action action in actionContainer.Actions) {
        ActionXml actionXml = action.GetComponent<DataHolder>().CreateActionXml();
        stateXml.actions.Add(actionXml);
      }
    }

    // Create xml for substates
    StateContainer substateContainer = state.GetComponent<StateContainer>();
    if(substateContainer != null) {
      foreach(State substate in substateContainer.states) {
        stateXml.states.Add(BuildStateXml(substate));
      }
    }

    return stateXml;
  }

  static TransitionXml BuildTransitionXml(Transition transition) {
    TransitionXml transitionXml = new TransitionXml();
    // The from end is recorded as the source's out plugin id, and the to end as the target's in
    // plugin id, which is the same id BuildStateXml stores for each state.
    transitionXml.from = transition.from.GetOutPlugin().Service.Id;
    transitionXml.to = transition.to.GetInPlugin().Service.Id;
    transitionXml.op = transition.or ? "or" : "and";
    return transitionXml;
  }

  public static List<ProjectCodeXml> Load() {
    List<ProjectCodeXml> xmlList = new List<ProjectCodeXml>();
    string[] files;
    try {
      Debug.Log("path=" + Application.persistentDataPath + Folder);
      // A missing folder throws here and yields an empty list.
      files = Directory.GetFiles(Application.persistentDataPath + Folder, "*.xml");
    }
    catch(System.Exception e) {
      Debug.Log("Load exception: " + e.Message);
      return xmlList;
    }

    foreach(string file in files) {
      try {
        using(FileStream stream = File.Open(file, FileMode.Open)) {
          XmlSerializer serializer = new XmlSerializer(typeof(ProjectCodeXml));
          ProjectCodeXml xml = (ProjectCodeXml)serializer.Deserialize(stream);
          xml.path = file;
          // Path and date are XmlIgnore, so they are refilled from the file after parsing.
          xml.date = File.GetLastWriteTime(file);
          xmlList.Add(xml);
        }
      }
      catch(System.Exception) {
        // File probably not valid xml
        continue;
      }
    }
    xmlList.Sort(delegate(ProjectCodeXml x, ProjectCodeXml y) {
      // The negated comparison orders by last write time, newest first.
      return -x.date.CompareTo(y.date);
    });

    return xmlList;
  }
  #endregion
}
