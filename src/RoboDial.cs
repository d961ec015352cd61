/*
 * Turns pointer drags around the dial's pivot into an accumulated rotation, current, and turns the
 * dial graphic to match. The value, clamped to plus or minus limit, goes out through onDial on
 * each step and through onDialEnd on release. OnBeginDrag records the starting pointer angle, and
 * each step adds the signed change since the last one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RoboDial : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler
{
    [System.Serializable]
    public class DialEvent : UnityEngine.Events.UnityEvent<float> { }

    public RectTransform dial;
    public float limit;
    public Image progress;

    private RectTransform rectTransform;

    public DialEvent onDial;
    public DialEvent onDialEnd;

    /// <summary>
    /// Pointer angle of the last step in degrees, measured around this rect's pivot.
    /// </summary>
    private float angle;

    /// <summary>
    /// Left unclamped during a drag so the dial can visibly pass the limit; OnEndDrag clamps it and
    /// snaps the dial back.
    /// </summary>
    private float current;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        angle = 0;

        Vector2 localPointerPosition;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition))
        {
            angle = Mathf.Atan2(localPointerPosition.y, localPointerPosition.x) * Mathf.Rad2Deg;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        UpdateDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        UpdateDrag(eventData);

        current = Mathf.Clamp(current, -limit, limit);
        dial.localRotation = Quaternion.Euler(0, 0, current);

        if (onDialEnd != null)
        {
            onDialEnd.Invoke(current);
        }
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
        eventData.useDragThreshold = false;
    }

    void UpdateDrag(PointerEventData eventData)
    {
        Vector2 localPointerPosition;

        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPointerPosition))
        {
            return;
        }

        float newAngle = Mathf.Atan2(localPointerPosition.y, localPointerPosition.x) * Mathf.Rad2Deg;
        // DeltaAngle gives the shortest signed step, so moving from 170 to -170 adds 20 instead of
        // -340.
        float delta = Mathf.DeltaAngle(angle, newAngle);

        current += delta;
        angle += delta;

        dial.localRotation = Quaternion.Euler(0, 0, current);

        float map = Mathf.Clamp(current, -limit, limit);
        // With limit 90 and current 120, map is 90 and the fill is 0.25; positive values mirror
        // the fill horizontally.
        progress.fillAmount = Mathf.Abs(map) / 360f;
        progress.transform.localScale = new Vector3(map > 0 ? -1f : 1f, 1f, 1f);

        if (onDial != null)
        {
            onDial.Invoke(map);
        }
    }
}
