/*
 * Moves one robot part between its rest position and an offset along its rotated `assembly`
 * direction. `Apply` sets that offset. Configuration events tween the part home, and show its
 * checkmark, once every bit of its module mask is present in `RoboInterface.configInt`. While the
 * bits are missing, the part tweens back to the offset.
 */
using UnityEngine;
using DigitalRuby.Tween;

public class RobotPart : MonoBehaviour {

	public Vector3 assembly;

	public ModuleType type;
	public int index;

	public GameObject checkmark;

	private Vector3 position;
	private Vector3 target;

	// Use this for initialization
	void Start () {
		// Both start at the editor-placed local position, so `Apply(0)` or no `Apply` call at all
		// leaves the part where it was placed.
		target = position = transform.localPosition;

		RoboInterface.RoboConfigurationEvent += RoboConfigurationEvent;
		// Syncs once at startup. Because `connected` starts false, a part whose bits are missing
		// returns early here with no tween.
		RoboConfigurationEvent(null);
	}

	void Update() {
		if (checkmark) {
			checkmark.transform.position = transform.position;
			checkmark.transform.localPosition = new Vector3(checkmark.transform.localPosition.x + 100,
				checkmark.transform.localPosition.y + 100, 0);
		}
	}

	void OnDestroy () {
		RoboInterface.RoboConfigurationEvent -= RoboConfigurationEvent;
	}

	bool connected = false;
	void RoboConfigurationEvent (byte[] config)
	{
		if (type == ModuleType.Unknown) {
			return;
		}
		long bitmask = Module.BitmaskForType(type, index);
		bool connected_ = (RoboInterface.configInt & bitmask) == bitmask;
		// Only a change of state does anything, so repeated events with the same configuration do
		// not restart the tween.
		if (connected_ == connected) {
			return;
		}
		connected = connected_;
		if (checkmark) {
			checkmark.SetActive(connected);
		}
		TweenFactory.Tween(transform, transform.localPosition, connected ? position : target, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t =>
		{
			transform.localPosition = t.CurrentValue;
		}, null);
	}

	public void Apply(float factor) {
		// The offset follows the part's own rotation. For example, with `assembly` (0,1,0), no
		// rotation and factor 3, the target is 3 units above the rest position.
		target = position + factor * (transform.localRotation * assembly);
		if (!connected) {
			transform.localPosition = target;
		}
	}
}
