// Stand-in for the Unity engine: Canvas, CanvasGroup, RenderMode and RectTransformUtility. Nothing is drawn;
// a root overlay canvas spans the screen (Screen.width x Screen.height, centred on the screen), so its world
// coordinates are screen pixels, and every camera maps world x, y to the same screen x, y.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		WorldSpace = 2
	}

	public sealed class Canvas : Behaviour
	{
		[SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] Camera m_Camera;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; FitScreen(); }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		// The top-most canvas among this one and its parents.
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.gameObject.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}

		// Refits the root screen-space canvases to the screen and rebuilds the meshes of changed graphics.
		public static void ForceUpdateCanvases()
		{
			foreach (Canvas c in FindObjectsOfType<Canvas>()) c.FitScreen();
			UI.Graphic.RebuildDirty();
		}

		void Awake()
		{
			FitScreen();
		}

		// A root canvas that is not in world space covers the screen.
		void FitScreen()
		{
			if (transform.parent != null || m_RenderMode == RenderMode.WorldSpace) return;
			var rt = (RectTransform)transform;
			rt.anchorMin = rt.anchorMax = rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = new Vector2(Screen.width, Screen.height);
			rt.localScale = Vector3.one;
			rt.localRotation = Quaternion.identity;
			rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}
	}

	public sealed class CanvasGroup : Component
	{
		[SerializeField] float m_Alpha = 1;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

		static IEnumerable<CanvasGroup> Groups(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.gameObject.components.OfType<CanvasGroup>()) yield return g;
		}

		// False when a group on the object or a parent blocks raycasts.
		internal static bool AllowsRaycasts(GameObject go) { return Groups(go).All(g => g.m_BlocksRaycasts); }

		// False when a group on the object or a parent is not interactable.
		internal static bool AllowsInteraction(GameObject go) { return Groups(go).All(g => g.m_Interactable); }
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			return new Vector2(worldPoint.x, worldPoint.y);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world);
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 p;
			ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p);
			Rect r = rect.rect;
			return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
		}
	}
}
