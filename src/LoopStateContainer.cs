/*
 * Lays out the states inside a loop in one row ordered by x and sizes the loop's frame around
 * them. Each frame it re-places them, and it removes the loop once only its own State remains. On
 * destruction it hands its states to the enclosing container so they are not lost with it.
 */
using UnityEngine;

public class LoopStateContainer : StateContainer
{
    public float border = 50.0f;
    public float spacing = 50.0f;
    RectTransform rectTransform;

    public override void Awake()
    {
        base.Awake();
        rectTransform = GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        // Starting from the parent skips this container, because GetComponentInParent also checks
        // the object it is called on.
        StateContainer parentContainer = transform.parent.GetComponentInParent<StateContainer>();
        if (!parentContainer) return;

        // move all states that are in this loop into the parent container
        State[] states = this.states;
        foreach (State state in states)
        {
            parentContainer.PinState(state);
        }
    }

    void Update()
    {
        PlaceStates();

        // GetComponentsInChildren includes the loop's own State, so a length of 1 means the loop
        // holds no other state.
        State[] states = GetComponentsInChildren<State>();

        // remove the loop if there are no states in it
        if (states.Length == 1)
        {
            transform.parent.GetComponentInParent<StateContainer>().UnpinState(GetComponent<State>());
            Destroy(gameObject);
        }
    }

    public override void PlaceStates()
    {
        State[] states = this.states;
        System.Array.Sort(
            states, 
            (x, y) => (int)(x.transform.position.x - y.transform.position.x));

        // Worked example: widths 100 and 200 with spacing 50 give totalWidth 350, centres at -125
        // and 75, and a frame 450 wide with border 50.
        float totalWidth = 0;
        float height = 0;
        foreach (State state in states)
        {
            // Skips the loop's own State, should it be among the states.
            if (state.gameObject == gameObject)
            {
                continue;
            }
            state.transform.SetAsLastSibling(); // move it to the front for dragging
            RectTransform stateRectTransform = state.GetComponent<RectTransform>();
            if (height < stateRectTransform.rect.height)
            {
                height = stateRectTransform.rect.height;
            }
            // Spacing is added only between states, never before the first one.
            if (totalWidth > 0)
            {
                totalWidth += spacing;
            }
            totalWidth += stateRectTransform.rect.width;
        }

        float pos = 0;
        foreach (State state in states)
        {
            if (state.gameObject == gameObject)
            {
                continue;
            }
            RectTransform stateRectTransform = state.GetComponent<RectTransform>();

            stateRectTransform.localPosition = new Vector2(
                pos + stateRectTransform.rect.width / 2 - totalWidth / 2, 
                0);

            pos += stateRectTransform.rect.width + spacing;
        }
        
        rectTransform.sizeDelta = new Vector2(totalWidth + border * 2, height + border * 2);
    }

    public void OnPinState(State state)
    {
        Debug.Log("OnPinState");
    }

    public void OnUnpinState(State state)
    {
        Debug.Log("OnUnpinState");
    }
}
