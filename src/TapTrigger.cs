/*
 * Invokes onTap when a pointer is released without dragging, so a swipe never counts as a tap.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TapTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public UnityEvent onTap;

	/// <summary>
	/// Unity sends pointer-up only to objects that handle pointer-down, so this empty handler is
	/// required.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData) {

	}

	public void OnPointerUp(PointerEventData eventData) {
		if(!eventData.dragging)
			onTap.Invoke();
	}
}
