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
	///   wait SECONDS    lets time pass
	///   robot drop|back the robot drops the connection, or comes back in range
	///   robot wifi|ask  the phone joins the robot's access point (and returns to the app), or the robot asks for Wi-Fi
	///   robot button    the robot's button is clicked
	///   robot copy      the update image (StreamingAssets/update.bin) is copied onto the robot mounted as USB storage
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
				case "wait":
					Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
					break;
				case "robot":
					if (words.Length > 1 && words[1] == "drop") Robot.Drop();
					else if (words.Length > 1 && words[1] == "wifi") Robot.JoinAccessPoint();
					else if (words.Length > 1 && words[1] == "ask") Robot.AskForWiFi();
					else if (words.Length > 1 && words[1] == "button") Robot.PressButton(0);
					else if (words.Length > 1 && words[1] == "copy") Robot.CopyImage(System.IO.File.ReadAllBytes(System.IO.Path.Combine(Application.streamingAssetsPath, "update.bin")));
					else Robot.ComeBack();
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					break;
			}
		}

		/// <summary>The active object of that name, else the one whose text shows it.</summary>
		public static GameObject Find(string name)
		{
			return GameObject.Find(name)
				?? UnityEngine.Object.FindObjectsOfType<Text>().FirstOrDefault(t => t.text == name)?.gameObject;
		}
	}
}
