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
	/// Syncs target's color with isOn; later value changes keep it in step.
	/// </summary>
	void OnEnable() {
		OnTargetToggleValueChanged(toggle.isOn);
	}

	void OnTargetToggleValueChanged(bool on) {
		target.color = on ? this.on : off;
	}
}
}
