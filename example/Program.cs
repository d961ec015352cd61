using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The start: the engine's part and no more. It runs the frame loop with the robot stand-in, starts
	/// as the app does (the splash, the onboarding on the first launch, then my_robot) and reads lines
	/// from standard input as the touch screen:
	///   tap NAME        a tap on the active object of that name (or showing that text)
	///   type NAME TEXT  types TEXT into that input field and closes the keyboard
	///   drag NAME TARGET [DX DY]  press on NAME, drag and release over TARGET (DX,DY from its centre)
	///   drag NAME DX DY press on NAME (which may hold spaces), move by DX,DY and release
	///   wait SECONDS    lets time pass
	///   scene NAME      opens a scene that nothing in the app opens
	///   robot drop|back the robot drops the connection, or comes back in range
	///   robot wifi|ask  the phone joins the robot's access point (and returns to the app), or the robot asks for Wi-Fi
	///   robot button    the robot's button is clicked
	///   robot copy      the update image (StreamingAssets/update.bin) is copied onto the robot mounted as USB storage
	///   robot power on|off, battery N, modules HEX: the charger, the battery level, the modules attached
	///   robot light N, sound N, distance N, motion on|off, line on|off, moved putdown|pickup|movement: its readings
	/// NAME#K is the K-th (from 1) active object of that name or text.
	/// End of input ends the program.
	/// </summary>
	public static class Program
	{
		public static Robot Robot;

		public static int Main()
		{
			RobotPlugin plugin = RobotPlugin.Install();
			Robot = plugin.AddRobot(Robot.FromEnvironment());
			plugin.AddDevice("Headphones");
			Scenes.Register();
			SceneManager.LoadScene(0);
			Engine.Frame();

			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			Engine.Run(1);
			while (!lines.IsCompleted)
			{
				if (lines.TryTake(out string line, 10))
				{
					Console.WriteLine("> " + line);
					Execute(line.Trim());
					Engine.Run(1);
				}
				else Engine.Frame(0.05f);
			}
			return 0;
		}

		static void Execute(string line)
		{
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			switch (words[0])
			{
				case "tap":
					GameObject target = Find(line.Substring(4).Trim());
					if (target == null) Console.WriteLine("nothing named " + line.Substring(4).Trim());
					else Pointer.Tap(target);
					break;
				case "type":
					GameObject field = words.Length > 1 ? Find(words[1]) : null;
					if (field == null || field.GetComponent<InputField>() == null) Console.WriteLine("no input field " + (words.Length > 1 ? words[1] : ""));
					else field.GetComponent<InputField>().Submit(words.Length > 2 ? words[2] : "");
					break;
				case "drag":
					Drag(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
					break;
				case "wait":
					Engine.Run(Number(words[1]));
					break;
				case "scene":
					SceneManager.LoadScene(words[1]);
					break;
				case "robot":
					RobotDoes(words.Length > 1 ? words[1] : "back", words.Length > 2 ? words[2].Trim() : "");
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		}

		static float Number(string word) { return float.Parse(word, System.Globalization.CultureInfo.InvariantCulture); }

		static bool IsNumber(string word) { return float.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _); }

		/// <summary>drag NAME TARGET [DX DY] drops NAME on TARGET; drag NAME DX DY moves NAME's press by DX,DY.</summary>
		static void Drag(string[] words)
		{
			// drag NAME DX DY, where NAME may hold spaces ("Round Handle"): the words before two numbers, when they name one object.
			int n = words.Length;
			if (n > 4 && IsNumber(words[n - 2]) && IsNumber(words[n - 1]) && Find(string.Join(" ", words, 1, n - 3)) != null)
				words = new[] { words[0], string.Join(" ", words, 1, n - 3), words[n - 2], words[n - 1] };
			GameObject item = words.Length > 2 ? Find(words[1]) : null;
			bool byDelta = words.Length == 4 && IsNumber(words[2]);
			GameObject target = byDelta ? item : words.Length > 2 ? Find(words[2]) : null;
			if (item == null || target == null)
			{
				Console.WriteLine("nothing named " + (item == null && words.Length > 1 ? words[1] : words.Length > 2 ? words[2] : ""));
				return;
			}
			int d = byDelta ? 2 : 3;
			Vector2 centre = Pointer.Centre(target);
			Vector3? to = words.Length > d + 1 ? new Vector3(centre.x + Number(words[d]), centre.y + Number(words[d + 1]), 0) : (Vector3?)null;
			// As a finger moves: a frame runs after each of its ten moves (half a second in all).
			if (!Pointer.Drag(item, target, to, 10, () => Engine.Frame(0.05f))) Console.WriteLine("the press on " + words[1] + " was not taken");
		}

		/// <summary>What a person does to the robot, or what it senses.</summary>
		static void RobotDoes(string what, string value)
		{
			bool on = value == "on";
			switch (what)
			{
				case "drop": Robot.Drop(); break;
				case "wifi": Robot.JoinAccessPoint(); break;
				case "ask": Robot.AskForWiFi(); break;
				case "button": Robot.PressButton(0); break;
				case "copy": Robot.CopyImage(System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.streamingAssetsPath, "update.bin"))); break;
				case "power": Robot.ChangeBattery(Robot.Battery, (byte)(on ? 2 : 1)); break;
				case "battery": Robot.ChangeBattery(byte.Parse(value), Robot.BatteryMode); break;
				case "modules": Robot.ChangeModules(Convert.FromHexString(value)); break;
				case "light": Robot.LightLevel = ushort.Parse(value); break;
				case "sound": Robot.SoundLevel = byte.Parse(value); break;
				case "distance": Robot.Distance = uint.Parse(value); break;
				case "motion": Robot.Motion = on; break;
				case "line": Robot.OnLine = on; break;
				case "moved": Robot.SetAccelerometer(value == "putdown", value == "pickup", value == "movement"); break;
				default: Robot.ComeBack(); break;
			}
		}

		/// <summary>The active object of that name, else the one whose text shows it; NAME#K the K-th of them.</summary>
		public static GameObject Find(string name)
		{
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int k) && k > 0)
			{
				string plain = name.Substring(0, hash);
				return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == plain)
					.Concat(UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text == plain).Select(t => t.gameObject))
					.Distinct().Skip(k - 1).FirstOrDefault();
			}
			return GameObject.Find(name)
				?? UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == name)?.gameObject;
		}
	}
}
