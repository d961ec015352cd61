// Stand-in for the Unity engine: scene loading and the search over every object.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>The scene changes at the end of the frame: the builder the host registered for it runs then.</summary>
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }

		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(Engine.SceneName(sceneBuildIndex)); }

		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
	}
}

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>Every object, inactive ones and prefabs included.</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.AllObjects(true).OfType<T>().ToArray();
		}
	}
}
