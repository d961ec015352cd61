/*
 * Scales and fades a popup in from zero on Start, and DestroyThis scales it back out before
 * destroying it. Tweens are keyed on this component so OnDestroy can cancel them. A CanvasGroup on
 * the same object is required.
 */
using System;
using DigitalRuby.Tween;
using UnityEngine;

public class Popup : MonoBehaviour
{
	private CanvasGroup canvasGroup;
	public bool animate = true;

	private void Start()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		if (animate)
		{
			Animate(0f, 1f, null);
		}
	}

	private void OnDestroy()
	{
		// Cancels a running tween with DoNotModify so its callbacks no longer reach this destroyed
		// object.
		TweenFactory.RemoveTweenKey(this, TweenStopBehavior.DoNotModify);
	}

	public void DestroyThis()
	{
		if (animate)
		{
			Animate(1f, 0f, delegate
			{
				Destroy(gameObject);
			});
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Animate(float start, float end, System.Action action = null)
	{
		// Input is blocked during the 0.2 s tween. The completion callback restores it before
		// running the optional action.
		canvasGroup.interactable = false;
		TweenFactory.Tween(this, start, end, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, delegate (ITween<float> t)
		{
			transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue, t.CurrentValue);
			canvasGroup.alpha = t.CurrentValue;
		}, delegate (ITween<float> t)
		{
			canvasGroup.interactable = true;
			if (action != null)
			{
				action();
			}
		});
	}
}
