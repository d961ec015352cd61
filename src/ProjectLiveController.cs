/*
 * Builds the live project gallery much like the code gallery does: one card per saved live project
 * with name, date and an optional PNG preview. Cards for paths not seen on an earlier visit play
 * an animation. Cell size scales with this object's rect. The Load methods set ProjectLive.current
 * and the workshop selector, then open the live scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//======================================================================
// ProjectLiveController
//======================================================================
public class ProjectLiveController : MonoBehaviour {
  #region Variables
  public GameObject cardLargePrefab;
  public GameObject cardSmallPrefab;
  GameObject cardPrefab;
  public GridLayoutGroup container;
  static List<string> paths;
  #endregion

  #region MonoBehaviour
  void Start() {
    cardPrefab = cardLargePrefab;

    RectTransform rectTransform = GetComponent<RectTransform>();
    if(DeviceScaler.SmallScreen) {
      // Cells take a fraction of the panel's width and height, a larger one on small screens. For
      // a 1000 by 800 rect they are 315 by 252 on small screens, and 273 by 218.4 otherwise.
      container.cellSize = new Vector2(rectTransform.rect.width * 0.315f, rectTransform.rect.height * 0.315f);
    }
    else {
      container.cellSize = new Vector2(rectTransform.rect.width * 0.273f, rectTransform.rect.height * 0.273f);
    }

    // Don't cap at 30 fps
    Application.targetFrameRate = 60;

    List<ProjectLiveXml> xmlList = ProjectLive.Load();
    bool firstTime = false;
    // This paths list is static and separate from the code gallery's list.
    if(paths == null) {
      paths = new List<string>();
      firstTime = true;
    }

    for(int i = 0; i < xmlList.Count; i++) {
      try {
        ProjectLiveXml xml = xmlList[i];
        GameObject card = GameObject.Instantiate(cardPrefab);
        card.transform.SetParent(container.transform, false);
        CardLive cardLive = card.GetComponentInChildren<CardLive>();
        Texture texture = null;
        Debug.Log(xml.path);
        if(File.Exists(xml.path + ".png")) {
          byte[] bytes = File.ReadAllBytes(xml.path + ".png");
          Texture2D tex = new Texture2D(0, 0, TextureFormat.RGB24, false);
          tex.LoadImage(bytes);
          texture = tex;
        }

        cardLive.SetName(xml.name);
        cardLive.SetDate(xml.date);
        cardLive.SetPreview(texture);
        cardLive.xml = xml;
        if(firstTime) {
          paths.Add(xml.path);
        }
        else if(!paths.Contains(xml.path)) {
          cardLive.ShowAnimation();
          paths.Add(xml.path);
        }
      }
      catch(System.Exception e) {
        Debug.Log("ProjectController Start exception: " + e.Message);
      }
    }
  }
  #endregion

  #region API
  /// <summary>
  /// Removes a path so that a later file there counts as new.
  /// </summary>
  public static void RemovePath(string path) {
    paths.Remove(path);
  }

  public void NewProject() {
    LoadProject(null);
  }

  /// <summary>
  /// Null opens an empty live project.
  /// </summary>
  public void LoadProject(ProjectLiveXml xml) {
    ProjectLive.current = xml;
    WorkshopSelector.current = -1;
    SceneManager.LoadScene("live");
  }

  public void LoadTutorial(int index) {
    ProjectLive.current = null;
    WorkshopSelector.current = -1;
    SceneManager.LoadScene("live");
  }

  /// <summary>
  /// The index selects the workshop, and no saved project is set.
  /// </summary>
  public void LoadWorkshop(int index) {
    ProjectLive.current = null;
    WorkshopSelector.current = index;
    SceneManager.LoadScene("live");
  }
  #endregion
}
