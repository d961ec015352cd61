/*
 * On a click that is not part of a drag, spawns a popup on the root canvas next to this element
 * and fills it with a settings panel that carries the element's Action number and parent
 * DataHolder. It then measures the popup against the canvas bounds. If the popup sticks out, a 0.2
 * s tween slides the popup and the "Content" panel together by the same correction so it comes
 * back into view. OnDestroy removes the tweens keyed to this component.
 */
using DigitalRuby.Tween;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsPopup : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	public Transform popupPrefab;
	public SettingsCode settingsPrefab;

	private Action action;
	private Canvas canvas;
	private RectTransform rectTransform;
	private RectTransform content;

	/// <summary>
	/// The sign picks the side and the size is the gap: with a 40 px tall element, 35 puts the
	/// popup 20 + 35 = 55 px above centre and -35 puts it 55 px below.
	/// </summary>
	public float shift = 35f;

	private void Awake()
	{
		action = GetComponent<Action>();
		canvas = FindObjectOfType<Canvas>().rootCanvas;
		rectTransform = GetComponent<RectTransform>();
		content = GameObject.FindGameObjectWithTag("Content").GetComponent<RectTransform>();
	}

	private void OnDestroy()
	{
		TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
	}

	public void OnPointerUp(PointerEventData eventData)
	{
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.dragging)
			return;

		Transform popup = Instantiate(popupPrefab);
		popup.SetParent(canvas.transform, false);
		// Centres the popup on this element first; the next line offsets it from there.
		popup.position = transform.TransformPoint(rectTransform.rect.center);
		popup.localPosition += new Vector3(0f, rectTransform.rect.height / 2f * (shift > 0f ? 1 : -1) + shift);
		DataHolder data = GetComponentInParent<DataHolder>();
		SettingsCode code = Instantiate(settingsPrefab, popup.transform, false);
		if (action)
			code.elementIndex = action.elementNumber;
		if (data != null)
			code.holder = data;

		RectTransform popupRect = popup.GetComponent<RectTransform>();
		// Forces layout now so the corners read below match the size of the freshly added settings
		// content.
		LayoutRebuilder.ForceRebuildLayoutImmediate(popupRect);
		Vector3[] corners = new Vector3[4];
		popupRect.GetLocalCorners(corners);
		// Local corners are relative to the pivot, so adding localPosition gives canvas-space
		// corners; corner 0 is bottom-left and corner 2 is top-right.
		for (int i = 0; i < 4; i++)
			corners[i] += popupRect.localPosition;

		Vector3[] canvasCorners = new Vector3[4];
		canvas.GetComponent<RectTransform>().GetLocalCorners(canvasCorners);

		Vector3 correction = Vector3.zero;
		if (corners[0].x < canvasCorners[0].x)
			correction.x = canvasCorners[0].x - corners[0].x;
		if (corners[0].y < canvasCorners[0].y)
			correction.y = canvasCorners[0].y - corners[0].y;
		// The right and top checks run after the left and bottom ones, so a popup larger than the
		// canvas is aligned by its top-right corner.
		if (corners[2].x > canvasCorners[2].x)
			correction.x = canvasCorners[2].x - corners[2].x;
		if (corners[2].y > canvasCorners[2].y)
			correction.y = canvasCorners[2].y - corners[2].y;

		// Start positions are captured once so each tween step adds the eased offset to a fixed
		// base instead of piling up.
		Vector3 popupStart = popup.localPosition;
		Vector3 contentStart = content.localPosition;
		if (!Mathf.Approximately(correction.sqrMagnitude, 0f))
			TweenFactory.Tween(this, Vector3.zero, correction, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, delegate(ITween<Vector3> t) {
				popup.localPosition = popupStart + t.CurrentValue;
				content.localPosition = contentStart + t.CurrentValue;
			}, null);
	}
}
