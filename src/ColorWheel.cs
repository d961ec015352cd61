/*
 * Turns pointer drags on a circular picker into a colour at full brightness: the angle around the
 * pivot gives the hue, and the distance from it gives the saturation. A press on the handle starts
 * a drag tied to that pointer id. Each drag event maps the pointer to hue and saturation and
 * assigns the result through the value property. Set normalises the colour, stores it only when it
 * changed, then moves the handle and raises onValueChanged. UpdateVisuals runs the inverse
 * mapping, from the stored colour back to a handle position.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorWheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler
{
    [SerializeField]
    protected Color value_ = Color.white;
    public virtual Color value {
        get {
            return value_;
        }

        set {
            Set(value);
        }
    }

    [System.Serializable]
    public class ValueChangedEvent : UnityEvent<Color> { }

    public RectTransform handle;
    public ValueChangedEvent onValueChanged;
    public UnityEvent onHandleDown;
    public UnityEvent onHandleUp;
    
    RectTransform rectTransform;

    bool drag = false;
    int pointerId;
    Vector2 offset;

    void Awake() {
        rectTransform = GetComponent<RectTransform>();
        UpdateVisuals();
    }
    
    /// <summary>
    /// Brightness is forced to 1, so mid grey (0.5, 0.5, 0.5) has saturation 0 and becomes white.
    /// An equal result returns early, so listeners hear only real changes.
    /// </summary>
    protected virtual void Set(Color input) {
        float hue, sat, val;

        Color.RGBToHSV(input, out hue, out sat, out val);
        sat = Mathf.Clamp01(sat);
        val = 1.0f;

        Color final = Color.HSVToRGB(hue, sat, val);

        if (value_ == final)
            return;

        value_ = final;

        UpdateVisuals();
        onValueChanged.Invoke(value_);
    }

    // A live control sends its colour when playing starts, before the wheel is first moved.
    void PlayMode() {
        onValueChanged.Invoke(value_);
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (drag)
            return;
        offset = Vector2.zero;

        Vector2 local;
        // A press starts a drag only when it lands inside the handle's rectangle; presses
        // elsewhere on the wheel do nothing.
        if (handle != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(handle, eventData.position, eventData.pressEventCamera, out local)) {

            drag = true;
            // Later up and drag events from any other pointer id are ignored, so a second finger
            // cannot end or steer this drag.
            pointerId = eventData.pointerId;
            offset = local;
            UpdateDrag(eventData);
            onHandleDown.Invoke ();
        }
    }


    public void OnPointerUp(PointerEventData eventData) {
        if (!drag || eventData.pointerId != pointerId)
            return;

        drag = false;
        onHandleUp.Invoke ();
    }

    public void OnDrag(PointerEventData eventData) {
        if (!drag || eventData.pointerId != pointerId)
            return;

        UpdateDrag(eventData);
    }

    public void OnInitializePotentialDrag(PointerEventData eventData) {
        // With the threshold off, the first small movement already updates the colour.
        eventData.useDragThreshold = false;
    }

    void UpdateDrag(PointerEventData eventData) {
        Vector2 local;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out local))
            return;

        // Local position relative to the pivot is scaled by half the width and height, so the rect
        // edge along each axis has magnitude 1; x is mirrored.
        float px = -local.x / (rectTransform.rect.width * 0.5f);
        float py = local.y / (rectTransform.rect.height * 0.5f);

        float angle = Mathf.Atan2(py,px);
        float mag = new Vector2(px, py).magnitude;

        // A quarter-turn offset puts hue 0 straight above the pivot: px=0, py=1 gives atan2 = π/2,
        // minus π/2 is 0, so hue = Repeat(0, 1) = 0.
        angle -= (Mathf.PI / 2);
        angle /= (2.0f * Mathf.PI);
        angle = Mathf.Repeat(angle, 1.0f);

        value = Color.HSVToRGB(angle, mag, 1.0f);


    }

    void UpdateVisuals() {
        if (handle != null) {
            float hue, sat, val;

            Color.RGBToHSV(value, out hue, out sat, out val);

            // Inverse of UpdateDrag: hue 0 gives angle π/2, so cos is 0 and sin is 1, and
            // saturation 1 puts the handle half the rect height above the pivot.
            float angle = hue * Mathf.PI * 2;
            angle += Mathf.PI / 2;

            float x = (-rectTransform.rect.width * sat * 0.5f) * Mathf.Cos(angle);
            float y = (rectTransform.rect.height * sat * 0.5f) * Mathf.Sin(angle);

            handle.localPosition = new Vector2(x,y);
        }
    }


}
