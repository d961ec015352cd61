/*
 * Builds the scene's UI objects in code, since there is no scene file to load them from. Every
 * helper goes through Object, which parents a new GameObject and gives it a RectTransform before
 * any other component is added. Text, Image, Input and Slider add their component through Add, and
 * Button adds an Image and then the Button itself. Sprite makes a new 1×1 texture on every call,
 * so two calls with the same name still return two separate sprites.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
	/// <summary>Builds the objects that a scene file would hold: the scenes themselves are not in the sources.</summary>
	public static class Ui
	{
		public static GameObject Canvas(string name)
		{
			var go = new GameObject(name);
			go.AddComponent<Canvas>();
			go.AddComponent<GraphicRaycaster>();
			return go;
		}

		public static GameObject Object(Component parent, string name) { return Object(parent.gameObject, name); }

		/// <summary>A child with a RectTransform, parented before anything is added to it.</summary>
		public static GameObject Object(GameObject parent, string name)
		{
			var go = new GameObject(name);
			// With a null parent the object stays at the root. Passing false keeps its local
			// position, rotation and scale instead of adjusting them to hold its world position.
			if (parent != null) go.transform.SetParent(parent.transform, false);
			go.AddComponent<RectTransform>();
			return go;
		}

		public static T Add<T>(GameObject parent, string name) where T : Component
		{
			return Object(parent, name).AddComponent<T>();
		}

		public static GameObject Inactive(GameObject parent, string name)
		{
			var go = Object(parent, name);
			go.SetActive(false);
			return go;
		}

		public static Text Text(GameObject parent, string name, string text = "")
		{
			var t = Add<Text>(parent, name);
			t.text = text;
			return t;
		}

		public static Image Image(GameObject parent, string name)
		{
			var image = Add<Image>(parent, name);
			// The sprite takes the object's name, so each image gets its own blank sprite.
			image.sprite = Sprite(name);
			return image;
		}

		public static Button Button(GameObject parent, string name, UnityAction onClick)
		{
			var go = Object(parent, name);
			go.AddComponent<Image>();
			var b = go.AddComponent<Button>();
			if (onClick != null) b.onClick.AddPersistentListener(onClick);
			return b;
		}

		public static InputField Input(GameObject parent, string name, UnityAction<string> onEndEdit = null)
		{
			var field = Add<InputField>(parent, name);
			if (onEndEdit != null) field.onEndEdit.AddPersistentListener(onEndEdit);
			return field;
		}

		public static Slider Slider(GameObject parent, string name, float min, float max)
		{
			var s = Add<Slider>(parent, name);
			s.minValue = min;
			s.maxValue = max;
			return s;
		}

		/// <summary>Missing art is a blank placeholder.</summary>
		public static Sprite Sprite(string name)
		{
			// The pivot is Vector2.zero, which is the sprite's bottom-left corner.
			Sprite s = UnityEngine.Sprite.Create(new Texture2D(1, 1, TextureFormat.ARGB32, false), new Rect(0, 0, 1, 1), Vector2.zero);
			s.name = name;
			return s;
		}

		public static GameObject[] Objects(GameObject parent, string name, int count)
		{
			var result = new GameObject[count];
			// Children are numbered from 0: a name of "OnboardingDot" with a count of 3 gives
			// OnboardingDot0, OnboardingDot1 and OnboardingDot2. A count of 0 gives an empty
			// array.
			for (int i = 0; i < count; i++) result[i] = Object(parent, name + i);
			return result;
		}
	}
}
