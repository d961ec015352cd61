// Stand-in for the Unity engine: the base of every engine object (lifetime, lookup, cloning).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[NonSerialized] private string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Gives the short type name, as "Cube (GameObject)", where Unity writes the full type
		/// name, as "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// An object below the root marks its whole root as kept here, while Unity warns and
			// keeps nothing unless the target is a root GameObject or a component on one.
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.AllObjects(false).OfType<T>().ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null, true); }

		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			// Only a GameObject or a Component can be copied in this stub, and any other Object
			// ends in a NullReferenceException here, while Unity also clones assets such as a
			// ScriptableObject.
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Cloner.CloneHierarchy(source, map);
			copy.name = source.name + "(Clone)";
			Cloner.CopyFields(map);
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			Engine.Activate(copy);
			return (T)map[original];
		}
	}

	/// <summary>Copies a hierarchy as Unity serialization would: public and [SerializeField] fields.</summary>
	static class Cloner
	{
		public static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
		{
			var copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.activeSelfValue = source.activeSelfValue;
			map[source] = copy;
			foreach (Component c in source.components)
			{
				Component cc;
				if (c is Transform)
				{
					cc = copy.transform;
					if (c is RectTransform && !(cc is RectTransform)) cc = copy.MakeRectTransform();
				}
				else
				{
					cc = (Component)Activator.CreateInstance(c.GetType(), true);
					cc.gameObject = copy;
					copy.components.Add(cc);
				}
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children.ToArray())
			{
				GameObject cg = CloneHierarchy(child.gameObject, map);
				cg.transform.SetParentRaw((Transform)map[source.transform]);
			}
			return copy;
		}

		public static void CopyFields(Dictionary<object, object> map)
		{
			foreach (var pair in map.ToArray())
			{
				if (pair.Key is Component) CopyObject(pair.Key, pair.Value, map);
			}
		}

		static void CopyObject(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = f.GetValue(from);
					if (TryCopyValue(f.FieldType, value, map, out object copied)) f.SetValue(to, copied);
				}
			}
		}

		static bool TryCopyValue(Type type, object value, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null) return Serializable(type);
			if (value is Object o)
			{
				if (map.TryGetValue(o, out object mapped)) result = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || value is string) return true;
			// Every struct field is copied as it stands, while Unity's serializer copies only
			// struct types it supports, such as its own math types and those marked
			// [Serializable], and does not copy the others.
			if (vt.IsValueType) return true;
			if (value is Events.UnityEventBase ev)
			{
				result = ev.CloneFor(map);
				return true;
			}
			if (vt.IsArray)
			{
				var a = (Array)value;
				var na = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					TryCopyValue(vt.GetElementType(), a.GetValue(i), map, out object e);
					na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value)
				{
					TryCopyValue(vt.GetGenericArguments()[0], item, map, out object e);
					list.Add(e);
				}
				result = list;
				return true;
			}
			if (vt.IsSerializable && !typeof(Delegate).IsAssignableFrom(vt))
			{
				object copy = Activator.CreateInstance(vt, true);
				CopyObject(value, copy, map);
				result = copy;
				return true;
			}
			return false;
		}

		static bool Serializable(Type type)
		{
			return typeof(Object).IsAssignableFrom(type) || type == typeof(string);
		}

		/// <summary>A listener whose target lies in the copied hierarchy calls the copy.</summary>
		public static Delegate Remap(Delegate d, Dictionary<object, object> map)
		{
			if (d != null && d.Target != null && map.TryGetValue(d.Target, out object target))
				return Delegate.CreateDelegate(d.GetType(), target, d.Method);
			return d;
		}
	}
}
