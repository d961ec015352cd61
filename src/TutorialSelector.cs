/*
 * Activates the tutorial object chosen through a static index, along with the progress bar, when
 * the scene starts.
 */
using UnityEngine;

public class TutorialSelector : MonoBehaviour
{
    public static int current = -1;

    public GameObject[] tutorials;
    public GameObject progressBar;

    void Start()
    {
        // An index of -1 or one past the array leaves every tutorial and the bar as they are.
        if (current >= 0 && current < tutorials.Length)
        {
            tutorials[current].SetActive(true);
            progressBar.SetActive(true);
        }
    }
}
