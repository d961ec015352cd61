/*
 * Forwards begin, drag and end-drag events by SendMessage to target, or to the nearest parent
 * ScrollRect's object when target is unset. An enclosing scroller therefore still moves when the
 * drag starts on this element. DontRequireReceiver means no error occurs when no component handles
 * the message.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PassDrag : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IEventSystemHandler
{
	public GameObject target;
	private ScrollRect scrollRect_;
	private ScrollRect scrollRect
	{
		get
		{
			if (scrollRect_ == null)
			{
				scrollRect_ = GetComponentInParent<ScrollRect>();
			}
			return scrollRect_;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		(target == null ? scrollRect.gameObject : target).SendMessage("OnBeginDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}

	public void OnDrag(PointerEventData eventData)
	{
		(target == null ? scrollRect.gameObject : target).SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		(target == null ? scrollRect.gameObject : target).SendMessage("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
	}
}
