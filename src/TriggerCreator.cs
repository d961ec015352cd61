/*
 * Spawns one trigger from a prefab. While the pointer drags, the trigger is shown only when a
 * Transition lies within 50 units, and it is attached there. On release the trigger stays on the
 * nearest transition or is destroyed. The creator destroys itself either way, so each creator
 * places at most one trigger.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TriggerCreator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public Trigger triggerPrefab;
    public RectTransform shadow;
    
    private Transition[] transitions;
    private Trigger trigger;
    private void Awake()
    {
        // Transitions are cached at Awake, so any made later are never candidates.
        transitions = FindObjectsOfType<Transition>();

        trigger = Instantiate(triggerPrefab);
    }

    private void Update()
    {
    }

    void OnDestroy()
    {
        TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
    }

    private void AnimateShadow(bool show)
    {
        // Hides the shadow by scaling it to zero rather than flattening it. The tween is keyed on
        // this, which OnDestroy removes.
        TweenFactory.Tween(this, shadow.localScale, show ? Vector3.one : Vector3.zero, 0.2f,
            TweenScaleFunctions.QuadraticEaseInOut, t => shadow.localScale = t.CurrentValue);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        AnimateShadow(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        AnimateShadow(false);
        
        var nearest = FindNearestTransition(eventData);
        if (nearest)
        {
            trigger.gameObject.SetActive(true);
            trigger.SetTransition(nearest);
            nearest.AddTrigger(trigger);
        }
        else
        {
            // With no transition near the release point, the unused trigger is discarded.
            Destroy(trigger.gameObject);
        }
        
        Destroy(gameObject);
    }

    private Transition FindNearestTransition(PointerEventData eventData)
    {
        Transition nearest = null;
        float nearestDistance = float.MaxValue;

        Vector2 p;
        // The pointer is converted into the parent's space. Unlike Trigger, no transition is
        // filtered out for capacity, type or module requirements.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent as RectTransform, eventData.position, null, out p);

        foreach (var t in transitions)
        {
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

        // The snap radius here is 50, a quarter of Trigger's NearestLimit.
        return (nearest && nearestDistance < 50f) ? nearest : null;
    }

    public void OnDrag(PointerEventData eventData)
    {
        var nearest = FindNearestTransition(eventData);
        trigger.gameObject.SetActive(nearest != null);
        if (nearest)
        {
            trigger.SetTransition(nearest);
        }
    }
}
