/*
 * Resets the tutorial index and current project code, then loads the workspace scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Instructions : MonoBehaviour
{
	public void Next()
	{ 
		TutorialSelector.current = 0;
		ProjectCode.current = null;
		SceneManager.LoadScene("workspace");
	}
}
