/*
 * Turns a program action into a drag-and-drop element that lives in circular ActionContainers.
 * OnBeginDrag records the starting container and world position, turns off raycast blocking, and
 * shows the delete area and shadow. On each OnDrag step the action moves into the nearest
 * container that accepts it, as a provisional choice. OnEndDrag then deletes the action, settles
 * it in the chosen container, returns it to its old one, or builds a new container under the
 * canvas's StateContainer. Moves are queued through PlaceWhenCan and only run once the Draggable
 * has stopped dragging.
 */
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Action : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {
    public ActionContainer containerPrefab;
    public RectTransform   shadow;
    public string          type;
    public Text            number;

    /// <summary>
    /// Shadows the inherited Component.tag. Returns the requirement component's tag, or an empty
    /// string when the object has no ModuleRequirement, so callers check Length rather than null.
    /// </summary>
    public string tag {
        get {
            if (requirement)
                return requirement.tag;

            return string.Empty;
        }
    }

    /// <summary>
    /// Gives the requirement bit mask as ModuleBit. ActionContainer.Modules ORs this value across
    /// all of its actions.
    /// </summary>
    public ModuleBit requirements {
        get {
            return (ModuleBit) requirement.requirement;
        }
    }

    /// <summary>
    /// During a drag this may hold a provisional target picked by OnDrag rather than the action's
    /// settled home.
    /// </summary>
    [HideInInspector]
    public ActionContainer container;

    private RectTransform    rectTransform;
    private CanvasGroup      canvasGroup;
    private WorkspaceCode    workspace;
    private Canvas           canvas;
    private Draggable        draggable;
    private ModuleRequirement requirement;
    private StateContainer    baseContainer;

    /// <summary>
    /// desiredLocalPosition and wannaPlace hold a pending move from PlaceWhenCan until TryToPlace
    /// can run it.
    /// </summary>
    private Vector3 desiredLocalPosition;
    private bool    wannaPlace;
    /// <summary>
    /// World position at the previous drag step, used to move a one-action starting container along
    /// with the drag.
    /// </summary>
    private Vector3 beforeDrag;
    /// <summary>
    /// Container held when the drag began. The nearest-container search skips it, and OnEndDrag
    /// falls back to it.
    /// </summary>
    private ActionContainer oldContainer;

    /// <summary>
    /// Caches components and scene objects. New containers are parented under the first
    /// StateContainer found beneath the root canvas.
    /// </summary>
    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
        canvasGroup   = GetComponent<CanvasGroup>();
        workspace     = FindObjectOfType<WorkspaceCode>();
        canvas        = FindObjectOfType<Canvas>().rootCanvas;
        baseContainer = canvas.GetComponentInChildren<StateContainer>();
        draggable     = GetComponent<Draggable>();
        requirement   = GetComponent<ModuleRequirement>();

        // The label is one-based: elementNumber 0 shows "1".
        if (number)
            number.text = (elementNumber + 1).ToString();
    }

    /// <summary>
    /// Polls every frame, so a move requested during a drag starts on the first frame after
    /// release.
    /// </summary>
    private void Update() {
        TryToPlace();
    }

    /// <summary>
    /// Unpinning lets the container resize, and destroy itself if this was its last action. The
    /// shadow and position tweens keyed on this object and its RectTransform are then removed,
    /// leaving current values as they are.
    /// </summary>
    private void OnDestroy() {
        if (container)
            container.UnpinAction(this, true);

        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
        TweenFactory.RemoveTweenKey(rectTransform, TweenStopBehavior.DoNotModify);
    }

    /// <summary>
    /// A later call overwrites the target, so only the latest requested position is tweened.
    /// </summary>
    public void PlaceWhenCan(Vector3 localPosition) {
        wannaPlace           = true;
        desiredLocalPosition = localPosition;
        TryToPlace();
    }

    /// <summary>
    /// Clearing wannaPlace before tweening makes each request run once; the 0.2 s tween is keyed on
    /// the RectTransform.
    /// </summary>
    private void TryToPlace() {
        if (wannaPlace && !draggable.dragging) {
            wannaPlace = false;
            TweenFactory.Tween(rectTransform,
                               rectTransform.localPosition,
                               desiredLocalPosition,
                               0.2f,
                               TweenScaleFunctions.QuadraticEaseInOut,
                               t => { rectTransform.localPosition = t.CurrentValue; });
        }
    }

    /// <summary>
    /// Scales the shadow to one or zero over 0.2 s, keyed on this component.
    /// </summary>
    private void AnimateShadow(bool show) {
        TweenFactory.Tween(this,
                           shadow.localScale,
                           show ? Vector3.one : Vector3.zero,
                           0.2f,
                           TweenScaleFunctions.QuadraticEaseInOut,
                           t => { shadow.localScale = t.CurrentValue; });
    }

    public void HideShadow() {
        shadow.localScale = Vector3.zero;
    }

    #region IBeginDragHandler implementation

    /// <summary>
    /// Turning off blocksRaycasts lets the pointer raycast at drop time hit what lies beneath the
    /// action; OnEndDrag relies on that to spot the delete area.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {

        beforeDrag = transform.position;

        oldContainer          = container;
        canvasGroup.blocksRaycasts = false;

        FindObjectOfType<DeleteAreaCode>()
            .Animate(true);

        if (container != null)
            container.transform.SetAsLastSibling();

        AnimateShadow(true);

        draggable.dragEvent = true;
    }

    #endregion

    #region IEndDragHandler implementation

    /// <summary>
    /// Steps in order: delete on a delete-area or Dock drop, choose a valid container, reconcile it
    /// with OnDrag's provisional pick, lay out or create a container, then move the program pointer
    /// out of an emptied container.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {

        WorkspaceCode.projectChanged = true;
        canvasGroup.blocksRaycasts   = true;

        FindObjectOfType<DeleteAreaCode>()
            .Animate(false);

        if (eventData.pointerCurrentRaycast.gameObject &&
            eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DeleteAreaCode>() != null) {
            if (oldContainer)
                oldContainer.UnpinAction(this);

            Destroy(gameObject);
            return;
        }

        // When no container was chosen, a raycast at the action's own screen position checks for
        // an object tagged "Dock"; a hit deletes the action as well.
        if (container == null) {
            var hoverList = new List<RaycastResult>();
            var deletePointer = new PointerEventData(EventSystem.current) {position = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position)};
            EventSystem.current.RaycastAll(deletePointer, hoverList);

            foreach (var raycast in hoverList) {
                if (raycast.gameObject.tag == "Dock") {
                    if (oldContainer)
                        oldContainer.UnpinAction(this);

                    Destroy(gameObject);
                    return;
                }
            }
        }

        // The search again skips oldContainer. A container that breaks the requirement rules is
        // treated as no container.
        var desiredContainer = container;
        container = FindNearestActionContainer(oldContainer);

        var meetsRequirements = IsContainerMeetsRequirements(container);
        if (!meetsRequirements)
            container = null;

        if (container == null) {

            // With no valid target, the action leaves a shared starting container and a new one is
            // built further down. A lone action is pinned back instead, and its container tweens
            // to the drop point, unless a rejected container was under it, in which case the
            // action slides back.
            if (oldContainer != null)
                if (oldContainer.Count > 1)
                    oldContainer.UnpinAction(this);
                else {
                    container = oldContainer;
                    container.PinAction(this);

                    if (meetsRequirements)
                        TweenFactory.Tween(container.transform,
                                           container.transform.position,
                                           transform.position,
                                           0.2f,
                                           TweenScaleFunctions.QuadraticEaseInOut,
                                           t => { container.transform.position = t.CurrentValue; }
                        );
                }

        } else if (oldContainer != null)
            oldContainer.UnpinAction(this);

        // Reconciles with OnDrag's provisional container. PinAction never adds an action twice, so
        // pinning an existing member only reparents it and refreshes the layout.
        if (container == desiredContainer) {
            if (container)
                container.PinAction(this);
        } else {
            if (desiredContainer && desiredContainer != oldContainer)
                desiredContainer.UnpinAction(this);

            if (container) {
                if (container && container != oldContainer)
                    container.PinAction(this);

                container.transform.SetAsLastSibling();
            } else if (oldContainer)
                oldContainer.transform.SetAsLastSibling();
        }

        // container is still null only when the action left a shared starting container with no
        // valid target; CreateContainer gives it a home of its own.
        if (container != null) {
            container.RefreshActionPositions(true);
        } else {
            CreateContainer(eventData);
        }

        AnimateShadow(false);

        // An emptied starting container hands its ProgramPointer to the first ProgramStep under
        // the action's current container.
        if (oldContainer && oldContainer.Count == 0) {
            var pointer = oldContainer.GetComponentInChildren<ProgramPointer>();

            if (pointer)
                pointer.SetStartStep(container.GetComponentInChildren<ProgramStep>(), true);
        }
    }

    /// <summary>
    /// Parents the new container under the StateContainer and resets its scale before moving it to
    /// the action's world position. The action is pinned only after that, then PlaceStates lays out
    /// all states.
    /// </summary>
    private void CreateContainer(PointerEventData eventData) {
        container = Instantiate(containerPrefab);
        container.transform.SetParent(baseContainer.transform, false);
        baseContainer.PinState(container.GetComponent<State>());
        container.transform.localScale = Vector3.one;

        container.transform.position = transform.position;
        container.PinAction(this);

        baseContainer.PlaceStates();
    }

    #endregion

    #region IDragHandler implementation

    /// <summary>
    /// container starts as the previous step's pick, so pins and unpins happen only when the
    /// nearest valid container changes.
    /// </summary>
    public void OnDrag(PointerEventData eventData) {

        var desiredContainer = container;
        container = FindNearestActionContainer(oldContainer);

        var meetsRequirements = IsContainerMeetsRequirements(container);
        if (!meetsRequirements)
            container = null;

        // A one-action starting container trails the drag at a tenth of each step: an action
        // moving 50 units moves it 5.
        if (oldContainer && oldContainer.Count == 1) {
            oldContainer.transform.position += (transform.position - beforeDrag) * ContainerOffsetMemberContribution;
        }

        beforeDrag = transform.position;

        if (container == desiredContainer) return;
        if (desiredContainer && desiredContainer != oldContainer)
            desiredContainer.UnpinAction(this);

        if (container) {
            container.PinAction(this);
            container.transform.SetAsLastSibling();
        } else if (oldContainer)
            oldContainer.transform.SetAsLastSibling();
    }

    #endregion

    private const float ContainerOffsetMemberContribution = 0.1f;

    /// <summary>
    /// Returns true for null or for a container that already holds this action. With no requirement
    /// bits, a container that has the same type or the same non-empty tag is refused. Otherwise any
    /// bit shared with the container's Modules refuses it, for example 0b0100 against 0b0110. The
    /// State's own ContainsRequirement check runs in both cases.
    /// </summary>
    private bool IsContainerMeetsRequirements(ActionContainer container) {
        if (container != null && !container.Contains(this)) {
            if (requirement.requirement == 0) {
                if (container.ContainsType(type))
                    return false;

                if (tag.Length > 0 && container.ContainsTag(tag))
                    return false;
            } else if ((container.Modules & requirement.requirement) != 0)
                return false;
            
            if (container.GetComponent<State>().ContainsRequirement(requirement.requirement))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Skips disabled, excluded and dead containers, and full ones (five or more actions not
    /// including this one). Distance is divided by the canvas scale to get canvas units, and only
    /// containers within half their rect width count. Example: scale 0.5 and a world distance of
    /// 100 give 200, which is accepted by a container 452 wide (limit 226). The closest accepted
    /// container wins.
    /// </summary>
    private ActionContainer FindNearestActionContainer(ActionContainer except) {
        var allContainer         = FindObjectsOfType<ActionContainer>();
        ActionContainer nearestContainer = null;
        var     distance          = float.MaxValue;

        foreach (var nextContainer in allContainer) {
            if (!nextContainer.enabled) continue;

            if (nextContainer == except) continue;

            if (nextContainer.Dead || nextContainer.Count >= 5 && !nextContainer.Contains(this)) continue;

            var distanceResult = Vector2.Distance(nextContainer.transform.position, transform.position);
            distanceResult /= canvas.transform.localScale.x;

            var nextRect = nextContainer.GetComponent<RectTransform>();
            var size = nextRect.rect.width;

            if (distanceResult > size / 2f || distanceResult >= distance) continue;
            distance         = distanceResult;
            nearestContainer = nextContainer;
        }

        return nearestContainer;
    }
    #region WorkspaceCodePart

    private int elementNumber_;

    /// <summary>
    /// Virtual so that subclasses can show the number their own way; the base keeps the one-based
    /// label in step with the value.
    /// </summary>
    public virtual int elementNumber {
        get { return elementNumber_; }
        set {
            if (number)
                number.text = (value + 1).ToString();
            elementNumber_ = value;
        }
    }

    #endregion
}
