/*
 * Runs on scene start. If the static `current` holds a workshop index, it adds a hint pointing at
 * the "Start" object; index 0 also shows the roller game rules.
 */
using UnityEngine;

public class WorkshopSelector : MonoBehaviour
{

	public static int current = -1;
	public GameObject rollerGameRules;

	// Use this for initialization
	void Start () {
		if (current >= 0) {
			HintController hints = GameObject.FindObjectOfType<HintController>();
			hints.AddHint("Tap here to\nrun the code",
				420, 250,
				1, 0.7f,
				new Vector2(-120, -55), GameObject.Find("Start").GetComponent<RectTransform>());
			if (current == 0) {
				rollerGameRules.SetActive(true);
			}
		}
	}
}
