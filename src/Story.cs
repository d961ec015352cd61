/*
 * Runs a swipeable slideshow with one full-size page per sprite laid side by side, plus a row of
 * dots with a white indicator that stretches between dots as the pages move. A single scroll
 * value, offset, drives the whole layout, and PlaceElements recomputes every page and indicator
 * position from it. Dragging changes offset directly. Releasing a drag or pressing a button calls
 * SwipeTo, which tweens offset to a page boundary. When that target lies past the last page, it
 * invokes onDestroy and removes the object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using DigitalRuby.Tween;

public class Story : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IInitializePotentialDragHandler {
	public Sprite[] sprites;
	public Sprite dot;
	public RectTransform indicatorContainer;
	public RectTransform lastSlide;
	public Button prev;
	public Button next;
	public Button skip;
	/// <summary>
	/// With overslide on, offset may run past the last page, so the last page slides out and the
	/// dots follow it; with swipe off, every drag handler returns at once.
	/// </summary>
	public bool overslide = true;
	public bool swipe = true;
	public UnityEvent onDestroy;
	RectTransform[] pages;
	RectTransform[] dots;
	RectTransform indicator, rectTransform;
	const float DotDistance = 64;
	Vector2 old;
	/// <summary>
	/// Offset is in local pixels, equal to page index times width; with width 1080, an offset of
	/// 1620 sits halfway between pages 1 and 2.
	/// </summary>
	float offset;
	const float SwipeThreshold = 500;
	/// <summary>
	/// Time of the last OnDrag; OnEndDrag divides the final pointer delta by the time elapsed since
	/// then to get a speed.
	/// </summary>
	float dragTime;

	void Start() {
		rectTransform = GetComponent<RectTransform>();
		pages = new RectTransform[sprites.Length];
		for(int i = 0; i < sprites.Length; i++) {
			pages[i] = CreatePage(sprites[i]);
		}
		// The last page is pages[Length - 1], so with an empty sprites array this index is out of
		// range.
		if(lastSlide) {
			lastSlide.SetParent(pages[pages.Length - 1], false);
		}
		dots = new RectTransform[sprites.Length];
		for(int i = 0; i < sprites.Length; i++) {
			dots[i] = CreateDot(i);
		}
		// The indicator is created after the dots, so it draws above them; it is then resized and
		// moved by PlaceElements.
		indicator = CreateDot(0);
		indicator.GetComponent<Image>().color = Color.white;
		// Moving the dots and buttons to last sibling draws them over the pages created above.
		indicatorContainer.SetAsLastSibling();
		if(prev) {
			prev.onClick.AddListener(() => PrevPage());
			prev.transform.SetAsLastSibling();
		}
		if(next) {
			next.onClick.AddListener(() => NextPage());
			next.transform.SetAsLastSibling();
		}
		if(skip) {
			skip.onClick.AddListener(() => Skip());
			skip.transform.SetAsLastSibling();
		}
		PlaceElements();
	}

	RectTransform CreatePage(Sprite sprite) {
		var pageObject = new GameObject("Page");
		pageObject.AddComponent<RectMask2D>();
		pageObject.transform.SetParent(transform, false);
		var page = pageObject.GetComponent<RectTransform>();
		page.anchorMin = Vector2.zero;
		page.anchorMax = Vector2.one;
		page.sizeDelta = Vector2.zero;
		page.SetParent(transform, false);
		var imgObj = new GameObject("Image");
		imgObj.AddComponent<Image>().sprite = sprite;
		imgObj.transform.SetParent(pageObject.transform, false);
		var fitter = imgObj.AddComponent<AspectRatioFitter>();
		fitter.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
		// EnvelopeParent with the sprite's own aspect covers the whole page, and the page's
		// RectMask2D clips the overflow.
		fitter.aspectRatio = sprite.rect.width / sprite.rect.height;
		return page;
	}

	RectTransform CreateDot(int index) {
		var obj = new GameObject("Dot");
		obj.transform.SetParent(indicatorContainer, false);
		var img = obj.AddComponent<Image>();
		img.sprite = dot;
		img.color = new Color(1, 1, 1, 0.5f);
		img.type = Image.Type.Simple;
		var rect = obj.GetComponent<RectTransform>();
		rect.anchorMin = rect.anchorMax = new Vector2(.5f, 0);
		rect.sizeDelta = new Vector2(dot.rect.width, dot.rect.height);
		// Dots are centred on x = 0; with 4 sprites, index 0 sits at (0 - 1.5) * 64 = -96 and
		// index 3 at +96.
		rect.localPosition = new Vector3((index - (sprites.Length - 1) / 2f) * DotDistance, 0);
		return rect;
	}

	void OnDestroy() {
	}

	void PlaceElements() {
		if(prev) prev.gameObject.SetActive(offset > 0);
		float width = rectTransform.rect.width;
		float height = rectTransform.rect.height;
		// Converts offset to a page position, clamped at 0 and, without overslide, at the last
		// page so the pages stop there.
		float pos = offset / width;
		if(pos < 0) pos = 0;
		if(!overslide && pos >= pages.Length - 1) {
			pos = pages.Length - 1;
		}
		for(int i = 0; i < pages.Length; i++) {
			pages[i].localPosition = new Vector2(width * (i - pos), 0);
		}
		// Clamping to the dot range keeps the indicator on the last dot when pos runs past the
		// last page.
		int floor = Mathf.Clamp(Mathf.FloorToInt(pos), 0, dots.Length - 1);
		int ceil = Mathf.Clamp(Mathf.CeilToInt(pos), 0, dots.Length - 1);
		float from = dots[floor].localPosition.x;
		float to = dots[ceil].localPosition.x;
		// In the first half of a page move the leading edge reaches the next dot, and in the
		// second half the trailing edge catches up. For dots at -32 and 32 and pos 1.25: between
		// is .25, to = 0, from = -32, width = 32 + dot width, centre -16.
		float between = Mathf.Repeat(pos, 1);
		if(between < 0.5f) {
			to = Mathf.Lerp(from, to, between * 2);
		} else {
			from = Mathf.Lerp(from, to, (between - 0.5f) * 2);
		}
		indicator.sizeDelta = new Vector2(to - from + dots[0].rect.width, dots[0].rect.height);
		indicator.localPosition = new Vector2((from + to) / 2, 0);
		if(overslide) {
			// This is the distance scrolled past the last page; shifting the dots left by it makes
			// them leave together with that page.
			float moveRight = Mathf.Max(0, offset - (pages.Length - 1) * width);
			indicatorContainer.localPosition = new Vector2(-moveRight, indicatorContainer.localPosition.y);
		}
	}

	//Drag handler
	public void OnBeginDrag(PointerEventData eventData) {
		if(!swipe) return;
		old = transform.InverseTransformPoint(eventData.position);
		// Stops a running tween without snapping, so the drag continues from the current offset.
		indicator.RemoveTweenKey(TweenStopBehavior.DoNotModify);
	}

	public void OnEndDrag(PointerEventData eventData) {
		if(!swipe) return;
		float width = rectTransform.rect.width;
		float target = Mathf.Round(offset / width) * width;
		// Negative speed means the pointer moved left, which advances the pages.
		float speed = transform.InverseTransformVector(eventData.delta).x / (Time.time - dragTime);
		// A fast flick overrides rounding. With width 1000 and offset 1300, target rounds to 1000,
		// but a fast leftward flick gives target - offset = -300, so target becomes 2000.
		if(speed < -SwipeThreshold && target - offset < 0) {
			target += width;
		}
		if(speed > SwipeThreshold && target - offset > 0) {
			target -= width;
		}
		target = Mathf.Max(target, 0);
		if(!overslide) {
			target = Mathf.Min(target, (pages.Length - 1) * width);
		}
		SwipeTo(target);
	}

	public void OnDrag(PointerEventData eventData) {
		if(!swipe) return;
		Vector2 point = transform.InverseTransformPoint(eventData.position);
		offset -= point.x - old.x;
		old = point;
		PlaceElements();
		dragTime = Time.time;
	}

	public void OnInitializePotentialDrag(PointerEventData eventData) {
		// Turns off the drag threshold, so dragging starts on the first pointer movement.
		eventData.useDragThreshold = false;
	}

	public void PrevPage() {
		// Unlike a drag, the button handlers stop a running tween with Complete rather than
		// DoNotModify before stepping one width from offset.
		indicator.RemoveTweenKey(TweenStopBehavior.Complete);
		SwipeTo(offset - rectTransform.rect.width);
	}

	public void NextPage() {
		indicator.RemoveTweenKey(TweenStopBehavior.Complete);
		SwipeTo(offset + rectTransform.rect.width);
	}

	public void Skip() {
		indicator.RemoveTweenKey(TweenStopBehavior.Complete);
		// One page beyond the last, so Skip always ends with the object destroyed.
		SwipeTo(pages.Length * rectTransform.rect.width);
	}

	void SwipeTo(float target) {
		if(target < 0) target = 0;
		// The tween is keyed on indicator, which is why RemoveTweenKey on indicator cancels it;
		// each step writes offset and lays everything out again.
		indicator.Tween(offset, target, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t => {
			offset = t.CurrentValue;
			PlaceElements();
		}, t => {
			offset = target;
			PlaceElements();
			// Only targets past the last page end the slideshow: next on the last page, Skip, or
			// an overslide drag.
			if(target > (pages.Length - 1) * rectTransform.rect.width) {
				if(onDestroy != null) onDestroy.Invoke();
				Destroy(gameObject);
			}
		});
	}
}
