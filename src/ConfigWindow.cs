/*
 * A settings panel that slides up by its own height when shown and back to zero when hidden, with
 * commands for firmware update, USB mounting and bug reports. Show returns early when the state is
 * unchanged, so repeated calls never restart the 0.5 s tween.
 */
using UnityEngine;
using DigitalRuby.Tween;
using UnityEngine.UI;

public class ConfigWindow : MonoBehaviour {

	public GameObject tapToHide;

	private RectTransform rectTransform;

	private bool visible = false;

	private bool mount;
	public Image usb;

	void Start() {
		rectTransform = GetComponent<RectTransform>();
	}

	public void Show(bool visible) {
		if (this.visible != visible) {
			this.visible = visible;

			tapToHide.SetActive(visible);

			TweenFactory.Tween(rectTransform, rectTransform.anchoredPosition.y, visible ? rectTransform.rect.height : 0.0f, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, (tween) => {
				Vector2 tempPosition = rectTransform.anchoredPosition;
				tempPosition.y = tween.CurrentValue;
				rectTransform.anchoredPosition = tempPosition;
			}, null);
		}
	}

	public void UpdateCommand(){
		RoboInterface.FirmwareUpdate (true, true);	
	}

	public void ToggleMountCommand(){
		// The mount state is tracked only in this field, starting false, and each press flips it,
		// recolours the icon green or gray and sends the new state.
		mount = !mount;

		usb.color = mount ? Color.green : Color.gray;

		RoboInterface.MountUSB (mount);
	}

	public void BugReport(){
		FindObjectOfType<global::BugReport>().Report();
	}
}
