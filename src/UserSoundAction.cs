/*
 * Action subclass that styles itself by element number through an ObjectStyle, if one is present.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserSoundAction : Action {

    private ObjectStyle style;

    /// <summary>
    /// Skips styling when there is no ObjectStyle, and the setter likewise only stores the number
    /// until a style is found.
    /// </summary>
    private void Start() {
        style = GetComponent<ObjectStyle>();
        if (style)
            style.SetStyle(elementNumber);
    }

    #region WorkspaceCodePart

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
