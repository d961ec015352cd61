/*
 * Action subclass that shows its element number, one-based, in the number label at Start and on
 * each elementNumber assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignalAction : Action {
    private void Start() {
        number.text = (elementNumber + 1).ToString();
    }

    #region WorkspaceCodePart

    public override int elementNumber {
        get { return base.elementNumber; }
        set {
            number.text = (value + 1).ToString();
            base.elementNumber = value;
        }
    }


    #endregion
}
