/*
 * A linear slider whose handle is positioned by setting its anchors along one axis. The handle
 * must be a child of the track rect. A drag starts only when the press lands on the handle itself.
 * The pointer position along the track, minus the grab offset, is mapped to a normalized value,
 * then clamped, optionally snapped to integerStep, and reported through onValueChanged. With
 * resetToDefault the value returns to defaultValue on release and on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RoboSlider : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler {
	public RectTransform handle;
	public Graphic highlighted;

	private RectTransform container;

	public float minValue = -1;
	public float maxValue = 1;
	public float defaultValue = 0;

	public bool resetToDefault = true;
	public bool integerValue = false;
	public int integerStep = 1;
	public bool animateValue = false;

	[SerializeField] protected float _value;
	/// <summary>
	/// Normalized position shown when animateValue is on; Update eases it toward the real value
	/// each frame.
	/// </summary>
	private float visualValue;

	public Axis axis;

	public virtual float value {
		get { return _value; }
		set { Set(value); }
	}

	public float normalizedValue {
		get {
			// A zero-width range would divide by zero in InverseLerp, so it reads as 0 instead.
			if (Mathf.Approximately(minValue, maxValue))
				return 0;

			// For example min -1, max 1 and value 0 give 0.5.
			return Mathf.InverseLerp(minValue, maxValue, value);
		}
		// Lerp clamps its factor to 0..1, so out-of-range normalized input still yields a value
		// inside min..max.
		set { this.value = Mathf.Lerp(minValue, maxValue, value); }
	}

	public ValueChangedEvent onValueChanged;
	public UnityEvent onHandleDown;
	public UnityEvent onHandleUp;

	private bool drag = false;
	private int pointerId;
	private Vector2 offset;

	protected override void Awake() {
		base.Awake();

		if (highlighted != null)
			highlighted.CrossFadeAlpha(0.0f, 0.0f, false);
		container = handle.parent.GetComponent<RectTransform>();

		_value = defaultValue;
		visualValue = normalizedValue;
	}

	void Update() {
		// The step is deltaTime × 10 of the remaining gap, roughly a sixth per frame at 60 fps.
		visualValue = Mathf.Lerp(visualValue, normalizedValue, Time.deltaTime * 10f);
		UpdateVisuals();
	}

	void OnDisable() {
		if (resetToDefault)
			value = defaultValue;
	}

	protected virtual void Set(float input, bool force = false) {
		float newValue = Mathf.Clamp(input, minValue, maxValue);
		// Snapping happens after clamping; with step 5, an input of 37 gives 37/5 = 7.4, which
		// rounds to 7, giving 35.
		if (integerValue)
			newValue = Mathf.Round(newValue / integerStep) * integerStep;			
		// The value is stored and the event fired only on a real change unless force is set;
		// ForceSet uses force to re-fire the event with an unchanged value.
		if (_value == newValue && !force) {
			return;
		}
		this._value = newValue;
		UpdateVisuals();

		onValueChanged.Invoke(this);
	}

	public void ForceSet(float value) {
		Set(value, true);
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (drag) {
			return;
		}

		offset = Vector2.zero;

		Vector2 localPoint;
		if (handle != null && RectTransformUtility.RectangleContainsScreenPoint(handle, eventData.position, eventData.enterEventCamera) && RectTransformUtility.ScreenPointToLocalPointInRectangle(handle, eventData.position, eventData.pressEventCamera, out localPoint)) {
			drag = true;
			pointerId = eventData.pointerId;
			// The grab point is kept in handle-local coordinates so the handle does not jump to
			// centre itself under the pointer.
			offset = localPoint;

			if (highlighted != null)
				highlighted.CrossFadeAlpha(1.0f, 0.0f, false);

			onHandleDown.Invoke();
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		// Only the pointer that started the drag can end it, so a second finger does not release
		// the handle.
		if (!drag || (eventData.pointerId != pointerId)) {
			return;
		}
		drag = false;

		if (highlighted != null)
			highlighted.CrossFadeAlpha(0.0f, 0.1f, false);
		if (resetToDefault)
			value = defaultValue;

		onHandleUp.Invoke();
	}

	public void OnDrag(PointerEventData eventData) {
		if (!drag || (eventData.pointerId != pointerId)) {
			return;
		}
		UpdateDrag(eventData);
	}

	public void OnInitializePotentialDrag(PointerEventData eventData) {
		// The drag threshold is disabled so OnDrag fires from the first movement.
		eventData.useDragThreshold = false;
	}

	[System.Serializable]
	public class ValueChangedEvent : UnityEvent<RoboSlider> { }

	private void UpdateDrag(PointerEventData eventData) {
		if (container != null) {
			// The axis enum value (0 or 1) indexes Vector2 components, selecting x or y.
			if (container.rect.size[(int)axis] > 0) {
				Vector2 localPoint;
				if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(container, eventData.position, eventData.pressEventCamera, out localPoint)) {
					return;
				}
				// Subtracting rect.position makes the point relative to the track's lower-left
				// corner. For example, on a 200-wide track, a pointer at 150 with zero offset
				// gives 0.75, which is 0.5 for a -1..1 range.
				localPoint -= container.rect.position;
				normalizedValue = Mathf.Clamp01((localPoint - offset)[(int)axis] / container.rect.size[(int)axis]);
				// The visual value is set directly during a drag so the handle tracks the finger
				// without easing.
				visualValue = normalizedValue;
				UpdateVisuals();
			}
		}
	}

	private void UpdateVisuals() {
		if (handle != null) {
			Vector2 min = Vector2.zero;
			Vector2 max = Vector2.one;

			float valueLocal = animateValue ? visualValue : normalizedValue;
			// On the cross axis the anchors stay at 0..1, so the handle spans the full track
			// width, while on the slider axis both anchors sit at the value.
			min[(int)axis] = max[(int)axis] = valueLocal;

			handle.anchorMin = min;
			handle.anchorMax = max;
		}
	}

	public enum Axis {
		Horizontal = 0,
		Vertical = 1,
	}
}
