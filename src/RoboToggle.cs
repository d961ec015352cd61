/*
 * An on/off switch: setting isOn to a new value animates the graphics and invokes onValueChanged,
 * and each click flips it. Both graphics paths reduce to a fraction from 0 for off to 1 for on,
 * which blends the colors, tilts the icon and slides the knob.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;

public class RoboToggle : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    [System.Serializable]
    public class ValueChangedEvent : UnityEngine.Events.UnityEvent<bool> { }

    [SerializeField]
    private bool _isOn;

    public UnityEngine.UI.Graphic background;
    public Color backgroundOff, backgroundOn;
    public RectTransform knob;

    public UnityEngine.UI.Graphic icon;
    public Color iconOff, iconOn;
    public float iconTilt;

    public ValueChangedEvent onValueChanged;

    /// <summary>
    /// Setting the value it already holds neither animates nor invokes onValueChanged.
    /// </summary>
    public bool isOn
    {
        get
        {
            return _isOn;
        }
        set
        {
            if (_isOn != value)
            {
                _isOn = value;
                UpdateGraphics(true);

                if (onValueChanged != null)
                {
                    onValueChanged.Invoke(isOn);
                }
            }
        }
    }

	void Start()
    {
        // Serialized _isOn bypasses the setter, so the first draw happens here without animation.
        UpdateGraphics(false);
	}

    void OnDestroy()
    {
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
    }

    void UpdateGraphics(bool animated)
    {
        if (animated)
        {
            // Tweens from the old end to the new over 0.2 s, keyed on this, the key OnDestroy
            // removes.
            this.Tween(_isOn?0:1, _isOn ? 1 : 0, 0.2f, TweenScaleFunctions.QuadraticEaseOut, (t) =>
            {
                UpdateGraphics(t.CurrentValue);
            });
        }
        else
        {
            UpdateGraphics(_isOn ? 1 : 0);
        }
    }

    void UpdateGraphics(float fraction)
    {
        background.color = Color.Lerp(backgroundOff, backgroundOn, fraction);
        icon.color = Color.Lerp(iconOff, iconOn, fraction);
        icon.transform.localRotation = Quaternion.Euler(0, 0, iconTilt * fraction);

        // Knob anchors move along x from the left edge at 0 to the right edge at 1.
        knob.anchorMin = knob.anchorMax = new Vector2(fraction, 0.5f);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        isOn = !isOn;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
}
