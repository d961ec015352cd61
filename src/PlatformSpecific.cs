/*
 * Invokes the action event at start only when the android flag is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlatformSpecific : MonoBehaviour {
    public bool ios;
    public bool android;
    public bool uwp;
    public bool windows;
    public UnityEvent action;

    void Start() {
        if (android && action != null)
            action.Invoke();
    }
}
