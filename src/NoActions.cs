/*
 * Shows this object's Graphic only while none of its siblings is active, checking every frame;
 * with no other children under the parent it stays visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoActions : MonoBehaviour {
    private Graphic graphic;

    private void Start() {
        graphic = GetComponent<Graphic>();
    }

    private void Update() {
        bool enable = true;

        foreach (Transform element in transform.parent) {
            if (element == transform)
                continue;

            if (element.gameObject.activeSelf) {
                enable = false;
                break;
            }
        }

        graphic.enabled = enable;
    }
}
