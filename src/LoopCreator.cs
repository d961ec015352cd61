/*
 * Turns a state into a loop while create mode is on. Pressing this creator spawns the loop prefab
 * beside it, moves the creator's State into the loop, and puts the loop's own State where the
 * original was. The static createMode switch enables every creator and blocks input and dragging
 * on actions and states while it is on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LoopCreator : MonoBehaviour, IPointerDownHandler
{
    public Transform prefab;

    State state;

    private void Awake()
    {
        state = GetComponentInParent<State>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Transform loop = Instantiate(prefab);
        loop.SetParent(transform.parent, false);
        loop.position = transform.position;

        // move the state
        StateContainer oldContainer = GetComponentInParent<StateContainer>();
        oldContainer.UnpinState(state);

        StateContainer newContainer = loop.GetComponentInParent<StateContainer>();
        newContainer.PinState(state);

        oldContainer.PinState(loop.GetComponent<State>());

        createMode = false;
    }

    static bool createMode_ = false;
    public static bool createMode { get => createMode_; set
        {
            createMode_ = value;
            // FindObjectsOfTypeAll also returns inactive objects, so hidden creators and states
            // are switched as well.
            LoopCreator[] loopCreators = Resources.FindObjectsOfTypeAll<LoopCreator>();
            foreach (LoopCreator loopCreator in loopCreators)
            {
                loopCreator.enabled = value;
            }
            Action[] actions = FindObjectsOfType<Action>();
            foreach (Action action in actions)
            {
                action.GetComponent<CanvasGroup>().blocksRaycasts = !value;
            }
            State[] states = Resources.FindObjectsOfTypeAll<State>();
            foreach (State state in states)
            {
                state.enabled = !value;
                state.GetComponent<Draggable>().enabled = !value;
            }
        }
    }
}
