// Stand-in for the Unity engine: Application, SystemInfo, Screen, SleepTimeout, PlayerPrefs, WWW, Input, Touch.
// Settings (environment variables):
//   ROBO_DATA_PATH          folder of Application.persistentDataPath (default: <local app data>/robo-app).
//   ROBO_STREAMING_ASSETS   folder of Application.streamingAssetsPath (default: StreamingAssets beside the assembly).
// Host API:
//   Application.lastOpenedURL           the last URL given to OpenURL.
//   Screen.width/height/dpi {set}        the screen (default 1080 x 1920, dpi 400).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine
{
	public enum UserAuthorization
	{
		Microphone = 2
	}

	public static class Application
	{
		// An operation that is done at once (the permission is always granted).
		class DoneOperation : AsyncOperation
		{
			public override bool isDone { get { return true; } }
		}

		public static string lastOpenedURL { get; set; }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("ROBO_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "robo-app");
				path = Path.GetFullPath(path).TrimEnd('/', '\\');
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("ROBO_STREAMING_ASSETS");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
				return Path.GetFullPath(path).TrimEnd('/', '\\');
			}
		}

		public static string version { get { return "1.0"; } }

		public static int targetFrameRate { get; set; }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
		{
			return new DoneOperation();
		}

		public static bool HasUserAuthorization(UserAuthorization mode)
		{
			return true;
		}

		public static void ExternalCall(string functionName)
		{
			Debug.Log("ExternalCall: " + functionName);
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }

		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 400;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// Keeps ints and strings in persistentDataPath/playerprefs.txt, one "i:key=value" or "s:key=value"
	// line each, key and value URL-escaped. Loaded on first use (again when the data path changes),
	// written on every change.
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (values == null || loadedFrom != file)
				{
					values = new Dictionary<string, object>();
					loadedFrom = file;
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							int eq = line.IndexOf('=');
							if (line.Length < 2 || line[1] != ':' || eq < 0)
								continue;
							string key = Uri.UnescapeDataString(line.Substring(2, eq - 2));
							string value = Uri.UnescapeDataString(line.Substring(eq + 1));
							int number;
							if (line[0] == 'i' && int.TryParse(value, out number))
								values[key] = number;
							else if (line[0] == 's')
								values[key] = value;
						}
					}
				}
				return values;
			}
		}

		static void Write()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
				text.Append(pair.Value is int ? "i:" : "s:").Append(Uri.EscapeDataString(pair.Key)).Append('=')
					.Append(Uri.EscapeDataString(pair.Value.ToString())).Append('\n');
			File.WriteAllText(FilePath, text.ToString());
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (gate)
			{
				object value;
				return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
			}
		}

		static void Set(string key, object value)
		{
			lock (gate)
			{
				Values[key] = value;
				Write();
			}
		}

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }

		public static void SetInt(string key, int value) { Set(key, value); }

		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static void Save()
		{
			lock (gate)
				Write();
		}

		// Host API: forgets every key, on disk too.
	}

	public class WWW
	{
		// URL-encodes, spaces as "+".
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// A press of Pointer (EventSystems) holds the mouse button 0 down where it is, until its release.
	public static class Input
	{
		internal static bool pressed;

		static Input()
		{
			Engine.Resetting += () => pressed = false;
		}

		public static bool GetMouseButton(int button) { return button == 0 && pressed; }

		public static Vector3 mousePosition { get; internal set; }

		public static int touchCount { get { return 0; } }

		public static Touch[] touches { get { return new Touch[0]; } }
	}
}
