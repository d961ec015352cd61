/*
 * Adds a value Text field to Action. It rewrites the one-based number label in Start and on every
 * elementNumber assignment before passing the value to the base property.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveAction : Action {
    public Text value;

    void Start () {
        if (number)
            number.text = (elementNumber + 1).ToString();
    }

    #region WorkspaceCodePart

    public override int elementNumber {
        get { return base.elementNumber; }
        set {
            if (number)
                number.text = (value + 1).ToString();
            base.elementNumber = value;
        }
    }


    #endregion
}
