using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
namespace Tests
{
	public class ScratchTests
	{
		[Fact]
		public void EraseStartState()
		{
			var rig = WorkspaceTests.Open(WorkspaceTests.Program(new[] { WorkspaceTests.St(1, -200, WorkspaceTests.Motor(0, 20)), WorkspaceTests.St(2, 200, WorkspaceTests.Led(0)) }));
			WorkspaceTests.Tap("Eraser");
			WorkspaceTests.Tap(Object.FindObjectOfType<MoveDataHolder>().gameObject);
			WorkspaceTests.Tap("Eraser");
			Engine.Run(1);
			System.Console.WriteLine("pointers " + Object.FindObjectsOfType<ProgramPointer>().Length + " states " + Object.FindObjectsOfType<State>().Length);
			WorkspaceTests.Tap("Start");
			System.Console.WriteLine("running " + Rig.Find<WorkspaceCode>().Running + " led " + rig.Robot.Received(Commands.Robo_1_1_Command.LED).Count);
		}
	}
}
