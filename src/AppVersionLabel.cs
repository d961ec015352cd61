/*
 * Shows the application version in this object's Text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppVersionLabel : MonoBehaviour {
    void Start() {
        Text text = GetComponent<Text>();
        text.text = Application.version;
    }
}
