// Stand-in for the Unity engine: the UI components (graphics, selectables, scroll view, layout). They hold
// their values and call their events; nothing is drawn or laid out.
// Host API:
//   InputField.Submit(text)   a user types text and closes the keyboard: sets text, then calls onEndEdit.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<UIVertex> verts = new List<UIVertex>();

		public void Clear() { verts.Clear(); }

		public void AddUIVertexQuad(UIVertex[] verts) { this.verts.AddRange(verts); }
	}

	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
		static readonly Material defaultMaterial = new Material();
		static readonly HashSet<Graphic> dirty = new HashSet<Graphic>();

		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;

		static Graphic()
		{
			Engine.Resetting += () => { lock (dirty) dirty.Clear(); };
		}

		public virtual Color color { get { return m_Color; } set { m_Color = value; SetAllDirty(); } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		// Null restores the default material.
		public virtual Material material { get { return m_Material ?? defaultMaterial; } set { m_Material = value; SetAllDirty(); } }

		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

		public virtual Texture mainTexture { get { return s_WhiteTexture; } }

		// Nothing is drawn: a fade changes nothing that the code reads.
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }

		/// <summary>
		/// Returns the plain rect, whereas Unity rounds it to whole pixels on a pixel-perfect
		/// canvas.
		/// </summary>
		public Rect GetPixelAdjustedRect() { return rectTransform.rect; }

		public virtual void SetAllDirty() { lock (dirty) dirty.Add(this); }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		// A quad over the rect in the graphic's color.
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			var quad = new UIVertex[4];
			Vector2[] corners = { new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin) };
			for (int i = 0; i < 4; i++)
			{
				quad[i] = UIVertex.simpleVert;
				quad[i].position = corners[i];
				quad[i].color = m_Color;
				quad[i].uv0 = new Vector2(i < 2 ? 0 : 1, i == 0 || i == 3 ? 0 : 1);
			}
			vh.Clear();
			vh.AddUIVertexQuad(quad);
		}

		// Rebuilds the mesh of every active graphic changed since the last update; an exception is logged.
		internal static void RebuildDirty()
		{
			Graphic[] all;
			lock (dirty)
			{
				all = new Graphic[dirty.Count];
				dirty.CopyTo(all);
				dirty.Clear();
			}
			foreach (Graphic g in all)
			{
				if (!g.isActiveAndEnabled) continue;
				var vh = new VertexHelper();
				try
				{
					g.OnPopulateMesh(vh);
				}
				catch (Exception e)
				{
					Debug.Log("Exception in " + g.GetType().Name + ".OnPopulateMesh: " + e);
				}
			}
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced }
		public enum OriginHorizontal { Left, Right }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Type m_Type;
		[SerializeField] float m_FillAmount = 1;
		[SerializeField] int m_FillOrigin;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetAllDirty(); } }
		public Type type { get { return m_Type; } set { m_Type = value; SetAllDirty(); } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); SetAllDirty(); } }
		public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; SetAllDirty(); } }

		public override Texture mainTexture { get { return m_Sprite == null ? s_WhiteTexture : m_Sprite.texture; } }

		// The rect takes the sprite's pixel size.
		public void SetNativeSize()
		{
			if (m_Sprite == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			// Unity divides this size by the sprite's pixels per unit over the canvas reference
			// value; this stub uses the pixel size as it is.
			rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; SetAllDirty(); } }

		public override Texture mainTexture { get { return m_Texture == null ? s_WhiteTexture : m_Texture; } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[NonSerialized] TextGenerator layoutGenerator;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				SetAllDirty();
			}
		}


		public TextGenerator cachedTextGeneratorForLayout { get { return layoutGenerator ?? (layoutGenerator = new TextGenerator()); } }

		/// <summary>
		/// The extents are ignored and scaleFactor is always 1, whereas Unity takes the extents as
		/// the text box and the scale from the canvas.
		/// </summary>
		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { scaleFactor = 1, fontSize = m_FontSize };
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		// The graphic set in the scene, else the one on the same object.
		public Graphic targetGraphic
		{
			get { return m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>()); }
			set { m_TargetGraphic = value; }
		}

		// False when not interactable or a canvas group above does not allow interaction.
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(gameObject); }

		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }

		/// <summary>
		/// Any pointer button selects here; Unity's Selectable returns early for every button but
		/// the left.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (IsInteractable()) Select();
		}

		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>
		/// No button check either: in Unity only a left click invokes onClick or flips a Toggle.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		// Setting a new value calls onValueChanged.
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}

	public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float> { }

		[SerializeField] float m_MinValue = 0;
		[SerializeField] float m_MaxValue = 1;
		[SerializeField] protected float m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

		// Clamped to [minValue, maxValue]; a new value calls onValueChanged.
		public virtual float value { get { return m_Value; } set { Set(value); } }

		public float normalizedValue
		{
			get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0 : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
			set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
		}

		protected virtual void Set(float input)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_Value == v) return;
			m_Value = v;
			m_OnValueChanged.Invoke(v);
		}

		// A press or drag sets the value from the pointer's place along the rect, left to right.
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData) { UpdateDrag(eventData); }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { eventData.useDragThreshold = false; }

		void UpdateDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			Vector2 local;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out local);
			Rect r = rectTransform.rect;
			if (r.width > 0) normalizedValue = Mathf.Clamp01((local.x - r.xMin) / r.width);
		}

		RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		// 0 means no limit.
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }

		// Cut to characterLimit; a new text calls onValueChanged.
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public void ForceLabelUpdate() { }

		// Host API: a user types text and closes the keyboard. Ignored while the field cannot be used.
		public void Submit(string text)
		{
			if (!IsActive() || !IsInteractable()) return;
			this.text = text;
			m_OnEndEdit.Invoke(m_Text);
		}

		/// <summary>
		/// Only selects the field; Unity's InputField also starts editing on a left click, while
		/// here typed text arrives through Submit.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (IsInteractable()) Select();
		}
	}

	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;

		[NonSerialized] Vector2 m_Velocity;
		[NonSerialized] bool dragging;
		[NonSerialized] Vector2 cursorStart, contentStart;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || m_Content == null) return;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out cursorStart);
			contentStart = m_Content.anchoredPosition;
			dragging = true;
		}

		// The content follows the pointer.
		public virtual void OnDrag(PointerEventData eventData)
		{
			// Unlike Unity's ScrollRect, both axes move, the content is not kept within the
			// viewport, and dragging never sets velocity.
			if (!dragging || !IsActive()) return;
			Vector2 cursor;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out cursor);
			Vector2 position = contentStart + (cursor - cursorStart);
			m_Content.anchoredPosition = position;
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }
	}

	public interface ILayoutController
	{
		void SetLayoutHorizontal();
		void SetLayoutVertical();
	}

	public interface ILayoutGroup : ILayoutController
	{
	}

	public class LayoutElement : UIBehaviour
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_PreferredWidth = -1;
		[SerializeField] float m_PreferredHeight = -1;

		public virtual bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
	}

	// Layout is not computed: children keep the places and sizes they are given.
	public abstract class LayoutGroup : UIBehaviour, ILayoutGroup
	{
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] Vector2 m_CellSize = new Vector2(100, 100);

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { EnvelopeParent }

		/// <summary>
		/// Only holds its settings: unlike Unity, the rect is never resized to the ratio.
		/// </summary>
		[SerializeField] AspectMode m_AspectMode;
		[SerializeField] float m_AspectRatio = 1;

		public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; } }
		public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		Canvas canvas { get { return GetComponent<Canvas>(); } }

		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
			}
		}

		// Appends the active raycast-target graphics under this raycaster whose rect holds the position. A
		// target forced by Pointer is the one candidate instead, appended when it lies under this raycaster.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			GameObject forced = eventData.forcedTarget;
			if (forced != null)
			{
				if (forced.activeInHierarchy && Owner(forced) == this && CanvasGroup.AllowsRaycasts(forced))
					resultAppendList.Add(new RaycastResult { gameObject = forced, module = this, screenPosition = eventData.position });
				return;
			}
			// Hits are appended in hierarchy order, not sorted by depth as in Unity, and no hit
			// test beyond the rect is applied.
			foreach (Graphic g in GetComponentsInChildren<Graphic>())
			{
				if (!g.isActiveAndEnabled || !g.raycastTarget || Owner(g.gameObject) != this || !CanvasGroup.AllowsRaycasts(g.gameObject)) continue;
				if (RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, eventCamera))
					resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this, screenPosition = eventData.position });
			}
		}
	}

	public class LayoutRebuilder
	{
		/// <summary>
		/// Does nothing here; Unity recalculates the layout under layoutRoot at once.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	/// <summary>
	/// Nothing is clipped, and unlike Unity the raycaster does not skip graphics outside this mask.
	/// </summary>
	public class RectMask2D : UIBehaviour
	{
	}
}
