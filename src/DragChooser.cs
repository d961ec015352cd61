/*
 * Forwards a drag to one of two objects, chosen by the drag's main direction when it begins. It
 * sends the begin, drag and end events by message to that object. target holds the chosen object
 * between OnBeginDrag and OnEndDrag.
 */
using UnityEngine.EventSystems;
using UnityEngine;

public class DragChooser: MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {
    public GameObject horizontal;
    public GameObject vertical;


    GameObject target;
    
    #region IBeginDragHandler implementation

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 diff = eventData.position - eventData.pressPosition;
        Debug.Log(diff);
        // Ties go vertical. For example, a move of (30, -10) from the press point goes to
        // horizontal and (10, 10) to vertical.
        if (Mathf.Abs(diff.x) > Mathf.Abs(diff.y))
        {
            target = horizontal;
        }
        else
        {
            target = vertical;
        }
        // DontRequireReceiver lets the chosen object lack a handler without an error.
        target.SendMessage("OnBeginDrag",eventData,SendMessageOptions.DontRequireReceiver);
    }

    #endregion

    #region IDragHandler implementation

    public void OnDrag(PointerEventData eventData)
    {
        target.SendMessage("OnDrag", eventData, SendMessageOptions.DontRequireReceiver);
    }

    #endregion

    #region IEndDragHandler implementation

    public void OnEndDrag(PointerEventData eventData)
    {
        target.SendMessage("OnEndDrag", eventData, SendMessageOptions.DontRequireReceiver);
        // Cleared so the next drag picks its direction again.
        target = null;
    }

    #endregion

}
