/*
 * Follows a target RectTransform from under its grandparent, copying position and size every
 * LateUpdate. When one chaser destroys its target, the others glide for a second instead of
 * jumping.
 */
using UnityEngine;

public class Chaser : MonoBehaviour {
    public RectTransform target;

    Vector3 position;

    bool chase;

    RectTransform rectTransform;

    float chaseTime;

    void Start() {
        rectTransform = GetComponent<RectTransform>();

        rectTransform.parent = transform.parent.parent;
    }

    void Refresh() {
        if (!chase) {
            position = target.position;
            chase = true;
        }

        // If we have some deceleration due to destroy, do it.
        if (chaseTime > 0) {
            // Each frame closes 10% of the remaining gap until chaseTime, counted down in seconds,
            // runs out.
            position = Vector3.Lerp(position, target.position, 0.1f);

            chaseTime -= Time.deltaTime;
        } else {
            position = target.position;
        }

        rectTransform.position = position;
        rectTransform.sizeDelta = target.sizeDelta;
    }

    void LateUpdate() {
        Refresh();
    }

    public void DestroyTarget() {
        var chasers = FindObjectsOfType<Chaser>();

        foreach (var chaser in chasers) {
            if (chaser != this) {
                // Other, decelerate
                chaser.chaseTime = 1;
            }
        }

        Destroy(target.gameObject);

        // Disabled so LateUpdate no longer reads the destroyed target.
        enabled = false;
    }
}
