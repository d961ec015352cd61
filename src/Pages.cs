/*
 * Implements a horizontal swipe pager. offset is the scroll distance in local units, and
 * PlaceElements puts each page at width times (index minus position) and stretches a white
 * indicator between the page dots. Dragging changes offset directly. Releasing snaps to the
 * nearest page, or one page further on a fast swipe, using a tween keyed on the indicator that a
 * new drag cancels. SelectPage jumps or tweens to a page, and both drag release and SelectPage
 * raise onPageChanged with the target index.
 */
using System;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class Pages : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler, IEventSystemHandler
{
	/// <summary>
	/// Horizontal pointer speed, in local units per second, above which a release moves a whole
	/// page instead of just rounding.
	/// </summary>
	private const float SwipeThreshold = 500f;
	public RectTransform[] pages;
	public Sprite dot;
	public RectTransform indicatorContainer;
	public Pages.PageChangedEvent onPageChanged;
	private RectTransform[] dots;
	private RectTransform indicator;
	private float offset;
	private RectTransform rectTransform_;
	private Camera camera;
	private Vector2 old;
	private float dragTime;
	private RectTransform rectTransform
	{
		get
		{
			if (rectTransform_ == null)
			{
				rectTransform_ = GetComponent<RectTransform>();
			}
			return rectTransform_;
		}
	}

	private void Start()
	{
		camera = GetComponentInParent<Canvas>().worldCamera;
		dots = new RectTransform[pages.Length];
		for (int i = 0; i < pages.Length; i++)
		{
			dots[i] = CreateDot(i);
		}
		// The indicator is one extra dot at index 0, tinted opaque white over the half-transparent
		// dots and created last so it draws on top.
		indicator = CreateDot(0);
		indicator.GetComponent<Image>().color = Color.white;
		indicatorContainer.SetAsLastSibling();
		PlaceElements();
	}

	/// <summary>
	/// Builds a dot anchored at the container's bottom centre. Dots sit two dot widths apart,
	/// centred on zero: with three pages, index 0 is at -2 widths, 1 at 0 and 2 at +2.
	/// </summary>
	private RectTransform CreateDot(int index)
	{
		GameObject dotObject = new GameObject("Dot");
		dotObject.transform.SetParent(indicatorContainer, false);
		Image image = dotObject.AddComponent<Image>();
		image.sprite = dot;
		image.color = new Color(1f, 1f, 1f, 0.5f);
		image.type = Image.Type.Sliced;
		RectTransform rect = dotObject.GetComponent<RectTransform>();
		rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 0f);
		rect.sizeDelta = new Vector2(dot.rect.width, dot.rect.height);
		rect.localPosition = new Vector3((index - (pages.Length - 1f) / 2f) * dot.rect.width * 2f, 0f);
		return rect;
	}

	private void OnDestroy()
	{
	}

	public void SelectPage(int index, bool animated = false)
	{
		if (animated)
		{
			TweenFactory.Tween(indicator, offset, index * rectTransform.rect.width, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, delegate (ITween<float> t)
			{
				offset = t.CurrentValue;
				PlaceElements();
			});
		}
		else
		{
			offset = index * rectTransform.rect.width;
			PlaceElements();
		}
		// Fires at once in both paths, so in the animated path listeners hear the new index before
		// the tween arrives.
		if (onPageChanged != null)
		{
			onPageChanged.Invoke(index);
		}
	}

	private void PlaceElements()
	{
		// Skips layout until Start has created the dots, for example when SelectPage is called
		// earlier.
		if (dots == null)
		{
			return;
		}
		float width = rectTransform.rect.width;
		// Converts offset to page units and clamps it to the first and last page, so pages never
		// slide past the ends even if offset does.
		float position = offset / width;
		if (position < 0f)
		{
			position = 0f;
		}
		if (position > pages.Length - 1)
		{
			position = pages.Length - 1;
		}
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].localPosition = new Vector2(width * (i - position), 0f);
		}
		int fromIndex = Mathf.Clamp(Mathf.FloorToInt(position), 0, dots.Length - 1);
		int toIndex = Mathf.Clamp(Mathf.CeilToInt(position), 0, dots.Length - 1);
		float left = dots[fromIndex].localPosition.x;
		float right = dots[toIndex].localPosition.x;
		// The indicator moves like a caterpillar: in the first half of a transition its right edge
		// stretches toward the next dot, and in the second half the left edge catches up. For
		// example, at position 1.25, t is 0.25 and the right edge reaches halfway from dot 1 to
		// dot 2.
		float t = Mathf.Repeat(position, 1f);
		if (t < 0.5f)
		{
			right = Mathf.Lerp(left, right, t * 2f);
		}
		else
		{
			left = Mathf.Lerp(left, right, (t - 0.5f) * 2f);
		}
		// The width is the edge span plus one dot width, so at rest the indicator matches a single
		// dot.
		indicator.sizeDelta = new Vector2(right - left + dots[0].rect.width, dots[0].rect.height);
		indicator.localPosition = new Vector2((left + right) / 2f, 0f);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out old);
		// Stops any running snap tween without touching offset, so the drag resumes from where the
		// page currently is.
		TweenFactory.RemoveTweenKey(indicator, TweenStopBehavior.DoNotModify);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		float width = rectTransform.rect.width;
		float target = Mathf.Round(offset / width) * width;
		float velocity = 0f;
		Vector2 current;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out current);
		Vector2 previous;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position - eventData.delta, camera, out previous);
		// Divides the final pointer delta by the time since the last OnDrag, so a pause before
		// release lowers the speed.
		velocity = (current - previous).x / (Time.time - dragTime);
		// A fast leftward flick advances only when rounding picked a page behind the offset. With
		// width 1000 and offset 1300, rounding gives 1000 and the flick makes it 2000; a rightward
		// flick mirrors this.
		if (velocity < -SwipeThreshold && target - offset < 0f)
		{
			target += width;
		}
		if (velocity > SwipeThreshold && target - offset > 0f)
		{
			target -= width;
		}
		// Clamps the target to the first and last page before tweening.
		target = Mathf.Max(target, 0f);
		target = Mathf.Min(target, (pages.Length - 1) * width);
		TweenFactory.Tween(indicator, offset, target, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, delegate (ITween<float> t)
		{
			offset = t.CurrentValue;
			PlaceElements();
		});
		if (onPageChanged != null)
		{
			onPageChanged.Invoke(Mathf.RoundToInt(target / width));
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 position;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, camera, out position);
		// Subtracts the pointer's movement, so dragging left raises offset and reveals later
		// pages.
		offset -= position.x - old.x;
		old = position;
		PlaceElements();
		dragTime = Time.time;
	}

	public void OnInitializePotentialDrag(PointerEventData eventData)
	{
		// Removes the drag threshold so dragging begins on the first movement and the pages track
		// the pointer without a jump.
		eventData.useDragThreshold = false;
	}

	[Serializable]
	public class PageChangedEvent : UnityEvent<int>
	{
		public PageChangedEvent()
		{
		}
	}
}
