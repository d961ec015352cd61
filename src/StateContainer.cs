/*
 * Holds states as children of the container transform, listed in child order. Pinning reparents a
 * state under it and unpinning moves it back to the "Content" object. Each sends OnPinState or
 * OnUnpinState to this GameObject without needing a receiver. PlaceStates does nothing here.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateContainer : MonoBehaviour
{
	public Transform container;
	
	private State state;
	private GameObject content;

	public virtual void Awake()
	{
		state = GetComponent<State>();
		content = GameObject.FindGameObjectWithTag("Content");
	}

	public virtual void PlaceStates()
	{
	}

	public State[] states
	{
		get
		{
			List<State> states_ = new List<State>();
			foreach (Transform t in container)
			{
				State state_ = t.GetComponent<State>();
				if (state_)
					states_.Add(state_);
			}
			return states_.ToArray();
		}
	}

	public void PinState(State state)
	{
		state.transform.SetParent(container);
		SendMessage("OnPinState", state, SendMessageOptions.DontRequireReceiver);
	}

	public void UnpinState(State state)
	{
		state.transform.SetParent(content.transform);
		SendMessage("OnUnpinState", state, SendMessageOptions.DontRequireReceiver);
	}
}
