/*
 * Sends the slider's loudness to the robot only when the pointer is released, scaled to 0–100, so
 * 0.456 becomes 46.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoudnessSlider : MonoBehaviour, IPointerUpHandler
{
    Slider slider;

	public void OnPointerUp(PointerEventData eventData)
	{
        int loudness = Mathf.RoundToInt(slider.normalizedValue * 100);
        RoboInterface.SoundLoudness(true, loudness);
    }

    private void Start()
    {
        slider = GetComponent<Slider>();
    }
}
