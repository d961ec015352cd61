/*
 * Action subclass that shows its element number through ObjectStyle.SetStyle rather than text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundAction : Action {

    private ObjectStyle style;

    private void Start() {
        style = GetComponent<ObjectStyle>();
        style.SetStyle(elementNumber);
    }

    #region WorkspaceCodePart

    /// <summary>
    /// Before Start has fetched the style, the setter only stores the number; Start then applies
    /// it.
    /// </summary>
    public override int elementNumber {
        get { return base.elementNumber; }
        set {
            if (style)
                style.SetStyle(value);
            base.elementNumber = value;
        }
    }

    #endregion
}
