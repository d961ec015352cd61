/*
 * Action subclass that writes the one-based element number into its number label in Start and on
 * every elementNumber assignment.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServoAction : Action {

    private void Start () {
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
