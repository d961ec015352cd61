/*
 * Keeps undo and redo histories of Command objects in two stacks. AddCommand only records a
 * command, so the caller must already have applied it. Undo reverses the newest command and moves
 * it to the redo stack, and Redo reapplies it and moves it back. Every change reports through the
 * two events whether each stack is non-empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class History : MonoBehaviour
{
    [System.Serializable]
    public class HistoryEvent : UnityEvent<bool>
    {
    }

    public HistoryEvent onUndoAvailable;
    public HistoryEvent onRedoAvailable;

    private Stack<Command> undoStack = new Stack<Command>();
    private Stack<Command> redoStack = new Stack<Command>();

    public void AddCommand(Command command)
    {
        undoStack.Push(command);
        // A new command starts a fresh branch, so anything undone earlier can no longer be redone.
        redoStack.Clear();
        SendEvents();
    }

    public void Undo()
    {
        if (undoStack.Count == 0)
        {
            return;
        }
        Command command = undoStack.Pop();
        command.UnExecute();
        redoStack.Push(command);
        SendEvents();
    }

    public void Redo()
    {
        if (redoStack.Count == 0)
        {
            return;
        }
        Command command = redoStack.Pop();
        command.Execute();
        undoStack.Push(command);
        SendEvents();
    }

    private void SendEvents()
    {
        if (onUndoAvailable != null)
        {
            onUndoAvailable.Invoke(undoStack.Count > 0);
        }
        if (onRedoAvailable != null)
        {
            onRedoAvailable.Invoke(redoStack.Count > 0);
        }
    }
}
