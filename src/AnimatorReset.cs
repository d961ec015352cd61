/*
 * Rebinds the Animator on each re-enable once initialized, resetting its state.
 */
using UnityEngine;

public class AnimatorReset : MonoBehaviour {
    void OnEnable() {
        var animator = GetComponent<Animator>();
        if (animator.isInitialized)
            animator.Rebind();
    }
}
