/*
 * Marks one program step and uses its graphic as the highlight. Awake spawns a ProgramPointer at
 * this step if none exists, caches the enclosing State's rect, the workspace viewport and the
 * state container, then subscribes to RoboInterface.CurrentStateEvent. On each reported state, a
 * step whose StatePlugin service id matches is shown, and the container pans if that state lies
 * off screen; non-matching steps are hidden.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class ProgramStep : MonoBehaviour
{
	public Graphic graphic;
	public new Transform tag;
	public ProgramPointer startPrefab;
	private RectTransform rectTransform;
	private RectTransform viewport;
	private RectTransform container;

	private void Awake()
	{
		RefreshStart(this);
		rectTransform = GetComponentInParent<State>().GetComponent<RectTransform>();
		WorkspaceCode workspaceCode = FindObjectOfType<WorkspaceCode>();
		viewport = workspaceCode.GetComponent<RectTransform>();
		container = (RectTransform)workspaceCode.GetComponent<StateContainer>().container;
		RoboInterface.CurrentStateEvent += StateChanged;
	}

	private void OnDestroy()
	{
		// Unsubscribes so the event no longer calls into a destroyed step.
		RoboInterface.CurrentStateEvent -= StateChanged;
		ProgramStep[] steps = FindObjectsOfType<ProgramStep>();
		ProgramStep nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (ProgramStep other in steps)
		{
			float distance = Vector3.Distance(transform.position, other.transform.position);
			if (nearestDistance > distance)
			{
				nearestDistance = distance;
				nearest = other;
			}
		}
		// RefreshStart creates a pointer at the closest step found only when no ProgramPointer
		// remains.
		if (nearest)
		{
			RefreshStart(nearest);
		}
	}

	private void StateChanged(byte stateId)
	{
		StatePlugin plugin = GetComponentInParent<StatePlugin>();
		if (plugin && plugin.Service != null)
		{
			if (plugin.Service.Id == stateId)
			{
				Show();
				// Tests whether the state's pivot, converted to screen space with no camera, lies
				// inside the viewport.
				if (!RectTransformUtility.RectangleContainsScreenPoint(viewport, RectTransformUtility.WorldToScreenPoint(null, rectTransform.position)))
				{
					// Pans the container to minus the state's local position over 0.5 s, placing
					// the state at the container's origin.
					TweenFactory.Tween(viewport, container.localPosition, -rectTransform.localPosition, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, delegate(ITween<Vector3> t)
					{
						container.localPosition = t.CurrentValue;
					});
				}
			}
			else
			{
				Hide();
			}
		}
	}

	public void Show()
	{
		graphic.enabled = true;
	}

	public void Hide()
	{
		graphic.enabled = false;
	}

	private void RefreshStart(ProgramStep step)
	{
		if (FindObjectsOfType<ProgramPointer>().Length == 0)
		{
			ProgramPointer programPointer = Instantiate(startPrefab);
			programPointer.SetStartStep(step);
		}
	}
}
