/*
 * Provides a draggable marker that picks a program's start step. While dragged it hangs under the
 * root canvas, lights the nearest ProgramStep and hides the previously lit one. On release it
 * reparents to the current step's tag, tweens to its centre and marks the project changed.
 * SetStartStep places it on a given step either at once or through that same release animation.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;

public class ProgramPointer : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IEventSystemHandler
{
	private Canvas canvas;
	private ProgramStep current;

	private void Awake()
	{
		canvas = FindObjectOfType<Canvas>().rootCanvas;
	}

	public void SetStartStep(ProgramStep step, bool animated = false)
	{
		current = step;
		// Reset runs after current is assigned, so only the new start step is lit.
		Reset();
		if (animated)
		{
			// Reuses the release animation, which also sets projectChanged. Passing null works
			// because OnEndDrag never reads its argument.
			OnEndDrag(null);
		}
		else
		{
			base.transform.SetParent(current.tag);
			base.transform.localPosition = Vector3.zero;
		}
		base.transform.localScale = Vector3.one;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Remembers the step the drag began on, so a release that reaches no other step returns
		// there.
		current = GetComponentInParent<ProgramStep>();
		base.transform.SetParent(canvas.transform);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		WorkspaceCode.projectChanged = true;
		base.transform.SetParent(current.tag);
		TweenFactory.Tween(this, base.transform.localPosition, Vector3.zero, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, delegate(ITween<Vector3> t)
		{
			base.transform.localPosition = t.CurrentValue;
		});
	}

	public void OnDrag(PointerEventData eventData)
	{
		ProgramStep programStep = FindNearestProgramStep();
		// When no step is in reach, the previous highlight stays and the release snaps back to it.
		if (programStep)
		{
			if (current)
			{
				current.Hide();
			}
			programStep.Show();
			current = programStep;
		}
	}

	private ProgramStep FindNearestProgramStep()
	{
		ProgramStep[] steps = FindObjectsOfType<ProgramStep>();
		ProgramStep result = null;
		float nearestDistance = float.MaxValue;
		foreach (ProgramStep programStep in steps)
		{
			float distance = Vector2.Distance(programStep.transform.position, base.transform.position);
			// Dividing by the canvas scale turns world distance into canvas units comparable with
			// rect widths. A step qualifies within half its width plus 60, so a 200-wide step
			// accepts up to 160.
			distance /= canvas.transform.localScale.x;
			float width = programStep.GetComponent<RectTransform>().rect.width;
			if (distance <= width / 2f + 60f && distance < nearestDistance)
			{
				nearestDistance = distance;
				result = programStep;
			}
		}
		return result;
	}

	public void Reset()
	{
		ProgramStep[] steps = FindObjectsOfType<ProgramStep>();
		foreach (ProgramStep programStep in steps)
		{
			if (programStep == current)
			{
				programStep.Show();
			}
			else
			{
				programStep.Hide();
			}
		}
	}
}
