/*
 * Keeps this element's width equal to its parent's width minus its own height, and updates it on
 * every size change, also in the editor. For example, a parent 400 wide and a height of 60 give a
 * width of 340.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class WidthMinusHeight : UIBehaviour {

	private RectTransform rectTransform_;

	private RectTransform rectTransform {
		get {
			if (rectTransform_ == null) {
				rectTransform_ = GetComponent<RectTransform>();
			}
			return rectTransform_;
		}
	}

	protected override void OnRectTransformDimensionsChange() {
		float width = (rectTransform.parent.transform as RectTransform).rect.width;
		rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
			width - rectTransform.rect.height);
	}

}
