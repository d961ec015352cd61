using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The my_robot scene's network link (RoboNetwork) and its connect button (ConnectionButtonNetwork),
	/// as the scene would hold them. The button goes to ROBO_ROBOT_HOST (default 127.0.0.1) at the port
	/// ROBO_NETWORK_PORT names: the robot stand-in's network endpoint.
	/// </summary>
	public static class NetworkParts
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register()
		{
			Scenes.MyRobotParts.Add(Build);
		}

		static void Build(MyRobotScene s)
		{
			// RoboNetwork keeps itself across loads (DontDestroyOnLoad): the first load makes it.
			if (UnityEngine.Object.FindObjectOfType<RoboNetwork>() == null)
				new GameObject("RoboNetwork").AddComponent<RoboNetwork>();

			ConnectionButtonNetwork c = Ui.Add<ConnectionButtonNetwork>(s.disconnectedScreen, "ConnectionButtonNetwork");
			c.address = Setting("ROBO_ROBOT_HOST", "127.0.0.1");
			c.port = int.Parse(Setting("ROBO_NETWORK_PORT", "0"), CultureInfo.InvariantCulture);
			c.button = Ui.Button(c.gameObject, "NetworkButton", c.Connect).gameObject;
			c.spinner = Ui.Inactive(c.gameObject, "NetworkSpinner");
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}
}
