/*
 * A floating hint window that follows a target RectTransform at a fixed local offset. It destroys
 * itself once the target is gone, or when the target is clicked through a HintKiller added to that
 * target.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Hint : MonoBehaviour
{
    public Text label;
    public RectTransform window;

    Vector2 offset;
    RectTransform target;

    public void SetHint(string text, float width, float height, float x, float y, Vector2 offset, RectTransform target)
    {
        label.text = text;
        window.sizeDelta = new Vector2(width, height);
        // x and y become the window's pivot, which decides the side of the anchor the window
        // extends toward.
        window.pivot = new Vector2(x, y);
        window.anchoredPosition = Vector2.zero;
        this.offset = offset;
        this.target = target;
        target.gameObject.AddComponent<HintKiller>().hint = this;
    }

    void Update()
    {
        if (target)
        {
            transform.position = target.position;
            transform.localPosition += new Vector3(offset.x, offset.y, 0);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Kill()
    {
        Destroy(gameObject);
    }
}
