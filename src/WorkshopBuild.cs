/*
 * One build card in the workshop. It tweens its model's position, scale and rotation for the grid
 * and detail views. While interactable, it turns one-finger or mouse drags into rotation, and
 * two-finger gestures into pan, zoom and twist. A click selects the card in the parent
 * `RobotWorkshop`, and `SetAssembly` forwards the slider factor to every child `RobotPart`.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class WorkshopBuild : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler
{
	private RobotWorkshop workshop;

	public int index;
	public bool code;
	public Transform model;
	public RectTransform shadow;
	public Text title;
	public GameObject checkmarks;
	public float nativeScale = 1;
	public Quaternion explodedRotation = NativeRotation;
	public long requirement;

	public int connectorBlock;
	public int connectorFlat;
	public int connectorLego;
	public int wheelLarge;
	public int wheelSmall;

	private RobotPart[] parts;

	private RectTransform rectTransform_;
	private RectTransform rectTransform {
		get {
			if (!rectTransform_) {
				rectTransform_ = GetComponent<RectTransform>();
			}
			return rectTransform_;
		}
	}

	private Vector2 defaultSizeDelta;
	private Touch[] prev;
	private Vector3 prevMouse;
	const float RotationSensitivity = 0.2f;
	public static readonly Quaternion NativeRotation = Quaternion.Euler(-30, 0, 0) * Quaternion.Euler(0, -60, 0);
	Vector3 pivot;

	void Start () {
		SetScale(nativeScale, false);
		SetRotation(NativeRotation, false);
		workshop = GetComponentInParent<RobotWorkshop>();
		parts = GetComponentsInChildren<RobotPart>();
		defaultSizeDelta = rectTransform.sizeDelta;
	}

	void Update () {
		if (!interactable) {
			return;
		}

		// The first frame records touches and returns, so there is a previous frame to diff
		// against.
		if (prev == null) {
			prev = (Touch[])Input.touches.Clone();
			return;
		}

		Touch[] touches = Input.touches;

		// drag rotation
		if (drag) {
			if (touches.Length == 1 && prev.Length == 1) {
				Vector2 move = touches[0].position - prev[0].position;
				Vector3 origin = Vector3.zero;
				// Each pixel of movement turns the model 0.2 degrees. For example, a 10-pixel
				// vertical drag tilts it 2 degrees about the x axis.
				model.RotateAround(origin, Vector3.right, move.y * RotationSensitivity);
				model.RotateAround(origin, Vector3.up, -move.x * RotationSensitivity);
			} else if (touches.Length == 0 && prev.Length == 0 && Input.GetMouseButton(0)) {
				Vector3 move = Input.mousePosition - prevMouse;
				Vector3 origin = Vector3.zero;
				model.RotateAround(origin, Vector3.right, move.y * RotationSensitivity);
				model.RotateAround(origin, Vector3.up, -move.x * RotationSensitivity);
			}
		}

		// pinch
		if (touches.Length == 2 && prev.Length == 2) {
			Vector3 center = (touches[0].position + touches[1].position) / 2;
			Vector3 prevCenter = (prev[0].position + prev[1].position) / 2;
			// Pixels are converted so that the screen height spans 2 world units. For example,
			// with a height of 1000, a 100-pixel center move pans 0.2 units.
			model.position += (center - prevCenter) / Screen.height * 2;

			// Zoom is the ratio of finger spacing. For example, fingers moving from 200 to 300
			// pixels apart give 1.5.
			float zoom = Vector2.Distance(touches[0].position, touches[1].position) / Vector2.Distance(prev[0].position, prev[1].position);
			pivot = new Vector3(((touches[0].position.x + touches[1].position.x) / 2 - Screen.width / 2) / Screen.height * 2,
				((touches[0].position.y + touches[1].position.y) / 2 - Screen.height / 2) / Screen.height * 2, 0);
			
			Vector3 dp1 = model.transform.position - pivot;
			// Scales the model's offset from the pinch midpoint, so the point under the fingers
			// stays fixed while the model grows or shrinks.
			Vector3 dp2 = pivot + dp1 * zoom;
			model.localScale *= zoom;
			model.position = dp2;
			
			float angle = Mathf.Atan2(touches[0].position.y-touches[1].position.y, touches[0].position.x-touches[1].position.x)*Mathf.Rad2Deg;
			float prevAngle = Mathf.Atan2(prev[0].position.y-prev[1].position.y,prev[0].position.x-prev[1].position.x)*Mathf.Rad2Deg;
			// `DeltaAngle` returns the signed shortest difference, so a twist across ±180 degrees
			// gives a small step instead of a near-full turn.
			model.RotateAround(pivot, Vector3.forward, Mathf.DeltaAngle(prevAngle, angle));
		}

		// 0 touches
		if (touches.Length == 0) {
			// With no fingers down, any depth drift is flattened back to z = 0.
			model.position = new Vector3(model.position.x, model.position.y, 0);
		}

		prev = (Touch[])Input.touches.Clone();
		prevMouse = Input.mousePosition;
	}

	public void OnPointerClick (PointerEventData eventData) {
		if (!eventData.dragging) {
			// A card not found in `builds` gives -1, which returns the workshop to the grid view.
			workshop.SelectBuild(Array.IndexOf(workshop.builds, this));
		}
	}

	bool drag;
	public void OnBeginDrag (PointerEventData eventData)
	{
		drag = true;
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		drag = false;
	}

	public void OnDrag (PointerEventData eventData)
	{}

	public void OnInitializePotentialDrag (PointerEventData eventData)
	{
		// Turning off the threshold makes dragging begin on the first movement, so even small
		// rotations register.
		eventData.useDragThreshold = false;
	}

	bool interactable_;
	public bool interactable {
		get {
			return interactable_;
		}
		set {
			interactable_ = value;
			title.gameObject.SetActive(!value);
			// An interactable card grows to 5000 by 5000, so its pointer area reaches far beyond
			// its normal bounds. Turning interactable off restores the size saved in `Start`.
			rectTransform.sizeDelta = value ? new Vector2(5000, 5000) : defaultSizeDelta;
			checkmarks.SetActive(value);

			if (!value) {
				// Leaving interaction tweens away any pan from pinching.
				TweenFactory.Tween(null,
					model.localPosition, Vector3.zero, 1.2f,	TweenScaleFunctions.QuarticEaseOut, t =>
				{
					model.localPosition = t.CurrentValue;
				}, null);
			}

			TweenFactory.Tween(null,
				shadow.localScale, value ? Vector3.zero : new Vector3(0.8f, 0.8f, 1), 1.2f,	TweenScaleFunctions.QuarticEaseOut, t =>
			{
				shadow.localScale = t.CurrentValue;
			}, null);
		}
	}

	public void SetPosition (Vector3 position, bool animated = true) {
		if (animated) {
			TweenFactory.Tween(null,
				transform.localPosition, position, 1.2f,	TweenScaleFunctions.QuarticEaseOut, t =>
			{
				transform.localPosition = t.CurrentValue;
			}, null);
		} else {
			transform.localPosition = position;
		}
	}

	public void SetScale (float scale, bool animated = true) {
		Vector3 scale_ = new Vector3(scale, scale, scale);
		if (animated) {
			TweenFactory.Tween(null,
				model.localScale, scale_, 1.2f,	TweenScaleFunctions.QuarticEaseOut, t =>
			{
				model.localScale = t.CurrentValue;
			}, null);
		} else {
			model.localScale = scale_;
		}
	}

	public void SetRotation (Quaternion rotation, bool animated = true) {
		if (animated) {
			TweenFactory.Tween(null,
				model.localRotation, rotation, 1.2f,	TweenScaleFunctions.QuarticEaseOut, t =>
			{
				model.localRotation = t.CurrentValue;
			}, null);
		} else {
			model.localRotation = rotation;
		}
	}

	public void SetAssembly (float factor) {
		foreach (RobotPart part in parts) {
			part.Apply(factor);
		}
	}
}
