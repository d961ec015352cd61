/*
 * Keeps a stack of panels and slides between them horizontally over half a second, using the
 * DigitalRuby tween library. Push slides the new panel in from the right while the previous one
 * leaves to the left. Pop and PopAll slide the panel below in from the left. The outgoing panel
 * stops blocking raycasts at once and is deactivated when the tween completes. The incoming panel
 * blocks raycasts only after it lands, so the panels take no input during the slide. Every panel
 * needs a CanvasGroup, and main, pushed in Start, is never removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FlowLayout : MonoBehaviour {
    RectTransform rectTransform;
    public RectTransform main;
    /// <summary>
    /// The top of the stack is the panel currently shown.
    /// </summary>
    Stack<RectTransform> views = new Stack<RectTransform>();

    void Start() {
        rectTransform = GetComponent<RectTransform>();
        Push(main);
    }

    public void Push(RectTransform rect) {
        // The first panel appears in place, without animation.
        if (views.Count==0) {
            views.Push(rect);
            rect.gameObject.SetActive(true);
            rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
            return;
        }
        
        RectTransform old = views.Peek();

        views.Push(rect);
        
        // One container width. With width 800, the new panel moves from x=800 to 0 while the old
        // one moves from 0 to -800.
        Vector3 width = new Vector3(rectTransform.rect.width, 0);
        rect.localPosition = width;
        rect.gameObject.SetActive(true);

        old.GetComponent<CanvasGroup>().blocksRaycasts = false;

        DigitalRuby.Tween.TweenFactory.Tween(
            rectTransform,
            rect.localPosition,
            Vector3.zero,
            0.5f,
            DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut,
            (t) => {
                rect.localPosition = t.CurrentValue;
                old.localPosition = t.CurrentValue - width;
            },
            (t) => {
                old.gameObject.SetActive(false);
                rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        );
    }

    public void Pop() {
        // The root panel always stays on the stack.
        if (views.Count <=1) return;

        RectTransform old = views.Pop();
        RectTransform rect = views.Peek();

        Vector3 width = new Vector3(rectTransform.rect.width, 0);
        rect.localPosition = -width;
        rect.gameObject.SetActive(true);

        old.GetComponent<CanvasGroup>().blocksRaycasts = false;

        DigitalRuby.Tween.TweenFactory.Tween(
            rectTransform,
            rect.localPosition,
            Vector3.zero,
            0.5f,
            DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut,
            (t) => {
                rect.localPosition = t.CurrentValue;
                old.localPosition = t.CurrentValue + width;
            },
            (t) => {
                old.gameObject.SetActive(false);
                rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        );
    }

    /// <summary>
    /// Only the current top panel animates out. The panels between it and the root are popped
    /// without any tween, and the root slides in from the left.
    /// </summary>
    public void PopAll() {
        if (views.Count <=1) return;

        RectTransform old = views.Pop();
        RectTransform rect = views.Peek();

        while (views.Count > 1) {
            views.Pop();
            rect = views.Peek();
        }

        Vector3 width = new Vector3(rectTransform.rect.width, 0);
        rect.localPosition = -width;
        rect.gameObject.SetActive(true);

        old.GetComponent<CanvasGroup>().blocksRaycasts = false;

        DigitalRuby.Tween.TweenFactory.Tween(
            rectTransform,
            rect.localPosition,
            Vector3.zero,
            0.5f,
            DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut,
            (t) => {
                rect.localPosition = t.CurrentValue;
                old.localPosition = t.CurrentValue + width;
            },
            (t) => {
                old.gameObject.SetActive(false);
                rect.GetComponent<CanvasGroup>().blocksRaycasts = true;
            }
        );
    }
}
