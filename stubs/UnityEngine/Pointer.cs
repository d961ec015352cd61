// Stand-in for the Unity engine: the input module, as the host's pointer dispatch. Scene layouts built in code
// are not real, so a tap or a drag names its target: the raycast gets that object as its only candidate
// (raycasters such as ScenarioRaycaster may still filter it out), and the handlers get the events as Unity's
// touch input sends them.
// Host API (static class UnityEngine.EventSystems.Pointer):
//   Tap(target)                           down, up, click on target; false when the hit was filtered out.
//   Drag(target, dropOn, toWorld, steps, afterMove)  down on target, then steps moves from its centre to
//                                         toWorld or dropOn's centre (over target in the first half, then over
//                                         dropOn, or over whatever RaycastAll hits there when dropOn is null),
//                                         each followed by afterMove (e.g. a frame), then up.
//   Down(target) / Move(e, world, over) / Up(e)   the same in single steps, so that frames can run between;
//                                         Input's mouse button 0 is down from Down to Up, at the pointer.
//   Send<T>(go, e)                        runs handler T on the components of go; Handler<T>(go) finds the
//                                         first object from go up that has one.
//   Centre(go)                            the screen point of an object's centre.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	public static class Pointer
	{
		static readonly Dictionary<Type, Action<object, PointerEventData>> calls = new Dictionary<Type, Action<object, PointerEventData>>
		{
			{ typeof(IPointerEnterHandler), (h, e) => ((IPointerEnterHandler)h).OnPointerEnter(e) },
			{ typeof(IPointerExitHandler), (h, e) => ((IPointerExitHandler)h).OnPointerExit(e) },
			{ typeof(IPointerDownHandler), (h, e) => ((IPointerDownHandler)h).OnPointerDown(e) },
			{ typeof(IPointerUpHandler), (h, e) => ((IPointerUpHandler)h).OnPointerUp(e) },
			{ typeof(IPointerClickHandler), (h, e) => ((IPointerClickHandler)h).OnPointerClick(e) },
			{ typeof(IInitializePotentialDragHandler), (h, e) => ((IInitializePotentialDragHandler)h).OnInitializePotentialDrag(e) },
			{ typeof(IBeginDragHandler), (h, e) => ((IBeginDragHandler)h).OnBeginDrag(e) },
			{ typeof(IDragHandler), (h, e) => ((IDragHandler)h).OnDrag(e) },
			{ typeof(IEndDragHandler), (h, e) => ((IEndDragHandler)h).OnEndDrag(e) },
		};

		public static bool Tap(GameObject target)
		{
			PointerEventData e = Down(target);
			if (e == null) return false;
			Up(e);
			return true;
		}

		public static bool Drag(GameObject target, GameObject dropOn, Vector3? toWorld = null, int steps = 5, Action afterMove = null)
		{
			PointerEventData e = Down(target);
			if (e == null) return false;
			Vector2 start = e.position;
			Vector2 end = toWorld.HasValue ? RectTransformUtility.WorldToScreenPoint(null, toWorld.Value) : dropOn != null ? Centre(dropOn) : start;
			steps = Math.Max(1, steps);
			for (int i = 1; i <= steps; i++)
			{
				Move(e, Vector2.Lerp(start, end, (float)i / steps), i > steps / 2 ? dropOn : target);
				afterMove?.Invoke();
			}
			Up(e);
			return true;
		}

		// A press on target's centre; null (and nothing sent) when target is inactive or the hit was filtered out.
		public static PointerEventData Down(GameObject target)
		{
			if (target == null || !target.activeInHierarchy) return null;
			var e = new PointerEventData(EventSystem.current) { pointerId = 0, position = Centre(target) };
			e.forcedTarget = target;
			Raycast(e);
			GameObject over = e.pointerCurrentRaycast.gameObject;
			if (over == null) return null;
			e.eligibleForClick = true;
			e.delta = Vector2.zero;
			e.dragging = false;
			e.useDragThreshold = true;
			e.pressPosition = e.position;
			Input.pressed = true;
			Input.mousePosition = e.position;
			e.pointerPressRaycast = e.pointerCurrentRaycast;
			Hover(e, over);
			GameObject pressed = Handler<IPointerDownHandler>(over);
			Send<IPointerDownHandler>(pressed, e);
			e.pointerPress = pressed ?? Handler<IPointerClickHandler>(over);
			e.pointerDrag = Handler<IDragHandler>(over);
			Send<IInitializePotentialDragHandler>(e.pointerDrag, e);
			return e;
		}

		// One move of a pressed pointer to a world point, over a given object (null: whatever RaycastAll hits).
		// The first move begins the drag (a move always counts as past the drag threshold); a drag stops once a
		// handler clears pointerDrag.
		public static void Move(PointerEventData e, Vector3 world, GameObject over)
		{
			Vector2 p = RectTransformUtility.WorldToScreenPoint(null, world);
			e.delta = p - e.position;
			e.position = p;
			Input.mousePosition = p;
			e.forcedTarget = over;
			Raycast(e);
			Hover(e, e.pointerCurrentRaycast.gameObject);
			if (e.pointerDrag == null) return;
			if (!e.dragging)
			{
				Send<IBeginDragHandler>(e.pointerDrag, e);
				e.dragging = true;
			}
			if (e.pointerPress != e.pointerDrag)
			{
				Send<IPointerUpHandler>(e.pointerPress, e);
				e.eligibleForClick = false;
				e.pointerPress = null;
			}
			Send<IDragHandler>(e.pointerDrag, e);
		}

		// The release, over the object of the last step: up to the pressed object, a click when the press is
		// still eligible and the pointer is over the pressed object's click handler, then the end of a drag.
		public static void Up(PointerEventData e)
		{
			Input.pressed = false;
			Raycast(e);
			GameObject over = e.pointerCurrentRaycast.gameObject;
			Send<IPointerUpHandler>(e.pointerPress, e);
			if (e.pointerPress != null && e.pointerPress == Handler<IPointerClickHandler>(over) && e.eligibleForClick)
				Send<IPointerClickHandler>(e.pointerPress, e);
			e.eligibleForClick = false;
			e.pointerPress = null;
			if (e.pointerDrag != null && e.dragging) Send<IEndDragHandler>(e.pointerDrag, e);
			e.dragging = false;
			e.pointerDrag = null;
			Hover(e, null);
		}

		// Runs handler T on every active component of go that has it (an exception is logged); false if none.
		public static bool Send<T>(GameObject go, PointerEventData e) where T : IEventSystemHandler
		{
			if (go == null) return false;
			bool sent = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is T) || !Receives(c)) continue;
				sent = true;
				try
				{
					calls[typeof(T)](c, e);
				}
				catch (Exception ex)
				{
					Debug.Log("Exception in " + c.GetType().Name + " (" + typeof(T).Name + "): " + ex);
				}
			}
			return sent;
		}

		// The first object from go up to its root with an active T handler, else null.
		public static GameObject Handler<T>(GameObject go) where T : IEventSystemHandler
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				if (t.gameObject.components.Any(c => c is T && Receives(c))) return t.gameObject;
			}
			return null;
		}

		public static Vector2 Centre(GameObject go)
		{
			var rt = go.transform as RectTransform;
			Vector3 world = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
			return RectTransformUtility.WorldToScreenPoint(null, world);
		}

		static bool Receives(Component c)
		{
			return !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled);
		}

		// The top-most hit becomes pointerCurrentRaycast; an exception in a raycaster is logged and hits nothing.
		static void Raycast(PointerEventData e)
		{
			var hits = new List<RaycastResult>();
			try
			{
				EventSystem.current.RaycastAll(e, hits);
			}
			catch (Exception ex)
			{
				Debug.Log("Exception in a raycaster: " + ex);
				hits.Clear();
			}
			e.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
		}

		// Exits the objects no longer under the pointer, then enters the new ones, from the hit up to its root.
		static void Hover(PointerEventData e, GameObject over)
		{
			var chain = new List<GameObject>();
			for (Transform t = over == null ? null : over.transform; t != null; t = t.parent) chain.Add(t.gameObject);
			foreach (GameObject g in e.hovered.ToArray())
			{
				if (chain.Contains(g)) continue;
				e.hovered.Remove(g);
				Send<IPointerExitHandler>(g, e);
			}
			e.pointerEnter = over;
			foreach (GameObject g in chain)
			{
				if (e.hovered.Contains(g)) continue;
				e.hovered.Add(g);
				Send<IPointerEnterHandler>(g, e);
			}
		}
	}
}
