/*
 * Fills the code project gallery on scene start with one card per saved project, newest first.
 * Each card shows the project's name and date, plus a preview read from the project path with .png
 * appended when that file exists. The static paths list outlives scene reloads, so on later visits
 * only projects not seen before play an animation. The Load methods set the static selectors and
 * then open the workspace or live scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
//======================================================================
// ProjectCodeController
//======================================================================
public class ProjectCodeController : MonoBehaviour {
  #region Variables
  public GameObject cardLargePrefab;
  public GameObject cardSmallPrefab;
  GameObject cardPrefab;
  public GridLayoutGroup container;
  static List<string> paths;
  #endregion

  #region MonoBehaviour
  void Start() {
    if (DeviceScaler.SmallScreen) {
      container.cellSize = new Vector2(605, 605);
      cardPrefab = cardSmallPrefab;
    }
    else {
      cardPrefab = cardLargePrefab;
    }

     // A chosen tutorial or a pending badge animation switches the pages view to page 1.
     if(TutorialSelector.current >= 0 || TutorialProjects.animateBadge >= 0) {
       FindObjectOfType<Pages>().SelectPage(1, false);
     }
    // Don't cap at 30 fps
    Application.targetFrameRate = 60;

    List<ProjectCodeXml> xmlList = ProjectCode.Load();
    bool firstTime = false;
    // Paths is null only on the first Start since launch. That visit records every current path
    // without animating any card.
    if(paths == null) {
      paths = new List<string>();
      firstTime = true;
    }

    for(int i = 0; i < xmlList.Count; i++) {
      try {
        ProjectCodeXml xml = xmlList[i];
        GameObject card = GameObject.Instantiate(cardPrefab);
        card.transform.SetParent(container.transform, false);
        CardCode cardCode = card.GetComponentInChildren<CardCode>();
        Texture texture = null;
        Debug.Log(xml.path);
        if(File.Exists(xml.path + ".png")) {
          byte[] bytes = File.ReadAllBytes(xml.path + ".png");
          // LoadImage resizes the texture to the decoded image, so the 0 by 0 starting size has no
          // effect.
          Texture2D tex = new Texture2D(0, 0, TextureFormat.RGB24, false);
          tex.LoadImage(bytes);
          texture = tex;
        }

        cardCode.SetName(xml.name);
        cardCode.SetDate(xml.date);
        cardCode.SetPreview(texture);
        cardCode.xml = xml;
        if(firstTime) {
          paths.Add(xml.path);
        }
        else if(!paths.Contains(xml.path)) {
          cardCode.ShowAnimation();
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
  /// Forgets a path so that a later file saved at the same path animates as new.
  /// </summary>
  public static void RemovePath(string path) {
    paths.Remove(path);
  }

  public void NewProject() {
    LoadProject(null);
  }

  /// <summary>
  /// Null opens an empty workspace. The other selectors are reset to -1 so that only the project is
  /// chosen.
  /// </summary>
  public void LoadProject(ProjectCodeXml xml) {
    ProjectCode.current = xml;
    TutorialSelector.current = -1;
    ChallengeSelector.current = -1;
    WorkshopSelector.current = -1;
    SceneManager.LoadScene("workspace");
  }

  public void LoadTutorial(int index) {
    ProjectCode.current = null;
    TutorialSelector.current = index;
    ChallengeSelector.current = -1;
    WorkshopSelector.current = -1;
    SceneManager.LoadScene("workspace");
  }

  public void LoadCodeWorkshop(int index) {
    ProjectCode.current = null;
    TutorialSelector.current = -1;
    ChallengeSelector.current = -1;
    WorkshopSelector.current = index;
    SceneManager.LoadScene("workspace");
  }

  /// <summary>
  /// Also clears ProjectLive.current and opens the live scene instead of the workspace.
  /// </summary>
  public void LoadPlayWorkshop(int index) {
    ProjectCode.current = null;
    ProjectLive.current = null;
    TutorialSelector.current = -1;
    ChallengeSelector.current = -1;
    WorkshopSelector.current = index;
    SceneManager.LoadScene("live");
  }
  #endregion
}
