/*
 * Draws a connection between two State nodes, or from one state to a free point in target while
 * the connection is being dragged. Each Update places it at the source's out position, stretches
 * its width across the gap between the two circles and rotates it toward the destination. When a
 * reverse transition also exists, it shifts sideways and its triggers shrink. Triggers live in a
 * separate container placed beside the "Pattern" object, and LateUpdate copies the arrow's rect
 * onto that container. The from and to setters keep the states' transition lists in step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Transition : MonoBehaviour {
	State from_;
	public State to_;
	public Vector3 target;
	const float TriggerOffsetX = -70, TriggerSpacingX = 100, TriggerSpacingY = 75;
	const float Offset = 7;

	public State from {
		get {
			return from_;
		}
		set {
			// Returning early on the same value keeps a state from registering this transition
			// twice.
			if(from_ == value) return;
			if(from_) from.RemoveTransition(this);
			from_ = value;
			if(from_) from.AddOutTransition(this);
		}
	}

	public State to {
		get {
			return to_;
		}
		set {
			if(to_ == value) return;
			if(to_) to_.RemoveTransition(this);
			to_ = value;
			if(to_) to_.AddInTransition(this);
		}
	}

	public RectTransform container;
	public bool or;
	RectTransform rectTransform;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
		var pattern = GameObject.FindGameObjectWithTag("Pattern");
		if(pattern) {
			// Gives the container the Pattern object's parent and sibling index, so triggers draw
			// at that layer.
			container.SetParent(pattern.transform.parent);
			container.SetSiblingIndex(pattern.transform.GetSiblingIndex());
		}
	}

	void OnDestroy() {
		if(from_) from_.RemoveTransition(this);
		if(to_) to_.RemoveTransition(this);
		Destroy(container.gameObject);
	}

	void Update() {
		RefreshTriggers(RefreshTransform());
	}

	void LateUpdate() {
		container.anchorMin = rectTransform.anchorMin;
		container.anchorMax = rectTransform.anchorMax;
		container.anchoredPosition = rectTransform.anchoredPosition;
		container.sizeDelta = rectTransform.sizeDelta;
		container.localRotation = rectTransform.localRotation;
		container.localScale = Vector3.one;
	}

	public void RefreshTriggers(bool reversed) {
		int count = triggers.Count;
		// Or-triggers stacked vertically shrink to 70% when a reverse arrow sits alongside.
		Vector3 reducer = reversed && or && count > 1 ? new Vector3(.7f, .7f, 1) : Vector3.one;
		for(int i = 0; i < count; i++) {
			// Or-triggers stack vertically around centre, so three sit at y = -75, 0 and 75; other
			// triggers form a row from x = -70 in steps of 100.
			if(or)
				triggers[i].transform.localPosition = new Vector3(TriggerOffsetX, reducer.y * TriggerSpacingY * (i - (count - 1) / 2f), -2);
			else
				triggers[i].transform.localPosition = new Vector3(TriggerOffsetX + TriggerSpacingX * i, 0, -2);
			triggers[i].transform.localScale = reducer;
		}
	}

	public bool RefreshTransform() {
		if(!from) return false;
		transform.position = from.GetOutPosition();
		var delta = transform.parent.InverseTransformVector((to ? to.GetInPosition() : target) - transform.position);
		// Subtracts each radius less Offset, so the arrow overlaps each circle by 7; a distance of
		// 300 between radius-50 states gives 300 - 43 - 43 = 214.
		float length = delta.magnitude - (to ? to.GetRadius() - Offset : 0) - (from.GetRadius() - Offset);
		transform.localPosition += delta.normalized * (from.GetRadius() - Offset);
		var size = rectTransform.sizeDelta;
		size.x = length;
		rectTransform.sizeDelta = size;
		bool reversed = false;
		if(to) {
			foreach(var t in to.outs) {
				if(t.to == from) {
					reversed = true;
					break;
				}
			}
		}
		// Converts radians to degrees.
		var rotation = Quaternion.Euler(0, 0, 57.29578f * Mathf.Atan2(delta.y, delta.x));
		if(reversed) {
			// Offsets the arrow 28 units perpendicular to its direction, so opposite arrows
			// between the same pair do not overlap.
			transform.localPosition += rotation * new Vector3(0, 28, 0);
		}
		rectTransform.localRotation = rotation;
		return reversed;
	}

	//Triggers
	List<Trigger> triggers = new List<Trigger>();

	public System.Collections.ObjectModel.ReadOnlyCollection<Trigger> Triggers {
		get {
			return triggers.AsReadOnly();
		}
	}

	public void AddTrigger(Trigger trigger) {
		if(!triggers.Contains(trigger)) {
			triggers.Add(trigger);
			trigger.transform.SetParent(container, false);
		}
		// Runs even for a trigger already in the list, which moves it to the front of the
		// container.
		trigger.transform.SetAsFirstSibling();
	}

	public void RemoveTrigger(Trigger trigger) {
		triggers.Remove(trigger);
	}
}
