/*
 * Adjusts an object once in Awake, depending on DeviceScaler.SmallScreen. On small screens it
 * destroys the object, or applies the stored anchors, position, size and scale, hiding it as well
 * when asked. On large screens it may destroy or hide the object, and otherwise leaves it
 * unchanged.
 */
using UnityEngine;

public class SmallScreenLayout : MonoBehaviour {
	public bool hideOnSmall;
	public bool hideOnLarge;

	public bool destroyOnSmall;
	public bool destroyOnLarge;

	public Vector2 anchorMin = new Vector2 (0.5f,0.5f);
	public Vector2 anchorMax = new Vector2 (0.5f,0.5f);
	public Vector2 position = new Vector2 (0,0);
	public Vector2 sizeDelta = new Vector2 (0,0);
	public Vector3 scale = Vector3.one;

	void Awake () {
		if (DeviceScaler.SmallScreen) {
			if (destroyOnSmall) {
				Destroy (gameObject); 
			} else {
				RectTransform r = null;
				
				try {
					r = GetComponent<RectTransform> ();
				} catch {

				}

				if (hideOnSmall) {
					gameObject.SetActive (false);
				}

				if (r) {
					r.anchorMin = anchorMin;
					r.anchorMax = anchorMax;
					r.anchoredPosition = position;
					r.sizeDelta = sizeDelta;
				}
				// Scale is applied even when there is no RectTransform.
				transform.localScale = scale;
			}
		} else {
			if (destroyOnLarge) {
				Destroy (gameObject); 
			} else if (hideOnLarge) {
				gameObject.SetActive (false);
			}	
		}
	}
}
