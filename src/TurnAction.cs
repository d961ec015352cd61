/*
 * Action subclass that adds nothing and uses the base drag and numbering behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnAction : Action {
}
