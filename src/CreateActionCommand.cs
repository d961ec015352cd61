/*
 * Command subclass whose Execute and UnExecute have empty bodies.
 */
using UnityEngine;

public class CreateActionCommand : Command {
    public override void Execute() {
    }

    public override void UnExecute() {
    }
}
