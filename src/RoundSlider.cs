/*
 * A circular slider with one value per handle, each in degrees offset by startAngle and shown on
 * the ellipse inscribed in this rect. A press on an active handle selects it for dragging. Drags
 * turn the pointer's angle around the rect's pivot into a value change, which is then clamped,
 * optionally snapped, and reported with the handle index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class RoundSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IInitializePotentialDragHandler {
	public RectTransform[] handles;

	public float startAngle = 90;
	public float minValue = -90;
	public float maxValue = 90;

	public bool integerValue = false;
	public int integerStep = 1;

	/// <summary>
	/// Resized in Awake to one zero value per handle, which replaces any serialized contents.
	/// </summary>
	[SerializeField] protected float[] values;

	public virtual float value {
		get { return values[0]; }
		set { Set(value, 0); }
	}

	public ValueChangedEvent onValueChanged;
	public UnityEvent onHandleDown;
	public UnityEvent onHandleUp;

	private RectTransform rectTransform;

	private bool drag = false;
	private int dragIndex;
	private int pointerId;
	private Vector2 offset;

	void Awake() {
		values = new float[handles.Length];
		rectTransform = GetComponent<RectTransform>();
		UpdateVisuals();
	}

	/// <summary>
	/// bounce forces the event even when the clamped, snapped value is unchanged.
	/// </summary>
	public virtual void Set(float input, int index, bool bounce = false) {
		float newValue = Mathf.Clamp(input, minValue, maxValue);
		if (integerValue)
			newValue = Mathf.Round(newValue / integerStep) * integerStep;	
		if (values[index] == newValue && !bounce) {
			return;
		}
		values[index] = newValue;
		UpdateVisuals();

		onValueChanged.Invoke(values[index], index);
	}

	public virtual float Get(int index) {
		return values[index];
	}

	public void OnPointerDown(PointerEventData eventData) {
		if (drag) {
			return;
		}

		offset = Vector2.zero;

		Vector2 localPoint;

		for (int i = 0; i < handles.Length; i++) {
			// Handles are tested in array order and the first hit wins, so overlapping handles
			// favour the lower index.
			if (handles[i] != null && handles[i].gameObject.activeInHierarchy && RectTransformUtility.RectangleContainsScreenPoint(handles[i], eventData.position, eventData.enterEventCamera) && RectTransformUtility.ScreenPointToLocalPointInRectangle(handles[i], eventData.position, eventData.pressEventCamera, out localPoint)) {
				drag = true;
				dragIndex = i;
				pointerId = eventData.pointerId;
				offset = localPoint;
				onHandleDown.Invoke();
				break;				
			}
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		if (!drag || (eventData.pointerId != pointerId)) {
			return;
		}
		drag = false;
		onHandleUp.Invoke();
	}

	public void OnDrag(PointerEventData eventData) {
		if (!drag || (eventData.pointerId != pointerId)) {
			return;
		}
		UpdateDrag(eventData);
	}

	public void OnInitializePotentialDrag(PointerEventData eventData) {
		eventData.useDragThreshold = false;
	}

	[System.Serializable]
	public class ValueChangedEvent : UnityEvent<float, int> { }

	private void UpdateDrag(PointerEventData eventData) {
		Vector2 localPoint;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out localPoint)) {
			return;
		}

		float currentAngle = values[dragIndex];
		// Angles are measured counterclockwise from +x and shifted by startAngle, so with
		// startAngle 90 the top of the circle is value 0.
		float targetAngle = Mathf.Atan2(localPoint.y, localPoint.x) * Mathf.Rad2Deg - startAngle;

		// DeltaAngle gives the shortest signed turn in -180..180. For example, from 80 toward a
		// target of -265 it yields +15, making 95, which Set clamps to 90. This means crossing the
		// back of the circle never jumps the value by 360.
		float delta = Mathf.DeltaAngle(currentAngle, targetAngle);
		Set(values[dragIndex] + delta, dragIndex);
	}

	private void UpdateVisuals() {
		for (int i = 0; i < handles.Length; i++) {
			// With startAngle 90, value -90 maps to 0°, which places the handle at (width/2, 0) on
			// the right edge.
			float angle = (values[i] + startAngle) * Mathf.Deg2Rad;
			handles[i].localPosition = new Vector2(rectTransform.rect.width * 0.5f * Mathf.Cos(angle), rectTransform.rect.height * 0.5f * Mathf.Sin(angle));
		}
	}
}
