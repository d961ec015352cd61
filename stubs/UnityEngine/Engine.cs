// Stand-in for the Unity engine: the host side. It keeps the objects, sends the messages, runs the
// frame loop and loads scenes through builders that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// These change only as Engine.Frame advances them by the dt it is given, so they follow
	/// simulated frames, not the real clock as in Unity.
	/// </summary>
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// There is no time scale here, so this always equals deltaTime; in Unity the two differ
		/// once Time.timeScale is not 1.
		/// </summary>
		public static float unscaledDeltaTime { get { return deltaTime; } }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Engine
	{
		internal static readonly object Sync = new object();
		static readonly List<GameObject> roots = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Action> updaters = new List<Action>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static int building;

		/// <summary>Raised by Reset, so that other stand-ins clear their own state.</summary>
		public static event Action Resetting;

		public static string ActiveScene { get; internal set; } = "";

		public static void AddUpdater(Action updater) { lock (Sync) updaters.Add(updater); }

		/// <summary>Registers the builder of a scene; the order of registration gives the build index.</summary>
		public static void RegisterScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static string SceneName(int index) { return scenes[index].Key; }

		internal static void RequestScene(string name) { pendingScene = name; }

		/// <summary>Builds objects as a scene would hold them: their Awake and OnEnable run once the build is done.</summary>
		public static void Build(Action build)
		{
			building++;
			try { build(); }
			finally { building--; }
			if (building == 0) AwakenAll();
		}

		/// <summary>A prefab: an object outside the scene, which gets no messages, to be cloned with Instantiate.</summary>
		public static GameObject Prefab(string name)
		{
			var go = new GameObject(name);
			go.isAsset = true;
			return go;
		}

		/// <summary>Advances one frame by dt seconds.</summary>
		public static void Frame(float dt = 1f / 60)
		{
			Time.deltaTime = dt;
			Time.time += dt;
			Time.timeSinceLevelLoad += dt;
			Time.frameCount++;
			foreach (Behaviour b in Behaviours().Where(b => b.enabled && b.awoken && !b.started).ToList())
			{
				if (!b.isActiveAndEnabled || b.started) continue;
				b.started = true;
				Call(b, "Start");
			}
			foreach (Behaviour b in Behaviours().Where(b => b.started).ToList())
			{
				if (b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");
			}
			Coroutines.Step(false);
			Action[] ups;
			lock (Sync) ups = updaters.ToArray();
			foreach (Action u in ups) Invoke(u);
			foreach (Behaviour b in Behaviours().Where(b => b.started).ToList())
			{
				if (b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
			}
			Coroutines.Step(true);
			EndOfFrame();
		}

		/// <summary>Runs frames until the condition holds or the simulated time has passed.</summary>
		public static bool RunUntil(Func<bool> condition, float seconds = 10, float dt = 0.05f)
		{
			float end = Time.time + seconds;
			while (!condition())
			{
				if (Time.time >= end) return false;
				Thread.Sleep(1);
				Frame(dt);
			}
			return true;
		}

		/// <summary>Runs frames for the given simulated time.</summary>
		public static void Run(float seconds, float dt = 0.05f)
		{
			float end = Time.time + seconds;
			while (Time.time < end - dt / 2)
			{
				Thread.Sleep(1);
				Frame(dt);
			}
		}

		/// <summary>Destroys every object not kept by DontDestroyOnLoad, as between two tests.</summary>
		public static void Reset()
		{
			lock (Sync) { destroys.Clear(); pendingScene = null; }
			foreach (GameObject go in RootsCopy().Where(g => !g.persistent)) DestroyNow(go);
			ActiveScene = "";
			Resetting?.Invoke();
		}

		/// <summary>The app loses or regains focus (the user goes to another app and back): OnApplicationFocus on the active behaviours.</summary>
		public static void Focus(bool hasFocus)
		{
			foreach (Behaviour b in Behaviours().Where(b => b.isActiveAndEnabled).ToList()) Call(b, "OnApplicationFocus", hasFocus);
		}

		static void EndOfFrame()
		{
			List<Object> due;
			lock (Sync)
			{
				due = destroys.Where(d => d.Value <= Time.time + 1e-6f).Select(d => d.Key).ToList();
				destroys.RemoveAll(d => due.Contains(d.Key));
			}
			foreach (Object o in due) DestroyNow(o);
			string scene = pendingScene;
			pendingScene = null;
			if (scene != null) LoadSceneNow(scene);
		}

		static void LoadSceneNow(string name)
		{
			foreach (GameObject go in RootsCopy().Where(g => !g.persistent)) DestroyNow(go);
			ActiveScene = name;
			Time.timeSinceLevelLoad = 0;
			Debug.Log("Scene loaded: " + name);
			var builder = scenes.FirstOrDefault(s => s.Key == name).Value;
			if (builder != null) Build(builder);
		}

		static List<GameObject> RootsCopy() { lock (Sync) return roots.ToList(); }

		internal static void Register(GameObject go) { lock (Sync) if (!roots.Contains(go)) roots.Add(go); }

		internal static void Unroot(GameObject go) { lock (Sync) roots.Remove(go); }

		internal static IEnumerable<GameObject> AllGameObjects(bool includeInactive)
		{
			foreach (GameObject root in RootsCopy())
			{
				foreach (Transform t in root.transform.SelfAndDescendants())
				{
					if (t.gameObject.destroyed) continue;
					if (includeInactive || t.gameObject.activeInHierarchy) yield return t.gameObject;
				}
			}
		}

		internal static IEnumerable<Object> AllObjects(bool includeInactive)
		{
			foreach (GameObject go in AllGameObjects(includeInactive))
			{
				yield return go;
				foreach (Component c in go.components.ToArray()) if (!c.destroyed) yield return c;
			}
		}

		static IEnumerable<Behaviour> Behaviours() { return AllObjects(false).OfType<MonoBehaviour>(); }

		internal static void ScheduleDestroy(Object obj, float at)
		{
			lock (Sync) destroys.Add(new KeyValuePair<Object, float>(obj, at));
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
				foreach (GameObject g in all)
				{
					foreach (Behaviour b in g.components.OfType<Behaviour>().ToArray()) Disable(b);
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.components.ToArray()) Finish(c);
					g.destroyed = true;
				}
				lock (Sync)
				{
					if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
					roots.Remove(go);
				}
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				if (c is Behaviour b) Disable(b);
				Finish(c);
				lock (Sync) c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Disable(Behaviour b)
		{
			if (!b.enabledCalled) return;
			b.enabledCalled = false;
			Call(b, "OnDisable");
		}

		static void Finish(Component c)
		{
			if (c is Behaviour b && b.awoken) Call(b, "OnDestroy");
			if (c is MonoBehaviour m) Coroutines.StopAll(m);
			c.destroyed = true;
		}

		internal static Dictionary<GameObject, bool> ActiveStates(GameObject go)
		{
			return go.transform.SelfAndDescendants().ToDictionary(t => t.gameObject, t => t.gameObject.activeInHierarchy);
		}

		internal static void ActivityChanged(Dictionary<GameObject, bool> before)
		{
			if (building > 0) return;
			foreach (var pair in before)
			{
				GameObject g = pair.Key;
				bool now = g.activeInHierarchy;
				if (now == pair.Value || g.destroyed) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (!(c is Behaviour b)) continue;
					if (now) Awaken(b);
					else
					{
						Disable(b);
						if (b is MonoBehaviour m) Coroutines.StopAll(m);
					}
				}
			}
		}

		internal static void Awaken(Component c)
		{
			if (building > 0 || !(c is Behaviour b) || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (b.enabled && !b.enabledCalled && b.isActiveAndEnabled)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void Activate(GameObject go)
		{
			if (building > 0) return;
			foreach (Transform t in go.transform.SelfAndDescendants().ToList())
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.components.ToArray()) Awaken(c);
			}
		}

		static void AwakenAll()
		{
			foreach (GameObject go in AllGameObjects(false).ToList())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) Awaken(c);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building > 0 || !b.awoken || b.owner == null || !b.owner.activeInHierarchy) return;
			if (b.enabled) Awaken(b);
			else Disable(b);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
				for (Type t = type; t != null && m == null; t = t.BaseType)
				{
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				}
				methods[(type, name)] = m;
				return m;
			}
		}

		/// <summary>Sends a message by name; an exception in it is logged and the loop goes on.</summary>
		internal static bool Call(Component target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				// The exception is written as a plain line through this stub's Debug.Log; Unity
				// reports an exception thrown in a message as an error.
				Debug.Log("Exception in " + target.GetType().Name + "." + name + ": " + e.InnerException);
			}
			return true;
		}

		static void Invoke(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.Log("Exception: " + e); }
		}

		internal static void SendMessage(GameObject go, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
			{
				if (!b.destroyed) received |= Call(b, name, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.Log("SendMessage " + name + " has no receiver on " + go.name);
		}
	}
}
