/*
 * Fires the Animator's "bounce" trigger when a pointer is released without a drag. Unity sends
 * pointer-up only to objects that handle pointer-down, so the empty handler is needed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BounceAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    private Animator animator;

    private void Start() {
        animator = GetComponent<Animator>();
    }

    public void OnPointerDown(PointerEventData eventData) {
        
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (eventData.dragging)
            return;

        animator.SetTrigger("bounce");
    }
}
