/*
 * Manages a horizontal ScrollRect of groups. It shifts the content when it first overflows the
 * viewport, shows the left and right arrows only where more content lies, and fades the scroll bar
 * out.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class GroupsScroll : MonoBehaviour
{
    public Graphic left;
    public Graphic right;
    public Graphic scrollBar;

    ScrollRect scrollRect;

    bool wasVisible = false;

    private bool Visible
    {
        get
        {
            return scrollRect.viewport.rect.width < scrollRect.content.rect.width;
        }
    }

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void LateUpdate()
    {
        // A negative viewport width skips the check without updating wasVisible.
        if (scrollRect.viewport.rect.width < 0)
        {
            return;
        }
        if (!wasVisible && Visible)
        {
            // Example: content 1200 wide in an 800 viewport moves to x 200 on the frame it starts
            // to overflow.
            scrollRect.content.localPosition = new Vector3((scrollRect.content.rect.width - scrollRect.viewport.rect.width) / 2, 0, 0);
        }
        wasVisible = Visible;
    }

    public void ShowScroll(bool visible)
    {
        if (!scrollBar)
        {
            return;
        }
        if (visible)
        {
            TweenFactory.RemoveTweenKey(scrollBar, TweenStopBehavior.DoNotModify);
            scrollBar.color = Color.white;
        }
        else
        {
            // The scroll bar fades to transparent over 0.2 s; showing it again removes that tween
            // and makes it opaque at once.
            TweenFactory.Tween(scrollBar, scrollBar.color, new Color(1, 1, 1, 0), 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (t) => scrollBar.color = t.CurrentValue);
        }
    }
    
    public void ScrollChanged(Vector2 value)
    {
        bool visible = Visible;
        // A normalized x of 0 hides the left arrow, and 1 hides the right one.
        left.gameObject.SetActive(visible && value.x > 0);
        right.gameObject.SetActive(visible && value.x < 1);
    }
}
