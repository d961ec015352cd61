/*
 * Slides a notification body in and out with a half-second tween on its anchored y position, and
 * can destroy the object once the slide-out ends.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DigitalRuby.Tween;

public class Notification : MonoBehaviour {
    public Text text;
    public RectTransform body;
    public RectTransform layout;

    private bool visible;
    private AudioSource audio;

    private void Start() {
        audio = GetComponent<AudioSource>();
        StartCoroutine(StartAudio());
    }

    /// <summary>
    /// Audio is switched on 0.2 seconds after Start.
    /// </summary>
    private IEnumerator StartAudio() {
        yield return new WaitForSeconds(0.2f);
        audio.enabled = true;
    }

    /// <summary>
    /// A call matching the current state returns at once, so a repeated Show(false, true) never
    /// schedules the destroy again. Shown, the body rests at y -50; hidden, it moves to y equal to
    /// its own height.
    /// </summary>
    public void Show(bool visible, bool killAfter = false) {
        if (this.visible == visible) {
            return;
        }

        this.visible = visible;

        TweenFactory.Tween(body, body.anchoredPosition.y, visible ? -50 : body.rect.height, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            var anchoredPosition = body.anchoredPosition;
            anchoredPosition.y = t.CurrentValue;
            body.anchoredPosition = anchoredPosition;
        }, e => {
            if (killAfter) {
                Destroy(gameObject);
            }
        });
    }

    /// <summary>
    /// Removes the tween keyed on body so its callbacks do not run against a destroyed object.
    /// </summary>
    private void OnDestroy() {
        TweenFactory.RemoveTweenKey(body, TweenStopBehavior.DoNotModify);
    }
}
