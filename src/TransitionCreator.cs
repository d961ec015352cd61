/*
 * Lets the user drag new transitions out of a state. Pointer-down creates one from this handle's
 * state, and RefreshTarget attaches it to whatever state lies under the pointer. When a drag
 * passes over a state, OnDrag commits the transition unless it is a duplicate, then starts another
 * from that state, so one drag can chain several. Pointer-up keeps the last transition only if it
 * is connected and not a duplicate. transition_ and current_ are static, so every handle shares
 * one drag in progress, and createMode shows or hides every handle.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TransitionCreator : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	public Transition prefab;
	State state;
	RectTransform workspaceRect;

	static Transition transition_ = null;

	void Awake() {
		state = GetComponentInParent<State>();
		workspaceRect = (RectTransform)FindObjectOfType<WorkspaceCode>().GetComponent<StateContainer>().container;
		// Handles start hidden unless create mode is on.
		gameObject.SetActive(createMode);
	}

	public static Transition transition {
		get {
			return transition_;
		}
	}

	static State current_;

	void CreateTransition(PointerEventData eventData) {
		transition_ = Instantiate(prefab);
		transition_.transform.SetParent(workspaceRect, false);
		transition_.transform.SetAsFirstSibling();
		Vector3 pos;
		RectTransformUtility.ScreenPointToWorldPointInRectangle(workspaceRect, eventData.position, null, out pos);
		transition_.target = pos;
		transition_.from = current_;
		transition_.RefreshTransform();
	}

	public void OnPointerDown(PointerEventData eventData) {
		current_ = state;
		CreateTransition(eventData);
	}

	public void OnPointerUp(PointerEventData eventData) {
		if(!transition_) return;
		RefreshTarget(eventData);
		// A transition is a duplicate when the target's incoming list already holds another one
		// from the same source; duplicates and unconnected transitions are destroyed.
		if(transition_.to) {
			//Check duplicate
			foreach(var t in transition_.to.ins) {
				if(t.from == transition_.from && t != transition_) {
					Destroy(transition_.gameObject);
					transition_ = null;
					break;
				}
			}
		} else {
			Destroy(transition_.gameObject);
		}
		transition_ = null;
		current_ = null;
	}

	public void OnDrag(PointerEventData eventData) {
		//Create new transition when dragging over a state
		RefreshTarget(eventData);
		if(transition_.to != null) {
			//Check valid
			current_ = transition_.to;
			foreach(var t in transition_.to.ins) {
				if(t.from == transition_.from && t != transition_) {
					Destroy(transition_.gameObject);
					transition_ = null;
					break;
				}
			}
			// The project is marked changed only when the committed transition is not a duplicate.
			if(transition_ != null)
				WorkspaceCode.projectChanged = true;
			CreateTransition(eventData);
		}
	}

	void RefreshTarget(PointerEventData eventData) {
		if(!transition_) return;
		State state = null;
		if(eventData.pointerCurrentRaycast.gameObject) {
			state = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<State>();
		}
		// When the pointer is over nothing or over current_, the transition stays unattached and
		// follows the pointer.
		if(state != current_ && state != null) {
			var loop = state.GetComponentInParent<LoopStateContainer>();
			if(loop != null) {
				// A state inside a loop container redirects the connection to the loop's own
				// State.
				state = loop.GetComponent<State>();
			}
			transition_.target = state.transform.position;
			transition_.to = state;
		} else {
			Vector3 pos;
			RectTransformUtility.ScreenPointToWorldPointInRectangle(workspaceRect, eventData.position, null, out pos);
			transition_.target = pos;
			transition_.to = null;
		}
	}

	static bool createMode_ = false;

	public static bool createMode {
		get {
			return createMode_;
		}
		set {
			createMode_ = value;
			// FindObjectsOfTypeAll also returns inactive objects, which matters because hidden
			// handles are inactive.
			var creators = Resources.FindObjectsOfTypeAll<TransitionCreator>();
			foreach(var c in creators) {
				c.gameObject.SetActive(value);
			}
		}
	}
}
