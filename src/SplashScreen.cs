/*
 * Loads the "my_robot" scene by name when Load is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	public void Load()
	{
		SceneManager.LoadScene("my_robot");
	}
}
