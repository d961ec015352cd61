// Stand-in for the Unity engine: components, behaviours and scripts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject owner;

		public GameObject gameObject
		{
			get { return owner; }
			internal set { owner = value; }
		}

		public Transform transform { get { return owner.transform; } }

		public string tag { get { return owner.tag; } set { owner.tag = value; } }

		public override string name { get { return owner != null ? owner.name : base.name; } set { if (owner != null) owner.name = value; else base.name = value; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }

		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { T[] found = transform.GetComponentsInChildren<T>(includeInactive); return found.Length > 0 ? found[0] : default(T); }

		public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }

		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, SendMessageOptions options) { Engine.SendMessage(owner, methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendMessage(owner, methodName, value, options); }

		/// <summary>
		/// The options argument is ignored here and every object gets DontRequireReceiver, so
		/// nothing is logged when no component takes the message; in Unity, RequireReceiver reports
		/// an error in that case.
		/// </summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (Transform t in transform.GetComponentsInChildren<Transform>(false))
			{
				Engine.SendMessage(t.gameObject, methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;
		[NonSerialized] internal bool awoken, started, enabledCalled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine); }

		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(routine); }

		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
	}
}
