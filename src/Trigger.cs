/*
 * Lets a trigger be dragged over a canvas and snapped onto the nearest eligible Transition,
 * re-checking the snap on every drag frame. OnBeginDrag caches all transitions and stops the
 * trigger from blocking raycasts. OnDrag and OnEndDrag read that cache through
 * FindNearestTransition, so they depend on a drag having begun. SetTransition keeps the trigger
 * registered with one transition at a time, and OnDestroy unregisters it. A drop on the delete
 * area, or far from every transition, destroys the object.
 */
using System;
using System.Linq;
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Trigger : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public enum Comparison
    {
        Less, More,
    }

    public Transform[] icon;
    public Text number;
    public string type;
    private int elementNumber_;

    public virtual int elementNumber
    {
        get { return elementNumber_; }
        set
        {
            // The label is one-based: an elementNumber of 0 displays "1". With no label assigned
            // the text is skipped, but the value is still stored.
            if (number) number.text = (value + 1).ToString();
            elementNumber_ = value;
        }
    }
    public RectTransform shadow;

    public Image body;

    private Transition transition;
    /// <summary>
    /// Shadow scale when hidden: full width and 70% height, so the shadow flattens rather than
    /// vanishing.
    /// </summary>
    private readonly Vector3 NoShadow = new Vector3(1, 0.7f, 1);
    private RectTransform rectTransform;
    private Canvas canvas;
    private CanvasGroup canvasGroup;
    private Transition[] transitions;
    private Transition oldTransition;
    /// <summary>
    /// Largest distance allowed for a snap, in the space FindNearestTransition compares in. It is
    /// also the width of a snapped trigger.
    /// </summary>
    private const float NearestLimit = 200;

    public void Highlight(bool highlight, bool animated = false)
    {
        var c = highlight ? new Color32(75, 216, 99, 255) : new Color32(251, 73, 113, 255);
        if (animated)
        {
            TweenFactory.Tween(null, body.color, c, 0.3f, TweenScaleFunctions.CubicEaseOut, t => body.color = t.CurrentValue);
        }
        else
        {
            body.color = c;
        }
    }

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        canvas = FindObjectOfType<Canvas>().rootCanvas;
        canvasGroup = GetComponent<CanvasGroup>();
        Highlight(false, false);
    }

    private void OnDestroy()
    {
        // Unregisters from the current transition so that transition does not keep a destroyed
        // trigger.
        if (transition) transition.RemoveTrigger(this);
        TweenFactory.RemoveTweenKey(shadow, TweenStopBehavior.DoNotModify);
    }

    private void AnimateShadow(bool show)
    {
        // The tween is keyed on shadow, the same key that OnDestroy removes.
        TweenFactory.Tween(shadow, shadow.localScale, show ? Vector3.one : NoShadow, 0.2f,
            TweenScaleFunctions.QuadraticEaseInOut, t => shadow.localScale = t.CurrentValue);
    }

    public void HideShadow()
    {
        shadow.localScale = NoShadow;
    }

    public void SetTransition(Transition transition)
    {
        if (transition == this.transition) return;
        if (this.transition) this.transition.RemoveTrigger(this);
        this.transition = transition;
        if (transition) transition.AddTrigger(this);
    }
    
    private void Update()
    {
        foreach (var t in icon)
        {
            // Sets world rotation to identity every frame, so the icons stay level whatever
            // rotation their parents have.
            t.rotation = Quaternion.identity;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Without this the dragged trigger would catch raycasts itself. With it,
        // pointerCurrentRaycast in OnEndDrag reports what lies under the trigger.
        canvasGroup.blocksRaycasts = false;
        FindObjectOfType<DeleteAreaCode>().Animate(true);
        AnimateShadow(true);
        oldTransition = transition;
        // Transitions are gathered once per drag, so any created during the drag are never
        // candidates.
        transitions = FindObjectsOfType<Transition>();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        WorkspaceCode.projectChanged = true;
        
        canvasGroup.blocksRaycasts = true;
        FindObjectOfType<DeleteAreaCode>().Animate(false);
        // The trash-bin hit test comes before snapping, so a drop on the bin always destroys the
        // trigger even if a link is near. A drop over nothing hits no object.
        GameObject hit = eventData.pointerCurrentRaycast.gameObject;
        if (hit && hit.GetComponentInParent<DeleteAreaCode>() != null)
        {
            Debug.Log("trigger removed with trash bin");
            Destroy(gameObject);
            return;
        }

        AnimateShadow(false);

        var nearest = FindNearestTransition(eventData);
        if (nearest)
        {
            SetTransition(nearest);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        var nearest = FindNearestTransition(eventData);
        // Snaps live while dragging. Moving out of range detaches the trigger because nearest is
        // then null.
        SetTransition(nearest);

        if (nearest)
        {
            // Snapped triggers are 200 by 76. Free ones are 108 by 76 with unit scale.
            rectTransform.sizeDelta = new Vector2(NearestLimit, 76);
        }
        else
        {
            rectTransform.sizeDelta = new Vector2(76 + 32, 76);
            rectTransform.localScale = Vector3.one;
        }

        // When the transition has two triggers, the pointer's side sets the or flag. The offset
        // from the transition is split along its right and up axes. An offset of (10, 40) gives
        // along 10 and across 40, so or is true; (40, 10) sets it false.
        if (nearest && nearest.Triggers.Count == 2)
        {
            Vector3 position;
            RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform) canvas.transform, eventData.position, null, out position);
            var p = position - nearest.transform.position;
            p.z = 0;

            Debug.Log(position);
            Debug.Log(nearest.transform.position);

            var along = Vector3.Dot(p, nearest.transform.right);
            var across = Vector3.Dot(p, nearest.transform.up);

            if (Mathf.Abs(across) > Mathf.Abs(along))
            {
                nearest.or = true;
            }
            else
            {
                nearest.or = false;
            }
        }
    }

    private bool IsSameType(Trigger t)
    {
        // A trigger never matches itself. A match needs both the same type and the same
        // elementNumber.
        return t != this && t.type == type && t.elementNumber == elementNumber;
    }

    private Transition FindNearestTransition(PointerEventData eventData)
    {
        Transition nearest = null;
        float nearestDistance = float.MaxValue;

        Vector2 p;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform) canvas.transform, eventData.position, null, out p);

        foreach (var t in transitions)
        {
            // Transitions with two or more triggers are skipped unless this trigger is already on
            // them, so the current snap stays eligible.
            if (t != transition && t.Triggers.Count >= 2) continue;

            // A transition is excluded when any out of its source already holds another trigger
            // with the same type and number.
            var containsDrop = false;
            foreach (var o in t.from.outs)
            {
                foreach (var trigger in o.Triggers)
                {
                    if (IsSameType(trigger))
                    {
                        containsDrop = true;
                        break;
                    }
                }
                if (containsDrop) break;
            }

            if (containsDrop) continue;

            if (t != transition)
            {
                // The module requirement check applies only when moving to a different transition.
                // The current one is kept even if its source contains the requirement.
                var moduleRequirement = GetComponent<ModuleRequirement>();
                if (moduleRequirement && t.from.ContainsRequirement(moduleRequirement.requirement))
                {
                    continue;
                }
            }

            // Each transition is treated as a segment from its origin along its local x axis, for
            // its rect width, expressed in its parent's space. The pointer is shifted by the
            // parent's localPosition so both are compared in that frame.
            var a = t.transform.parent.localPosition;
            var to = t.transform.TransformVector(new Vector3(t.GetComponent<RectTransform>().rect.width, 0));

            var ta = t.transform.parent.InverseTransformPoint(t.transform.position);
            var tb = t.transform.parent.InverseTransformPoint(t.transform.position + to);

            var nearestPoint = Math3d.ProjectPointOnLineSegment(ta, tb, (p - (Vector2)a));
            var distance = Vector3.Distance(nearestPoint, (p - (Vector2)a));
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearest = t;
            }
        }

        return (nearest && nearestDistance < NearestLimit) ? nearest : null;
    }
}
