using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DigitalRuby.Tween;

/// <summary>
/// Script responsible for creation and execution of the scenario
/// </summary>
public class Scenario : MonoBehaviour
{
	/// <summary>
	/// Class which represents actions needed to start hand animation 
	/// </summary>
	public class HandAnimation
	{
		/// <summary>
		/// Zero or less skips the tween, so start and end run back to back in the same call.
		/// </summary>
		public float duration;
		public System.Func<float, float> scaleFunc;
		public System.Action<RectTransform> start;
		public System.Action<RectTransform> end;
		public System.Action<RectTransform, float> progress;

		/// <summary>
		/// Captures the target position when the animation is built, not when it runs, so a target
		/// that moves later is not followed.
		/// </summary>
		public static HandAnimation Place(GameObject target)
		{
			HandAnimation animation = new HandAnimation();
			Vector3 targetPosition = target.transform.position;
			animation.start = (r) => { r.position = targetPosition; };
			return animation;
		}

		public static HandAnimation Move(GameObject target, float duration)
		{
			HandAnimation animation = new HandAnimation();
			animation.duration = duration;
			animation.scaleFunc = DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut;
			Vector3 start = Vector3.zero, targetPosition = Vector3.zero;
			// Both endpoints are read when the animation starts, so the hand leaves from wherever
			// the previous animation left it.
			animation.start = (r) => { start = r.position; targetPosition = target.transform.position; };
			animation.progress = (r, f) => { r.position = Vector3.Lerp(start, targetPosition, f); };
			return animation;
		}

		public static HandAnimation MoveDelta(Vector3 delta, float duration, GameObject target = null)
		{
			HandAnimation animation = new HandAnimation();
			animation.duration = duration;
			animation.scaleFunc = DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut;
			Vector3 start = Vector3.zero, end = Vector3.zero;
			// With no target the delta is added in local space; with a target the delta is rotated
			// and scaled by the hand's own transform and added to the target's world position.
			animation.start = (r) => { start = target == null ? r.localPosition : r.position; end = target == null ? start + delta : target.transform.position + r.TransformVector(delta); };
			animation.progress = (r, f) => { 
				if (target == null) r.localPosition = Vector3.Lerp(start, end, f); 
				else r.position = Vector3.Lerp(start, end, f);
			};
			return animation;
		}

		/// <summary>
		/// Shrinks the hand from 1 to 0.8 while fading it in from alpha 0 to 1 over half a second.
		/// </summary>
		public static HandAnimation Press()
		{
			// Filled in by start, so progress needs the hand to carry a Graphic component.
			Graphic handGraphic = null;
			return new Scenario.HandAnimation()
			{
				duration = 0.5f, scaleFunc = DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut,
				start = (r) => { handGraphic = r.GetComponent<Graphic>(); },
				progress = (r, f) => { r.localScale = Vector3.one * Mathf.Lerp(1f, 0.8f, f); handGraphic.color = new Color(1f, 1f, 1f, f); }
			};
		}

		/// <summary>
		/// Reverse of Press: grows back from 0.8 to 1 while fading out from alpha 1 to 0.
		/// </summary>
		public static HandAnimation Release()
		{
			Graphic handGraphic = null;
			return new Scenario.HandAnimation()
			{
				duration = 0.5f, scaleFunc = DigitalRuby.Tween.TweenScaleFunctions.QuadraticEaseInOut,
				start = (r) => { handGraphic = r.GetComponent<Graphic>(); },
				progress = (r, f) => { r.localScale = Vector3.one * Mathf.Lerp(0.8f, 1f, f); handGraphic.color = new Color(1f, 1f, 1f, 1f - f); }
			};
		}
	}

	/// <summary>
	/// Class which represents one step from the scenario.
	/// In one step could be more than one hand animation (actions)
	/// </summary>
	public class Step
	{
		/// <summary>
		/// Returns true for a hit object that may keep receiving pointer input during this step.
		/// </summary>
		public System.Func<GameObject, PointerEventData, bool> filter;
		public System.Action start;
		public System.Action finish;
		public System.Func<bool> predicate;
		public System.Func<HandAnimation[]> animation;
		public System.Func<Transform[]> pulse;
	};

