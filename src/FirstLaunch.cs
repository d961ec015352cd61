/*
 * Reports whether the app is running for the first time, using a PlayerPrefs flag. At wake it
 * destroys the listed objects on every later launch, then removes itself.
 */
using UnityEngine;

public class FirstLaunch : MonoBehaviour
{
    public static bool FirstTime
    {
        get
        {
            if (firstTime == null)
            {
                // The answer is cached for the session, so on the first launch every call returns
                // true until restart, even after the flag is written.
                firstTime = PlayerPrefs.GetInt("launched", 0) == 0;
                if (firstTime == true)
                {
                    PlayerPrefs.SetInt("launched", 1);
                    PlayerPrefs.Save();
                }
            }
            return (bool)firstTime;
        }
    }
    static bool? firstTime = null;

    public GameObject[] killIfNotFirstTime;

    void Awake()
    {
        if (!FirstTime)
        {
            foreach (GameObject o in killIfNotFirstTime)
            {
                Destroy(o);
            }
        }
        Destroy(this);
    }
}
