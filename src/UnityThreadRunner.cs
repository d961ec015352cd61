using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued commands on the main thread during Update, in order of arrival.
/// </summary>
public class UnityThreadRunner : MonoBehaviour
{
	public delegate void Command();
	
	private static Queue<Command> commands;
	
	/// <summary>
	/// Creates its own persistent host object the first time the class is used, which has to be on the
	/// main thread: RoboPlugin sees to that before its callbacks can arrive on the Java thread.
	/// </summary>
	static UnityThreadRunner()
	{
		commands = new Queue<Command>();
		
		var host = new GameObject();
		host.name = "Unity Thread Runner";
		host.AddComponent<UnityThreadRunner>();
		
		DontDestroyOnLoad(host);
	}
	
	void Update()
	{
		lock(commands)
		{
			// Commands run while the lock is held, so one that calls AddCommand re-enters and runs
			// in this same pass.
			while (commands.Count > 0)
			{
				commands.Dequeue()();
			}
		}
	}
	
	public static void AddCommand(Command command)
	{
		lock(commands)
		{
			commands.Enqueue(command);
		}
	}
}
