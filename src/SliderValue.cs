using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SliderValue : MonoBehaviour {
    /// <summary>
    /// Assumes a RoboSlider in a parent and a Text on this object; both are looked up once at
    /// Start.
    /// </summary>
    RoboSlider slider;
    Text text;
    // Use this for initialization
    void Start () {
        slider = GetComponentInParent<RoboSlider>();
        text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        text.text = Mathf.RoundToInt(slider.value).ToString();
	}
}
