// Stand-in for the Unity engine: the event system (UIBehaviour, EventSystem, raycasters, pointer event data
// and the handler interfaces). Pointer input itself comes from the host through Pointer (Pointer.cs).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Imitates Unity's event system so the host's pointer dispatch can work: EventSystem.current
	/// finds or creates the active system, RaycastAll gathers hits from the raycasters and puts
	/// them in order, and PointerEventData carries the press, drag and hover state along with a
	/// forced target.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem currentValue;

		[System.NonSerialized] GameObject selected;

		// The enabled event system; without one, a default one on a hidden object kept across scenes.
		public static EventSystem current
		{
			get
			{
				if (currentValue == null || !currentValue.isActiveAndEnabled)
					currentValue = FindObjectsOfType<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled);
				// When no event system is enabled, this stub creates a hidden default one, unlike
				// Unity, where current is then null.
				if (currentValue == null)
				{
					var go = new GameObject("EventSystem (default)");
					go.hideFlags = HideFlags.HideInHierarchy;
					DontDestroyOnLoad(go);
					currentValue = go.AddComponent<EventSystem>();
				}
				return currentValue;
			}
		}

		/// <summary>
		/// Only stores the object, unlike Unity, which also sends deselect and select events.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { this.selected = selected; }

		protected override void OnEnable()
		{
			base.OnEnable();
			currentValue = this;
		}

		// Asks every active raycaster, then sorts the hits top-most first (later in hierarchy order is on top).
		// A target forced by Pointer that no raycaster covers is a hit by itself.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			GameObject forced = eventData.forcedTarget;
			bool covered = false;
			foreach (BaseRaycaster r in FindObjectsOfType<BaseRaycaster>())
			{
				if (!r.isActiveAndEnabled) continue;
				if (forced != null && BaseRaycaster.Owner(forced) == r) covered = true;
				r.Raycast(eventData, raycastResults);
			}
			if (forced != null && !covered && forced.activeInHierarchy && CanvasGroup.AllowsRaycasts(forced))
				raycastResults.Add(new RaycastResult { gameObject = forced, screenPosition = eventData.position });
			// Hits are ordered by hierarchy position alone, unlike Unity, which also compares
			// raycaster priority, sorting layers and distance.
			var order = new Dictionary<GameObject, int>();
			int i = 0;
			foreach (GameObject go in Engine.AllGameObjects(false)) order[go] = i++;
			var sorted = raycastResults
				.Select(h => { h.depth = h.gameObject != null && order.TryGetValue(h.gameObject, out int d) ? d : -1; return h; })
				.OrderByDescending(h => h.depth).ToList();
			raycastResults.Clear();
			raycastResults.AddRange(sorted);
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public virtual Camera eventCamera { get { return null; } }

		// The raycaster that hit tests an object: the nearest active one on it or its parents.
		internal static BaseRaycaster Owner(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				BaseRaycaster r = t.gameObject.components.OfType<BaseRaycaster>().FirstOrDefault(x => x.isActiveAndEnabled);
				if (r != null) return r;
			}
			return null;
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public int depth;
		public Vector2 screenPosition;
	}

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		// Set by Pointer: the one object a raycast may hit, instead of hit testing positions.
		internal GameObject forcedTarget;
		internal readonly List<GameObject> hovered = new List<GameObject>();

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			pointerId = -1;
			useDragThreshold = true;
		}

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
		public bool dragging { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }

		public Camera enterEventCamera { get { return pointerCurrentRaycast.module == null ? null : pointerCurrentRaycast.module.eventCamera; } }
		public Camera pressEventCamera { get { return pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera; } }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
