/*
 * Caches the RawImage on its own game object during Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieTest : MonoBehaviour {

	RawImage rawImage;

	void Awake() {
		rawImage = GetComponent<RawImage>();
	}

}
