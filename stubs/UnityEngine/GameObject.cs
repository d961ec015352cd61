// Stand-in for the Unity engine: game objects and their components.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfValue = true;
		[NonSerialized] internal bool persistent;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] private Transform transformValue;

		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			transformValue = new Transform();
			transformValue.gameObject = this;
			components.Add(transformValue);
			Engine.Register(this);
		}

		public Transform transform { get { return transformValue; } }

		internal RectTransform MakeRectTransform()
		{
			if (transformValue is RectTransform rt) return rt;
			rt = new RectTransform();
			rt.gameObject = this;
			rt.TakeOver(transformValue);
			components[components.IndexOf(transformValue)] = rt;
			transformValue = rt;
			return rt;
		}

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				// The children of an object being destroyed are inactive during their OnDestroy, as in Unity.
				for (Transform t = transformValue; !ReferenceEquals(t, null); t = t.parentValue)
				{
					if (!t.gameObject.activeSelfValue || t.gameObject.isAsset || t.gameObject.destroyed) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			var before = Engine.ActiveStates(this);
			activeSelfValue = value;
			Engine.ActivityChanged(before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type of each RequireComponent is added here; Unity also adds the
				// second and third types when they are given.
				if (r.m_Type0 != null && GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			if (type == typeof(RectTransform) || NeedsRect(type))
			{
				RectTransform rt = MakeRectTransform();
				if (type == typeof(RectTransform)) return rt;
			}
			if (type == typeof(Transform)) return transformValue;
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			lock (Engine.Sync) components.Add(c);
			if (activeInHierarchy) Engine.Awaken(c);
			return c;
		}

		static bool NeedsRect(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				if (t.FullName == "UnityEngine.EventSystems.UIBehaviour" || t.FullName == "UnityEngine.Canvas") return true;
			}
			return false;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T GetComponentInChildren<T>() { return transformValue.GetComponentInChildren<T>(); }

		public T GetComponentInParent<T>() { return transformValue.GetComponentInParent<T>(); }

		public T[] GetComponentsInChildren<T>() { return transformValue.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transformValue.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.SendMessage(this, methodName, value, options);
		}

		/// <summary>
		/// Only names are compared here, so a path with slashes matches only an object named that
		/// way; Unity's Find also takes a hierarchy path.
		/// </summary>
		public static GameObject Find(string name)
		{
			return Engine.AllGameObjects(false).FirstOrDefault(g => g.name == name);
		}

		/// <summary>
		/// Any tag string is accepted here and no match gives null; Unity throws when the tag is
		/// not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.AllGameObjects(false).FirstOrDefault(g => g.tag == tag);
		}
	}
}
