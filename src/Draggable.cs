using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Moves its object with the pointer, keeping the grab point under it. ObjectCreator sends the
/// same messages to a freshly created copy.
/// </summary>
public class Draggable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {

    [HideInInspector]
    public bool dragging;

    /// <summary>
    /// Set by the element when a real drag started; cleared on each press.
    /// </summary>
    [HideInInspector]
    public bool dragEvent;

    private Vector3 offset;

    public void OnPointerDown(PointerEventData eventData) {
        dragging  = true;
        dragEvent = false;
        offset    = transform.position - (Vector3) eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData) {
        dragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData) {
        transform.position = (Vector3) eventData.position + offset;
    }

    public void OnEndDrag(PointerEventData eventData) {
        dragging = false;
    }
}
