/*
 * Turns pointer drags into a 2D axis value. The press point is stored in the parent's local space.
 * Each drag offset from that point is scaled by the parent's half-size and clamped to the unit
 * circle, then moves this handle through its anchors and is sent through onAxisChanged. Releasing
 * the pointer or disabling the component recentres the handle and sends zero.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class Joystick : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
    [System.Serializable]
    public class AxisChangedEvent : UnityEvent<Vector2> { }
    public AxisChangedEvent onAxisChanged;

    private RectTransform rectTransform;
    private RectTransform parentRectTransform;
    private Vector2 origin;

    private void SetHandle(Vector2 value)
    {
        // Maps -1..1 to anchors 0..1, so (1, 0) puts the handle at (1, 0.5), on the right edge and
        // vertically centred.
        rectTransform.anchorMin = rectTransform.anchorMax = (value + Vector2.one) * 0.5f;
    }

    protected override void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        SetHandle(Vector2.zero);
        onAxisChanged.Invoke(Vector2.zero);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parentRectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out origin);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SetHandle(Vector2.zero);
        onAxisChanged.Invoke(Vector2.zero);
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 point;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            parentRectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out point);

        point -= origin;
        // A drag of half the parent's width counts as full deflection; e.g. 50 units in a 200-wide
        // parent gives x = 0.5.
        point.x /= parentRectTransform.rect.width * 0.5f;
        point.y /= parentRectTransform.rect.height * 0.5f;
        point = Vector2.ClampMagnitude(point, 1);
        SetHandle(point);

        onAxisChanged.Invoke(point);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }
}
