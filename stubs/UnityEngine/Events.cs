// Stand-in for the Unity engine: UnityEvents. Listeners added with AddPersistentListener stand for
// the ones a scene wires in the inspector: Instantiate copies them onto the clone.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> persistent = new List<Delegate>();
		[NonSerialized] internal List<Delegate> runtime = new List<Delegate>();

		internal UnityEventBase CloneFor(Dictionary<object, object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistent = persistent.Select(d => Cloner.Remap(d, map)).ToList();
			return copy;
		}

		protected void Add(Delegate d, bool persistentListener) { (persistentListener ? persistent : runtime).Add(d); }

		protected Delegate[] Listeners() { return persistent.Concat(runtime).ToArray(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call, false); }
		public void AddPersistentListener(UnityAction call) { Add(call, true); }
		public void Invoke() { foreach (UnityAction a in Listeners()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call, false); }
		public void AddPersistentListener(UnityAction<T0> call) { Add(call, true); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Listeners()) a(arg0); }
	}

	[Serializable]
	public abstract class UnityEvent<T0, T1> : UnityEventBase
	{
		/// <summary>
		/// Only persistent listeners can be added here; Unity's two-argument UnityEvent also has
		/// AddListener for runtime listeners.
		/// </summary>
		public void AddPersistentListener(UnityAction<T0, T1> call) { Add(call, true); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Listeners()) a(arg0, arg1); }
	}
}
