/*
 * Controls the challenge screen, driven by the static current index set before the workspace scene
 * loads. Start enables that challenge and greys out the categories its bitmask excludes. Preview
 * toggling runs or stops the reference program, and robot events keep the play button and the
 * available sound creators in step. Most handlers do nothing while current is out of range, as
 * with -1 outside a challenge.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengeSelector : MonoBehaviour {
    public Challenge[] challenges;

    public GameObject progressBar;

    public Image previewButton;

    public Sprite previewPause;

    Sprite previewPlay;

    public GameObject success;

    public Button[] categories;

    bool running;

    public static int current = -1;

    public GameObject reward;

    public GameObject[] rewards;

    public static bool solved;

    void Start() {
        previewPlay = previewButton.sprite;

        success.SetActive(false);
        reward.SetActive(false);

        if (current >= 0 && current < challenges.Length) {
            challenges[current].gameObject.SetActive(true);
            previewButton.gameObject.SetActive(true);

            for (int i = 0; i < categories.Length; i++) {
                // Bit i of the challenge's mask enables button i: with 5 (0b101), buttons 0 and 2
                // stay active and button 1 turns grey.
                var available = (challenges[current].availableCategories & (1 << i)) != 0;

                categories[i].interactable = available;

                if (!available) categories[i].targetGraphic.color = Color.gray;
            }
        }

        RoboInterface.RunProgramEvent += RunProgramChanged;
        RoboInterface.SoundsEvent += SoundsChanged;
    }

    void SoundsChanged(byte[] sounds) {
        if (current < 0 || current >= challenges.Length) return;

        // It must wait until it is re-enabled.
        StartCoroutine(HideSounds());
    }

    IEnumerator HideSounds() {
        // One frame later the creators are looked up again, and sound creators whose element-index
        // bit is clear in availableSounds are hidden; mask 3 keeps indices 0 and 1.
        yield return null;

        if (current < 0) yield break;

        var creators = FindObjectsOfType<ObjectCreator>();
        foreach (var creator in creators) {
            if (creator.prefab.GetComponent<SoundAction>() == null) continue;

            creator.gameObject.SetActive((challenges[current].availableSounds & (1 << creator.elementIndex)) != 0);
        }
    }

    void OnDestroy() { RoboInterface.RunProgramEvent -= RunProgramChanged; RoboInterface.SoundsEvent -= SoundsChanged; }

    /// <summary>
    /// Flips running and the play/pause sprite together, so later robot reports can be compared
    /// against running.
    /// </summary>
    public void TogglePreview() {
        if (current >= 0 && current < challenges.Length) {
            running = !running;
            previewButton.sprite = running ? previewPause : previewPlay;
            if (running) {
                challenges[current].Run();
            } else {
                challenges[current].Stop();
            }
        }
    }

    void RunProgramChanged(byte run) {
        // Toggles only when the robot's run flag disagrees with running, so a program stopped on
        // the robot side resets the button and a matching report does nothing.
        if (running != (run != 0 ? true : false)) TogglePreview();
    }

    public void CheckSolution() {
        if (current >= 0 && current < challenges.Length && challenges[current].CompareSolution())
            success.SetActive(true);
    }

    public void ShowReward() {
        reward.SetActive(true);
        for (int i = 0; i < rewards.Length; i++) {
            // Shows the first rewards entries: a count of 2 shows only rewards[0] and rewards[1].
            rewards[i].SetActive(i < challenges[current].rewards);
        }
    }

    public void SaveAndExit() {
        if (current >= 0 && current < challenges.Length) {
            // solved is true only while WorkspaceCode.SaveAndExit runs; current is then cleared to
            // -1.
            solved = true;
            FindObjectOfType<WorkspaceCode>().SaveAndExit();
            solved = false;
            current = -1;
        }
    }
}
