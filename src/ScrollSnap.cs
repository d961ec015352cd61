/*
 * Snaps a ScrollRect's content so that one chosen child lands at the origin of the content's
 * parent. snapPositions[i] is the negated local position of child i, which is the content offset
 * that brings that child there. Each frame the nearest active child becomes the target, unless
 * SetTarget forced one. When not dragging and slower than stopSpeed, the content eases toward the
 * target. As an ILayoutGroup it runs the content's LayoutGroup and recomputes the snap positions,
 * shifting the content so the current target holds still.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler, ILayoutGroup {
	
	[System.Serializable]
	public class IndexChangedEvent : UnityEvent<int> { }

    public bool snapHorizontal = true;
    public bool snapVertical = false;
    /// <summary>
    /// Lerp rate per second: at 60 fps, 10 covers about 1/6 of the remaining distance each frame
    /// (10 × 1/60).
    /// </summary>
    public float smooth = 10.0f;
    /// <summary>
    /// Scroll speed below which inertia is cancelled and snapping takes over.
    /// </summary>
    public float stopSpeed = 100f;

    [SerializeField]
    private int target = 0;

    public IndexChangedEvent onIndexChanged;
	public IndexChangedEvent onDragEnded;

    ScrollRect scrollRect;
	LayoutGroup layoutGroup;

    Vector3[] snapPositions;
    /// <summary>
    /// Set by SetTarget and cleared when a drag begins; while set, Update keeps the forced target
    /// instead of picking the nearest child.
    /// </summary>
    bool force = false;
    bool dragging = false;

    protected override void Awake () {
        base.Awake ();
        
        scrollRect = GetComponent<ScrollRect> ();

		layoutGroup = scrollRect.content.GetComponent<LayoutGroup> ();

        // The array is sized from the child count at Awake, so children added later get no snap
        // position.
        snapPositions = new Vector3[scrollRect.content.childCount];
		RefreshPositions ();
    }

    void Update() {
		if (!force)
			RefreshTarget ();

        if (!dragging && scrollRect.velocity.magnitude < stopSpeed) {
            // Zeroing the velocity stops the ScrollRect's inertia from pulling against the lerp.
            scrollRect.velocity = Vector2.zero;
            Vector3 targetPos = GetTargetPosition(target);
            scrollRect.content.localPosition = Vector3.Lerp(scrollRect.content.localPosition, targetPos, Time.unscaledDeltaTime * smooth);

            // remove sideways drift
            if (Vector3.Distance(scrollRect.content.localPosition, targetPos) < 2.0f)
                scrollRect.content.localPosition = targetPos;
        }
    }

    protected override void OnDisable () {
        base.OnDisable ();
        // Resets the flag so a drag cut off by disabling does not block snapping afterwards.
        dragging = false;
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;
		force = false;
    }

	public void OnEndDrag(PointerEventData eventData) {
        dragging = false;
		// Reports the target the per-frame nearest-child search last chose during the drag.
		onDragEnded.Invoke (target);
    }

	public void SetLayoutHorizontal() {
		if (layoutGroup == null)
			return;

		layoutGroup.SetLayoutHorizontal ();

		// The null check covers layout passes that arrive before Awake has built the array.
		if(snapPositions != null)
			RefreshPositions ();
	}

	public void SetLayoutVertical() {
		if (layoutGroup == null)
			return;

		layoutGroup.SetLayoutVertical ();

		if(snapPositions != null)
			RefreshPositions ();
	}

    public void SetTarget(int index) {
        // An index past the child count captured in Awake keeps the content where it is.
        target = index;
        // The jump is immediate, without easing, and the forced target holds until the next drag
        // begins.
        force = true;

        if (scrollRect) {
            Vector3 pos = GetTargetPosition(target);
            scrollRect.content.localPosition = pos;
        }
    }

    void RefreshPositions() {
		// Measuring before and after keeps the target steady: if the target child moves from x=200
		// to x=250, its snap position goes from -200 to -250, and the content shifts by -50.
		Vector3 oldPos = GetTargetPosition (target);

        for (int i = 0; i < snapPositions.Length; i++) {
            snapPositions[i] = -scrollRect.content.GetChild (i).localPosition;
        }

		Vector3 newPos = GetTargetPosition (target);
		Vector3 change = newPos - oldPos;
		scrollRect.content.localPosition += change;
    }

    void RefreshTarget() {

        Vector3 pos = scrollRect.content.localPosition;
        float closest = float.PositiveInfinity;

		int oldTarget = target;
		
        for (int i = 0; i < snapPositions.Length; i++) {
			// Inactive children are skipped; with strict comparison, a tie goes to the lower
			// index.
			if (!scrollRect.content.GetChild (i).gameObject.activeSelf)
				continue;

            float d = Vector3.Distance(pos, snapPositions[i]);
            if (closest > d) {
                closest = d;
                target = i;
            }
        }

		// The event fires only when the nearest child actually changes.
		if (oldTarget != target)
			onIndexChanged.Invoke (target);
    }

    Vector3 GetTargetPosition(int index) {
        // Content without children at Awake has no snap position: the current one stands.
        Vector3 target = index < snapPositions.Length ? snapPositions[index] : scrollRect.content.localPosition;
        Vector3 pos = scrollRect.content.localPosition;

        // An axis that is not snapped keeps its current coordinate, so the content does not move
        // along it.
        if (!snapHorizontal)
            target.x = pos.x;

        if (!snapVertical)
            target.y = pos.y;

        return target;
    }


}
