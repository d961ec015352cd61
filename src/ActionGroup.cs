/*
 * Shows a collapsible group that tweens its size between its original size and the size of its
 * container. It fades the icon out and the container's CanvasGroup in as it opens. Expanding one
 * group closes every other group through CloseGroups.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class ActionGroup : MonoBehaviour {
    public Graphic      icon;
    public RectTransform container;

    private RectTransform    rectTransform;
    private Vector2          originalSizeDelta;
    private LayoutElement    layoutElement;
    private CanvasGroup      containerCanvasGroup;

    private bool expand;

    // Use this for initialization
    private void Start () {
        rectTransform     = GetComponent<RectTransform>();
        originalSizeDelta = rectTransform.sizeDelta;
        layoutElement     = GetComponent<LayoutElement>();
        containerCanvasGroup = container.GetComponent<CanvasGroup>();
    }

    public void Expand(bool expand) {
        // Collapsing a group that is already collapsed returns at once; expanding again restarts
        // the tween.
        if (this.expand == expand && !expand) return;
        if (expand) CloseGroups(this);

        this.expand = expand;

        // Reads the size again when the one recorded in Start sums to zero.
        if (Mathf.Approximately(Vector2.Dot(originalSizeDelta, Vector2.one), 0f))
            originalSizeDelta = rectTransform.sizeDelta;

        // Resumes from the current size. Original width 100, container width 400 and current width
        // 250 give progress 0.5.
        var progress = (rectTransform.sizeDelta.x - originalSizeDelta.x) / (container.sizeDelta.x - originalSizeDelta.x);

        // The container is set to the current alpha before it is activated, so it fades in without
        // a jump.
        if (expand) {
            containerCanvasGroup.alpha = progress;
            container.gameObject.SetActive(true);
        }

        TweenFactory.Tween(this,
                           progress,
                           expand ? 1f : 0f,
                           0.2f,
                           TweenScaleFunctions.QuadraticEaseInOut,

                           t => {
                                progress = t.CurrentValue;

                                icon.color = icon.color.ColorWithAlpha(1f - progress);

                                rectTransform.sizeDelta = Vector2.Lerp(originalSizeDelta, container.sizeDelta, progress);

                                containerCanvasGroup.alpha = progress;

                                // Mirroring the rect into the LayoutElement makes the surrounding
                                // layout follow the animation.
                                layoutElement.preferredWidth = rectTransform.rect.width;
                                layoutElement.preferredHeight = rectTransform.rect.height;
                            },

                            t => {
                                // The container is deactivated only after a collapse finishes.
                                if (!expand)
                                    container.gameObject.SetActive(false);
                            });
    }

    public void Toggle() {
        Expand(!expand);
    }

    public static void CloseGroups(ActionGroup except = null) {
        var allGroups = FindObjectsOfType<ActionGroup>();

        foreach (var group in allGroups)
            if (group != except)
                group.Expand(false);
        }
}
