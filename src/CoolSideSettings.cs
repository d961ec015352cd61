/*
 * Toggles a panel between heights 120 and 350 by tweening its LayoutElement's preferred height
 * over half a second. Show ignores a request for the state the panel is already in, and
 * layoutElement is only available after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;

public class CoolSideSettings : MonoBehaviour
{
	private LayoutElement layoutElement;

	private bool visible = false;

	private void Start()
	{
		layoutElement = GetComponent<LayoutElement> ();
	}

	public void Toggle()
	{
		Show (!visible);
	}

	public void Show(bool visible)
	{
		if (this.visible == visible)
			return;

		this.visible = visible;

		TweenFactory.Tween (layoutElement, layoutElement.preferredHeight, visible ? (350) : (120), 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (t) => {
			layoutElement.preferredHeight = t.CurrentValue;
		});
	}
}
