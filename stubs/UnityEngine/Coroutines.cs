// Stand-in for the Unity engine: coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// The base AsyncOperation here always reports done, so a coroutine that waits on one
		/// resumes the next frame; in Unity, isDone stays false until the operation has finished.
		/// </summary>
		public virtual bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waiting;
		internal float waitUntil;
		internal bool done;
	}

	static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			c.stack.Push(routine);
			lock (running) running.Add(c);
			Advance(c);
			return c;
		}

		public static void Stop(Coroutine c)
		{
			if (c != null) c.done = true;
		}

		public static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in Snapshot().Where(c => c.owner == owner && c.routine == routine)) c.done = true;
		}

		public static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in Snapshot().Where(c => ReferenceEquals(c.owner, owner))) c.done = true;
		}

		static List<Coroutine> Snapshot() { lock (running) return running.ToList(); }

		/// <summary>Resumes what waits for the next frame (or, at the end of the frame, for WaitForEndOfFrame).</summary>
		public static void Step(bool endOfFrame)
		{
			foreach (Coroutine c in Snapshot())
			{
				if (c.done || (c.waiting is WaitForEndOfFrame) != endOfFrame) continue;
				if (c.waiting is WaitForSeconds && Time.time < c.waitUntil - 1e-6f) continue;
				if (c.waiting is AsyncOperation op && !op.isDone) continue;
				if (c.waiting is Coroutine other && !other.done) continue;
				Advance(c);
			}
			lock (running) running.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			c.waiting = null;
			while (!c.done && c.stack.Count > 0)
			{
				if (c.owner.destroyed) { c.done = true; break; }
				bool moved;
				try
				{
					moved = c.stack.Peek().MoveNext();
				}
				catch (Exception e)
				{
					Debug.Log("Exception in coroutine of " + c.owner.GetType().Name + ": " + e);
					c.done = true;
					break;
				}
				if (!moved)
				{
					c.stack.Pop();
					continue;
				}
				object y = c.stack.Peek().Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.waiting = y;
				if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
				return;
			}
			c.done = true;
		}
	}
}