	public RectTransform hand;

	private ScenarioRaycaster raycaster_;
	private List<Step> steps = new List<Step>();
	private Transform[] pulse;
	
	private ScenarioRaycaster raycaster
	{
		get
		{
			if (raycaster_ == null)
			{
				raycaster_ = FindObjectOfType<ScenarioRaycaster>();
			}

			return raycaster_;
		}
	}

	/// <summary>
	/// Checking if the step is achieved and trigger next one
	/// </summary>
	private void Update()
	{
		if (!launched)
			return;

		// Steps must be non-empty once launched; current is always a valid index here.
		Step step = steps[current];

		// Scaling pulsing object if it has one
		if (pulse != null)
		{
			// Scale bounces between 1.0 and 1.2; with the factor of 5 the absolute cosine repeats
			// about every 0.63 seconds.
			float scale = 1f + Mathf.Abs(Mathf.Cos(Time.time * 5f)) * 0.2f;

			foreach (Transform transform in pulse)
			{
				if (transform)
					transform.localScale = new Vector3(scale, scale, 1);
			}
		}

		// Checking predicate bound to the step
		// accomplished - finish the step, go to next one
		// or redesign interface
		if (step.predicate())
		{
			// Finish must run while current still points at the ending step, since FinishStep
			// reads steps[current].
			FinishStep();
			current++;
			if (current < steps.Count)
				StartStep();
			else
			{
				launched = false;
				// With no steps left the raycaster filter is removed so every control reacts
				// again.
				raycaster.filter = null;
			}
		}
	}

	/// <summary>
	/// Clears all steps in the scenario
	/// </summary>
	public void ClearSteps()
	{
		// Does not reset current or launched; clearing while a scenario runs leaves Update
		// indexing an empty list.
		steps.Clear();
	}

	/// <summary>
	/// Adds step to the execution queue
	/// </summary>
	/// <param name="filter">Picking up filter. Only if the function will return 'true' it will be proceeded
	/// by defined in Step method. If returns 'false' it's like nothing happened</param>
	/// <param name="start">Activities to execute in the very beginning of the step</param>
	/// <param name="finish">Activities executed at the very end of the step</param>
	/// <param name="predicate">Function which will trigger the step ending</param>
	/// <param name="animation">Animations to be used in the step (optional in case of self-explanatory steps, like delay etc.</param>
	/// <param name="pulse">The set of UI elements (optional) which should be scaled over the time for better focusing user attention</param>
	public void AddStep(System.Func<GameObject, PointerEventData, bool> filter, System.Action start, System.Action finish, System.Func<bool> predicate, 
		System.Func<HandAnimation[]> animation = null, System.Func<Transform[]> pulse = null)
	{
		Step step = new Step();
		step.filter = filter;
		step.start = start;
		step.finish = finish;
		step.predicate = predicate;
		step.animation = animation;
		step.pulse = pulse;
		steps.Add(step);
	}

	public void AddDelayStep(float delay)
	{
		float end = 0;
		// The filter rejects every hit, so the user cannot touch anything during the delay; end is
		// set on start, so the wait counts from when the step begins.
		AddStep((o, e) => { return false; }, () => { end = Time.time + delay; }, null, () => { return Time.time >= end; }, null, null);
	}

	public void AddStep(System.Action step)
	{
		// An instant step: the predicate is true on the first Update, so the action runs and the
		// scenario moves on next frame.
		AddStep((o, e) => { return false; }, step, null, () => { return true; }, null, null);
	}

	/// <summary>
	/// A step that ends when onConditionFailed returns true, pulsing the animations' elements.
	/// </summary>
	public void AddStep(System.Func<GameObject, PointerEventData, bool> filter, System.Func<bool> onConditionFailed, System.Func<Transform[]> animations)
	{
		AddStep(filter, null, null, onConditionFailed, null, animations);
	}

	/// <summary>
	/// Start the very first step from the scenario.
	/// </summary>
	public void StartScenario()
	{
		current = 0;
		// StartStep runs before launched is set so Update cannot read a step that has not been
		// prepared.
		StartStep();
		launched = true;
	}

