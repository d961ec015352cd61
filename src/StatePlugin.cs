/*
 * RefreshService turns one editor state into a StateMachine.State and registers it under its
 * service id in the workspace's state machine. Inside a loop, a state that is not last finishes
 * into the next loop state. The last loop state instead uses the loop container's transitions,
 * stores the first loop state's id as TransitionInLoop, and stores the loop count. A trigger-less
 * outgoing transition overrides that finish target. Actions become state machine actions, and each
 * outgoing transition with usable triggers becomes a triggered transition.
 */
using UnityEngine;

public class StatePlugin : MonoBehaviour
{
	private StateService service;
	private State state;
	private ActionContainer container;

	public StateService Service { get { return service; } }

	private void Awake()
	{
		service = new StateService();
		state = GetComponent<State>();
		container = GetComponent<ActionContainer>();
	}

	public void RefreshService()
	{
		LoopStateContainer loopContainer = GetComponentInParent<LoopStateContainer>();
		int index = 0;
		int transitionId = 0;
		State currentState = state;
		if (loopContainer != null)
		{
			// Index follows child order in the loop container, the same order the loop runs in.
			index = System.Array.IndexOf(loopContainer.states, state);
			// A loop state that is not the last one moves on to the next state in the loop when its
			// actions finish.
			if (index != (loopContainer.states.Length - 1))
			{
				transitionId = loopContainer.states[index + 1].GetComponentInChildren<StatePlugin>().Service.Id;
			}
			else
			{
				currentState = loopContainer.GetComponent<State>();
				service.TransitionInLoop = loopContainer.states[0].GetComponentInChildren<StatePlugin>().Service.Id;
				service.LoopCount = (byte)loopContainer.GetComponent<LoopDataHolder>().count;
			}
		}

		Transition finishTransition = null;
		// If several transitions lack triggers, the last one in the list wins.
		foreach (Transition t in currentState.outs)
		{
			if (t.Triggers.Count > 0)
				continue;
			finishTransition = t;
		}
		StateMachine.Transition stateMachineTransition = null;
		if (finishTransition)
			transitionId = finishTransition.to.GetComponentInChildren<StatePlugin>().Service.Id;
		// Id 0 means nothing follows the actions, so no finish transition is built.
		if (transitionId != 0)
			stateMachineTransition = new StateMachine.Transition(transitionId, StateMachine.Transition.Operator.And);
		// 0 when no transition is taken once the actions finish.
		service.Transition = (byte)transitionId;

		StateMachine.State stateMachineState = new StateMachine.State(stateMachineTransition);
		foreach (Action action in container.Actions)
		{
			DataHolder dataHolder = action.GetComponent<DataHolder>();
			// Actions that yield no state machine action are skipped.
			StateMachine.Action stateMachineAction = dataHolder.GetStateMachineAction();
			if (stateMachineAction != null)
				stateMachineState.AddAction(stateMachineAction);
		}
		foreach (Transition transition in currentState.outs)
		{
			// The transition's or flag chooses Or versus And for combining its triggers.
			StateMachine.Transition triggerTransition = new StateMachine.Transition(transition.to.GetComponentInChildren<StatePlugin>().Service.Id, transition.or ? StateMachine.Transition.Operator.Or : StateMachine.Transition.Operator.And);
			foreach (Trigger trigger in transition.Triggers)
			{
				DataHolder dataHolder = trigger.GetComponent<DataHolder>();
				if (!dataHolder)
					continue;
				StateMachine.Trigger stateMachineTrigger = dataHolder.GetStateMachineTrigger();
				if (stateMachineTrigger != null)
				{
					// The trigger refers back to its state through a WeakReference, which does not
					// keep the state alive.
					stateMachineTrigger.State = new System.WeakReference(stateMachineState);
					stateMachineTrigger.behaviourTrigger = trigger;
					triggerTransition.AddTrigger(stateMachineTrigger);
				}
			}
			// Trigger-less transitions, already used as the finish transition, end up here with no
			// triggers and are not added again.
			if (triggerTransition.HasTriggers)
				stateMachineState.AddTransition(triggerTransition);
		}

		FindObjectOfType<WorkspaceCode>().StateMachine.AddState(service.Id, stateMachineState);
	}
}
