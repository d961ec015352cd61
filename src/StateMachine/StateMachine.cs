/*
 * Runs a robot program as states whose actions and triggers send requests through RoboInterface
 * and count as finished when an ActionResponseEvent with their id reports status 0x01.
 * StateMachine keeps states by id, and Update polls the current one. It first takes any transition
 * whose triggers fire. Otherwise, once all actions are done, it follows the state's finish
 * transition or falls back to id 0, which ends the run. Entering a state calls Perform, and
 * leaving it calls Leave on its transitions. Clear disposes every state so that actions and
 * triggers unsubscribe from the static event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace StateMachine
{
	public class Action : IDisposable
	{
		private int id;
		protected bool done = false;
		private Action<int> action;

		public Action(Action<int> action)
		{
			// Ids come from the shared counter, so a response can be matched to this action; the
			// ids repeat after 256 allocations.
			id = StateMachine.NextId;
			this.action = action;

			RoboInterface.ActionResponseEvent += OnActionResponse;
		}

		~Action()
		{
		}

		public void Dispose()
		{
			RoboInterface.ActionResponseEvent -= OnActionResponse;
		}

		/// <summary>
		/// Only status 0x01 marks completion; any other status for this id leaves done unchanged.
		/// </summary>
		private void OnActionResponse(byte id, byte status)
		{
			if (this.id != id)
				return;

			switch (status)
			{
				case 0x01:
					done = true;
					break;
			}
		}

		public virtual void Reset()
		{
			done = false;
		}

		public virtual void Perform()
		{
			if (action != null)
				action(id);
		}

		public virtual bool IsDone()
		{
			return done;
		}
	}

	public class State : IDisposable
	{
		private Transition transition;
		private List<Action> actions = new List<Action>();
		private List<Transition> transitions = new List<Transition>();

		public State(Transition transition)
		{
			this.transition = transition;
		}

		public Transition Transition { get { return transition; } }

		public void Dispose()
		{
			foreach (Action e in actions)
				e.Dispose();
			foreach (Transition transition in transitions)
				transition.Dispose();
		}

		public void Perform()
		{
			RoboInterface.SetRunCommand(0x00);
			foreach (Transition transition in transitions)
				transition.Set();
			// Reset comes before Perform, so a re-entered state, such as one in a loop, waits for
			// new responses instead of reusing the last completion.
			foreach (Action e in actions)
			{
				e.Reset();
				e.Perform();
			}
		}

		public void Leave()
		{
			foreach (Transition transition in transitions)
				transition.Leave();
		}

		/// <summary>
		/// A state with no actions counts as done at once.
		/// </summary>
		public bool IsDone()
		{
			foreach (Action e in actions)
			{
				if (!e.IsDone())
					return false;
			}
			return true;
		}

		/// <summary>
		/// Transitions are checked in the order they were added, and the first one that fires wins.
		/// </summary>
		public Transition CheckTriggers()
		{
			foreach (Transition transition in transitions)
				if (transition.CheckTriggers())
					return transition;
			return null;
		}

		public void AddAction(Action action)
		{
			actions.Add(action);
		}

		public void AddTransition(Transition transition)
		{
			transitions.Add(transition);
		}

		public bool HasTriggers
		{
			get { return transitions.Count != 0; }
		}

		public bool HasPossibleTriggerTransition
		{
			get
			{
				foreach (Transition transition in transitions)
					if (transition.HasPossibleTriggers)
						return true;
				return false;
			}
		}
	}

	public class StateMachine
	{
		private static int counter = 0;
		private int current;
		private bool running;
		private WorkspaceCode workspace_;

		public static int NextId
		{
			get
			{
				// Returns the value, then increments and masks to 0..255; with counter 255 the id
				// is 255, and the counter becomes 256 & 0xFF = 0.
				int id = counter++;
				counter &= 0xFF;
				return id;
			}
		}

		private WorkspaceCode workspace
		{
			get
			{
				if (workspace_ == null)
					workspace_ = UnityEngine.Object.FindObjectOfType<WorkspaceCode>();
				return workspace_;
			}
		}

		public void Update()
		{
			// Id 0 means no current state, so Update stays idle until SwitchState moves elsewhere.
			if (!running || current == 0)
				return;

			var state = states[current];
			Transition transition = state.CheckTriggers();
			if (transition != null)
				SwitchState(transition.Id);
			else if (state.IsDone())
			{
				// A finished state with no finish transition stays put while any trigger could
				// still fire; otherwise it switches to 0.
				if (state.Transition != null)
					SwitchState(state.Transition.Id);
				else if (!state.HasPossibleTriggerTransition)
					SwitchState(0);
			}
		}

		public void Run()
		{
			if (running)
				return;

			running = true;

			// running is set even without a matching state, so a later SwitchState performs the
			// state it moves to.
			if (!states.ContainsKey(current))
				return;

			states[current].Perform();
		}

		public void Stop()
		{
			if (!running)
				return;

			running = false;
		}

		public void SwitchState(int state)
		{
			SwitchState(state, true);
		}

		private void SwitchState(int state, bool alert)
		{
			// Switching to the current id is ignored, so the state is not performed again.
			if (current == state)
				return;

			if (states.ContainsKey(current))
				states[current].Leave();

			current = state;

			if (state == 0)
			{
				// Only a run the workspace started is switched off; a challenge's preview ends without it.
				if (workspace.Running)
					workspace.ToggleRun();
				return;
			}

			if (!states.ContainsKey(current))
				return;

			var nextState = states[current];
			if (running)
				nextState.Perform();
 			// The new id is reported as a byte even when the machine is not running, but not when
 			// the id has no state.
 			if (alert)
				RoboInterface.InvokeCurrentState((byte)state);
		}

		private Dictionary<int, State> states = new Dictionary<int, State>();

		public void AddState(int id, State state)
		{
			states[id] = state;
		}

		public State GetState(int id)
		{
			return states[id];
		}

		public void Clear()
		{
			foreach (KeyValuePair<int, State> kvp in states)
				kvp.Value.Dispose();
			states.Clear();
			// Resetting to 0 leaves Update idle until a state is switched to.
			current = 0;
		}
	}

	public class Transition : IDisposable
	{
		public enum Operator
		{
			And,
			Or
		}

		private int id;
		private Operator op;

		public Transition(int id, Operator op)
		{
			this.id = id;
			this.op = op;
		}

		public int Id { get { return id; } }

		public void Dispose()
		{
			foreach (Trigger trigger in triggers)
				trigger.Dispose();
		}

		public void Set()
		{
			foreach (Trigger trigger in triggers)
				trigger.Set();
		}

		public void Leave()
		{
			foreach (Trigger trigger in triggers)
				trigger.Leave();
		}

		public bool CheckTriggers()
		{
			// The seed is true for And and false for Or, so a transition with no triggers gives
			// true under And and false under Or.
			bool result = (op == Operator.And);
			foreach (Trigger trigger in triggers)
			{
				bool check = trigger.CheckCondition();
				if (op == Operator.And)
					result = result && check;
				else
					result = result || check;
			}
			return result;
		}

		private List<Trigger> triggers = new List<Trigger>();

		public void AddTrigger(Trigger trigger)
		{
			triggers.Add(trigger);
		}

		public bool HasTriggers
		{
			get { return triggers.Count != 0; }
		}

		/// <summary>
		/// The base IsPossible always returns true, so this is false only with no triggers unless a
		/// subclass overrides it.
		/// </summary>
		public bool HasPossibleTriggers
		{
			get
			{
				foreach (Trigger trigger in triggers)
					if (trigger.IsPossible())
						return true;
				return false;
			}
		}
	}

	public class Trigger : IDisposable
	{
		private int id;
		protected bool done = false;
		private Action<int> trigger;
		public WeakReference State;
		public global::Trigger behaviourTrigger;

		public Trigger(Action<int> trigger)
		{
			id = StateMachine.NextId;
			this.trigger = trigger;

			RoboInterface.ActionResponseEvent += OnActionResponse;
		}

		~Trigger()
		{
		}

		public virtual void Dispose()
		{
			RoboInterface.ActionResponseEvent -= OnActionResponse;
		}

		private void OnActionResponse(byte id, byte status)
		{
			if (this.id != id)
				return;

			switch (status)
			{
				case 0x01:
					done = true;
					break;
			}
		}

		public virtual bool CheckCondition()
		{
			if (done)
				behaviourTrigger.Highlight(true, false);
			return done;
		}

		public virtual bool IsPossible()
		{
			return true;
		}

		public void Leave()
		{
			// The highlight clears one second after leaving, through a coroutine run on the editor
			// trigger.
			behaviourTrigger.StartCoroutine(DelayHighlight(1f));
		}

		private IEnumerator DelayHighlight(float seconds)
		{
			yield return new UnityEngine.WaitForSeconds(seconds);
			behaviourTrigger.Highlight(false, true);
		}

		/// <summary>
		/// Clearing done before resending means only responses after entering the state count.
		/// </summary>
		public virtual void Set()
		{
			behaviourTrigger.Highlight(false, false);
			done = false;
			if (trigger != null)
				trigger(id);
		}
	}
}