	/// <summary>
	/// Used by Unity (if Scenario is the component on game object), when the game object becomes visible/enable
	/// </summary>
	private void OnEnable()
	{
		Debug.Log("Scenario.OnEnable");
		if (launched)
		{
			// Re-enabling restarts the current step from its beginning, rerunning its start action
			// and animations.
			StartStep();
		}
	}

	/// <summary>
	/// For the same case when the game object becomes invisible/disabled. E.g. is used in demo application for navigation between pages.
	/// </summary>
	private void OnDisable()
	{
		Debug.Log("Scenario.OnDisable");
		if (launched)
		{
			FinishStep();
			// Dropping the filter unblocks input while the object is inactive; OnEnable installs
			// it again.
			raycaster.filter = null;
		}
	}

	/// <summary>
	/// Preparing everything for the next step and actually starting it
	/// </summary>
	private void StartStep()
	{
		Step step = steps[current];
		// Objects inside alwaysAllow pass regardless of the step filter, e.g. controls that must
		// stay usable through the whole scenario.
		raycaster.filter = (o, e) => {
			foreach (GameObject always in alwaysAllow)
			{
				if (always.IsInHierarchy(o))
					return true;
			}
			return step.filter(o, e);
		};

		if (step.start != null)
			step.start();

		animations = null;
		currentAnimation = 0;
		// Pulse targets are resolved once per step start, so objects created later in the step do
		// not pulse.
		pulse = step.pulse == null ? null : step.pulse();
		StartHandAnimation();
	}

	/// <summary>
	/// Making things after the step execution is completed.
	/// </summary>
	private void FinishStep()
	{
		Step step = steps[current];

		if (step.finish != null)
			step.finish();

		// clearing the object scaling
		if (pulse != null)
		{
			foreach (Transform transform in pulse)
			{
				if (transform)
					transform.localScale = Vector3.one;
			}
		}

		StopHandAnimation();
	}

	public GameObject[] alwaysAllow;

	HandAnimation[] animations;
	int currentAnimation;

	private void StartHandAnimation()
	{
		// A step without animation leaves the hand as it was; FinishStep still hides it.
		if (steps[current].animation == null)
			return;

		// steps of the animation are defined, so just starting hand movements (some scenario part)
		if (animations == null)
			animations = steps[current].animation();

		// no actions for the hand with the cursor, just exit
		if (animations.Length == 0)
			return;

		// showimg hand
		if (hand)
		{
			hand.gameObject.SetActive(true);
			hand.SetAsLastSibling();
		}

		// launching all the hand actions in the queue
		if (animations[currentAnimation].start != null)
			animations[currentAnimation].start(hand);

		// tweens are animations
		System.Action<ITween<float>> completion = (t) =>
		{
			// action - bound to the step that changes something for the app pages during the animation
			// is executed at the end of hand animation
			if (animations[currentAnimation].end != null)
				animations[currentAnimation].end(hand);

			// Past the last animation the list is reset and rebuilt from the step, so the hand
			// animation repeats until the step ends.
			currentAnimation++;

			// if there are more animations - just continue
			if (currentAnimation >= animations.Length)
			{
				animations = null;
				currentAnimation = 0;
			}

			StartHandAnimation();
		};

		if (animations[currentAnimation].duration > 0)
		{
			TweenFactory.Tween(hand, 0f, 1f, animations[currentAnimation].duration, animations[currentAnimation].scaleFunc, (t) =>
			{
				animations[currentAnimation].progress(hand, t.CurrentValue);
			}, completion);
		}
		else
		{
			// Zero-duration animations complete at once; a step made only of those would recurse
			// without end.
			completion(null);
		}
	}

	private void StopHandAnimation()
	{
		if (hand)
			hand.gameObject.SetActive(false);
		// Stops the running tween without touching the hand, so its scale and color stay where
		// they were.
		TweenFactory.RemoveTweenKey(hand, TweenStopBehavior.DoNotModify);
	}

	int current;
	bool launched = false;

}
