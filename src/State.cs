/*
 * A draggable state block in a state-machine editor that tracks its incoming and outgoing
 * transitions in two lists. Pressing it unpins it from its StateContainer and shows the delete
 * area. Releasing it destroys it over a DeleteAreaCode or pins it into the container under the
 * pointer. Dropping it into a LoopStateContainer destroys and forgets all of its transitions.
 * Destroying a state destroys its transitions and unpins it. It also supplies anchor points for
 * drawn transitions and checks module requirement bits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class State : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public Transition transitionPrefab;
	public Transform loopPrefab;

	private RectTransform rectTransform;
	private CanvasGroup canvasGroup;

	private List<Transition> ins_ = new List<Transition>();
	private List<Transition> outs_ = new List<Transition>();

	/// <summary>
	/// Both properties return copies, so changing the arrays leaves the lists untouched.
	/// </summary>
	public Transition[] ins { get { return ins_.ToArray(); } }
	public Transition[] outs { get { return outs_.ToArray(); } }

	public void AddInTransition(Transition transition)
	{
		ins_.Add(transition);
	}

	public void AddOutTransition(Transition transition)
	{
		outs_.Add(transition);
	}

	public void RemoveTransition(Transition transition)
	{
		// A transition may sit in either list; removing one that is absent changes nothing.
		ins_.Remove(transition);
		outs_.Remove(transition);
	}

	public virtual void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	private void OnDestroy()
	{
		// Unity's bool check skips transitions whose objects are already destroyed.
		foreach (Transition t in ins)
			if (t)
				Destroy(t.gameObject);
		foreach (Transition t in outs)
			if (t)
				Destroy(t.gameObject);

		StateContainer container = GetComponentInParent<StateContainer>();
		if (container)
			container.UnpinState(this);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Turning off raycasts lets the release raycast in OnPointerUp hit what lies under the
		// state rather than the state itself.
		canvasGroup.blocksRaycasts = false;
		FindObjectOfType<DeleteAreaCode>().Animate(true);

		StateContainer container = GetComponentInParent<StateContainer>();
		// Unpinning first lets the container lay out the remaining states without this one.
		container.UnpinState(this);
		container.PlaceStates();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		WorkspaceCode.projectChanged = true;
		canvasGroup.blocksRaycasts = true;
		FindObjectOfType<DeleteAreaCode>().Animate(false);
		if (eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<DeleteAreaCode>() != null)
		{
			Destroy(gameObject);
			return;
		}

		StateContainer container = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<StateContainer>();
		container.PinState(this);
		container.PlaceStates();

		// Loop states keep no transitions of their own, so every link is removed on drop.
		if (container is LoopStateContainer)
		{
			foreach (Transition t in ins_)
				Destroy(t.gameObject);
			foreach (Transition t in outs_)
				Destroy(t.gameObject);
			ins_.Clear();
			outs_.Clear();
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public Vector3 GetInPosition()
	{
		// Centre of the left rounded end: width 200, height 40 at local x 0 gives x -80;
		// GetOutPosition gives +80. The parent converts the point to world space.
		return transform.parent.TransformPoint(new Vector3(transform.localPosition.x - rectTransform.rect.width / 2f + rectTransform.rect.height / 2f, transform.localPosition.y));
	}

	public Vector3 GetOutPosition()
	{
		return transform.parent.TransformPoint(new Vector3(transform.localPosition.x + rectTransform.rect.width / 2f - rectTransform.rect.height / 2f, transform.localPosition.y));
	}

	public float GetRadius()
	{
		return rectTransform.rect.height / 2f;
	}

	public StatePlugin GetInPlugin()
	{
		// In-plugin is the first StatePlugin in hierarchy order and out-plugin is the last; with
		// one plugin both return the same one.
		StatePlugin[] plugins = GetComponentsInChildren<StatePlugin>();
		return plugins[0];
	}

	public StatePlugin GetOutPlugin()
	{
		StatePlugin[] plugins = GetComponentsInChildren<StatePlugin>();
		return plugins[plugins.Length - 1];
	}

	/// <summary>
	/// Bitwise overlap: requirement 0b0110 against 0b0100 matches. Triggers on outgoing transitions
	/// are checked before the state's own children.
	/// </summary>
	public bool ContainsRequirement(long requirement)
	{
		foreach (Transition transition in outs_)
			foreach (Trigger trigger in transition.Triggers)
			{
				ModuleRequirement mr = trigger.GetComponent<ModuleRequirement>();
				if (mr && (mr.requirement & requirement) != 0L)
					return true;
			}
		ModuleRequirement[] mrs = GetComponentsInChildren<ModuleRequirement>();
		foreach (var mr in mrs)
		{
			if ((mr.requirement & requirement) != 0L)
				return true;
		}
		return false;
	}
}
