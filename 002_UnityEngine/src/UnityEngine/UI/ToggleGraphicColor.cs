using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI {
[ExecuteInEditMode]
public class ToggleGraphicColor : MonoBehaviour {
	public Graphic target;
	public Color off;
	public Color on;

	Toggle _toggle;

	Toggle toggle {
		get {
			return _toggle ?? (_toggle = GetComponent<Toggle>());
		}
	}

	void Awake() {
		toggle.onValueChanged.AddListener(OnTargetToggleValueChanged);
	}

	/// <summary>
	/// Syncs the toggle's own graphic with isOn; target's color changes only on later value
	/// changes.
	/// </summary>
	void OnEnable() {
		toggle.targetGraphic.enabled = !toggle.isOn;
	}

	void OnTargetToggleValueChanged(bool on) {
		target.color = on ? this.on : off;
	}
}
}
