/*
 * Keeps a list of Actions spaced evenly on a circle and sizes its RectTransform to enclose them.
 * PinAction and UnpinAction change the membership, reparent the action to the container transform
 * or to the object tagged "Content", and refresh size and layout. An emptied container marks
 * itself dead at once and destroys itself 0.2 s later. Animated layout goes through
 * Action.PlaceWhenCan, so an action that is being dragged moves only after it is released.
 */
using System.Collections.Generic;
using DigitalRuby.Tween;
using UnityEngine;

public class ActionContainer : MonoBehaviour {

    /// <summary>
    /// Order in this list decides each action's slot on the circle.
    /// </summary>
    private List<Action> actions = new List<Action>();

    public Transform container;

    private RectTransform   rectTransform;
    private GameObject      content;
    private StatePlugin     plugin;
    private bool            dead;

    /// <summary>
    /// ElementDistance is the gap between neighbouring action centres; BorderRadius is the margin
    /// outside the ring.
    /// </summary>
    public const float ElementDistance = 126f;
    public const float BorderRadius = 80f;

    private void Awake() {
        rectTransform = GetComponent<RectTransform>();
        content       = GameObject.FindGameObjectWithTag("Content");
        plugin = GetComponent<StatePlugin>();
    }

    private void OnDestroy() {
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
    }

    /// <summary>
    /// Pinning an existing member adds nothing but still reparents it and reruns the layout.
    /// </summary>
    public void PinAction(Action action, bool animate = true) {
        Debug.Log("PinAction");

        if (!actions.Contains(action))
            actions.Add(action);

        action.transform.SetParent(container);
        RefreshSize(animate);
        RefreshActionPositions(animate);
    }

    public void UnpinAction(Action action, bool animate = true) {
        Debug.Log("UnpinAction");

        actions.Remove(action);
        action.transform.SetParent(content.transform);

        if (actions.Count == 0) {
            // The dead flag takes effect immediately and drops the container from the
            // nearest-container search; the delayed destroy matches the 0.2 s resize tween.
            Destroy(gameObject, 0.2f);
            dead = true;
        }

        RefreshSize(animate);
        RefreshActionPositions(animate);
    }

    public bool Dead {
        get { return dead; }
    }

    public int Count {
        get { return actions.Count; }
    }

    public IEnumerable<Action> Actions {
        get { return actions; }
    }

    public bool Contains(Action action) {
        return actions.Contains(action);
    }

    public bool ContainsType(string type) {
        return actions.Exists(a => { return a.type == type; });
    }

    public bool ContainsTag(string tag) {
        // Empty tags never count as a match.
        return actions.Exists(a => { return a.tag == tag && a.tag.Length != 0; });
    }

    /// <summary>
    /// ORs the requirement bits of every member; an empty container gives 0.
    /// </summary>
    public long Modules {
        get {
            var bits = 0L;

            foreach (var action in actions)
                bits |= (long)action.requirements;

            return bits;
        }
    }

    /// <summary>
    /// Diameter is 2 × (80 + element radius). One action gives radius 0 and size 160; no actions
    /// give 0.
    /// </summary>
    private void RefreshSize(bool animate) {
        if (!enabled)
            return;
        
        var targetRadius = 0f;

        if (actions.Count > 0)
            targetRadius = BorderRadius + ElementRadius();

        if (animate) {
            TweenFactory.Tween(this,
                               rectTransform.sizeDelta,
                               new Vector2(targetRadius * 2, targetRadius * 2),
                               0.2f,
                               TweenScaleFunctions.QuadraticEaseInOut,
                               t => { rectTransform.sizeDelta = t.CurrentValue; });
        } else {
            rectTransform.sizeDelta = new Vector2(targetRadius * 2, targetRadius * 2);
        }
    }

    /// <summary>
    /// Action i sits at angle 2πi/n, so the first one is always on the positive x axis.
    /// </summary>
    public void RefreshActionPositions(bool animate) {
        var elementRadius = ElementRadius();

        for (var i = 0; i < actions.Count; i++) {
            var alpha = 2f * Mathf.PI * i / actions.Count;

            var desiredLocalPosition = new Vector2(elementRadius * Mathf.Cos(alpha),
                                                   elementRadius * Mathf.Sin(alpha));

            if (animate) {
                actions[i]
                    .PlaceWhenCan(desiredLocalPosition);
            } else {
                actions[i]
                    .transform.localPosition = desiredLocalPosition;
            }
        }
    }

    /// <summary>
    /// Circumradius of a regular n-gon with side 126, so neighbours stay 126 apart. n=2 gives 63,
    /// n=3 about 72.7, n=4 about 89.1; fewer than two gives 0, which centres a single action.
    /// </summary>
    private float ElementRadius() {
        if (actions.Count > 1)
            return ElementDistance / (2f * Mathf.Sin(Mathf.PI / actions.Count));

        return 0;
    }
}
