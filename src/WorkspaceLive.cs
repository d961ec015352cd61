using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Controller of the live workspace: the grid of controls, its hint and its play button.
/// </summary>
public class WorkspaceLive : MonoBehaviour {
    public static bool projectChanged = false;

    public GameObject hint;
    public GameObject noEmptySpaceMessage;
    public GameObject playButton;

    public InputField projectName;
    public Sprite playSprite;
    public Sprite stopSprite;
    /// <summary>
    /// Hidden while playing, such as the creator menu and the delete area.
    /// </summary>
    public GameObject[] hideOnPlay;

    private bool playing;

    /// <summary>
    /// True while the controls drive the robot instead of being edited.
    /// </summary>
    public bool Playing {
        get { return playing; }
    }

    // Loads in Awake, before ComponentCreator.Start links the loaded components to their buttons.
    void Awake() {
        projectChanged = false;
        // The controls start from zero, so the last panel's values are not sent again.
        RemoteService.Instance.Clear();
        if (ProjectLive.current != null) {
            LoadProject(ProjectLive.current);
        }
        if (WorkshopSelector.current >= 0) {
            LoadProject("Live/Workshop" + WorkshopSelector.current + ".xml");
            projectChanged = false;
        }
    }

    public void LoadProject(string name) {
        StartCoroutine(LoadXML(name));
    }

    private IEnumerator LoadXML(string name) {
        string path = Path.Combine(Application.streamingAssetsPath, name);
        string contents = null;
        if (path.Contains("://")) {
            UnityWebRequest www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();
            contents = www.downloadHandler.text;
        } else
            contents = File.ReadAllText(path);
        try {
            XmlSerializer serializer = new XmlSerializer(typeof(ProjectLiveXml));
            ProjectLiveXml xml = (ProjectLiveXml)serializer.Deserialize(new StringReader(contents));
            LoadProject(xml);
        } catch (Exception) {

        }
    }

    /// <summary>
    /// Each control is created by the button of its type and index, as that button would create it,
    /// in its saved cell or, if that is taken or off the grid, the first free one.
    /// </summary>
    public void LoadProject(ProjectLiveXml xml) {
        projectChanged = true;
        projectName.text = xml.name;
        Grid grid = FindObjectOfType<Grid>();
        ComponentCreator[] creators = Resources.FindObjectsOfTypeAll<ComponentCreator>();
        foreach (ControlXml c in xml.controls) {
            foreach (ComponentCreator creator in creators) {
                if (creator.prefab.GetComponent<ControlData>().type != c.type || creator.componentIndex != c.index) {
                    continue;
                }
                creator.prefab.componentIndex = c.index;
                creator.prefab.index = c.index;
                creator.prefab.creator = creator;
                RoboComponent component = Instantiate(creator.prefab);
                component.transform.SetParent(grid.transform, false);
                component.x = c.x;
                component.y = c.y;
                grid.PlaceComponent(component, false);
                component.GetComponent<ControlData>().ReadControlXml(c);
                hint.SetActive(false);
                playButton.GetComponent<Button>().interactable = true;
                break;
            }
        }
    }

    /// <summary>
    /// Playing gives every component its controls and stops its editing; stopping sends the motors'
    /// zeros at once, so they stop even if the scene is left before the next send.
    /// </summary>
    public void TogglePlay() {
        playing = !playing;
        if (playing) {
            RemoteService.Instance.ClearFlags();
        }
        foreach (RoboComponent component in FindObjectsOfType<RoboComponent>()) {
            component.EnableControls(playing);
            component.enabled = !playing;
        }
        if (!playing) {
            RemoteService.Instance.Send();
        }
        playButton.GetComponent<Image>().sprite = playing ? stopSprite : playSprite;
        foreach (GameObject go in hideOnPlay) {
            go.SetActive(!playing);
        }
    }

    /// <summary>
    /// Saves a changed project, in its own file if it was opened from one, and goes back to its
    /// list in my_robot.
    /// </summary>
    public void Exit() {
        if (playing) {
            TogglePlay();
        }
        if (projectChanged) {
            ProjectLive.Save(projectName.text, ProjectLive.current != null ? ProjectLive.current.path : null);
        }
        MyRobot.ScreenOnStartup = WorkshopSelector.current < 0 ? 3 : 1;
        SceneManager.LoadScene("my_robot");
    }
}
