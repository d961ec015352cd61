/*
 * Shows one tutorial entry: labels it by its one-based number and shows the completed or grey
 * badge from the saved flag. It then starts the chosen tutorial through the project controller.
 * When the firmware version equals one fixed value, it activates and starts the force-update
 * scenario instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialCard : MonoBehaviour
{
    public int index;
    public InputField name;
    public GameObject badgeGrey, badgeComplete;

    private ProjectCodeController controller;

    void Start()
    {
        controller = FindObjectOfType<ProjectCodeController>();
        name.text = "Tutorial " + (index + 1);

        // A stored int under "tutorial" plus the index marks completion; any non-zero value
        // counts, and a missing key reads as 0.
        Complete(PlayerPrefs.GetInt("tutorial" + index, 0) != 0);
    }

    public void LoadTutorial()
    {
        // It's firmware time!
        if (RoboInterface.firmwareVersion == "a972251c2d80bb8e2")
        {
            // FindObjectsOfTypeAll also returns inactive objects, which is why the scenario object
            // can be switched on below; the [0] index throws if none exists.
            var scenario = Resources.FindObjectsOfTypeAll<ForceUpdateScenario>()[0].GetComponent<Scenario>();

            scenario.gameObject.SetActive(true);
            scenario.StartScenario();
        }
        else controller.LoadTutorial(index);
    }

    /// <summary>
    /// Exactly one of the two badges is active after each call.
    /// </summary>
    public void Complete(bool complete)
    {
        badgeGrey.SetActive(!complete);
        badgeComplete.SetActive(complete);
    }
}
