/*
 * Challenge list button. It shows complete when its own solution file exists and active when it is
 * the first challenge or the previous one is solved; otherwise it is disabled. Clicking stores its
 * index and loads the workspace scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengeButton : MonoBehaviour {
    public int index;

    public Image button;

    public Sprite active;

    public Sprite complete;

    public Image arrow;

    public Sprite arrowActive;

    void Start() {
        if (System.IO.File.Exists(Challenge.PathForSolution(index))) {
            button.sprite = complete;
            if (arrow) arrow.sprite = arrowActive;
        } else if (index == 0 || System.IO.File.Exists(Challenge.PathForSolution(index - 1))) {
            button.sprite = active;
        } else {
            button.GetComponent<Button>().interactable = false;
        }
    }

    public void LoadChallenge() {
        ChallengeSelector.current = index;
        SceneManager.LoadScene("workspace");
    }
}
