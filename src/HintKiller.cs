/*
 * A click on the object this sits on destroys its hint, then removes this component.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HintKiller : MonoBehaviour, IPointerClickHandler
{
    public Hint hint;

    public void OnPointerClick(PointerEventData eventData)
    {
        hint.Kill();
        Destroy(this);
    }
}
