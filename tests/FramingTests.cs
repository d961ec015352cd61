/*
 * Feeds raw byte arrays to RoboInterface.ReceiveData and checks the static values its parser sets.
 * The cases cover a frame split across calls, two frames in one call, and a frame whose body its
 * parser rejects.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>RoboInterface.ReceiveData: frames are [command][body length][body], however the bytes arrive.</summary>
	public class FramingTests
	{
		static byte Battery { get { return (byte)Commands.RoboCommand.BATTERY; } }
		static byte Config { get { return (byte)Commands.RoboCommand.ROBO_CONFIG; } }


		/// <summary>
		/// The whole array is passed as the length; the engine then runs a tenth of a second before
		/// any assert.
		/// </summary>
		static void Receive(params byte[] data)
		{
			RoboInterface.ReceiveData(data, data.Length);
			Engine.Run(0.1f);
		}

		[Fact]
		public void AReportSplitAcrossTwoCallsIsParsedOnceWhole()
		{
			new Rig();
			// The battery body is declared as 2 bytes, but only 1 arrives, so nothing is parsed
			// yet.
			Receive(Battery, 2, 33);
			Assert.NotEqual(33, RoboInterface.batteryCapacity);
			// The missing byte completes the frame: capacity 33 and mode 1 are applied together.
			Receive(1);
			Assert.Equal(33, RoboInterface.batteryCapacity);
			Assert.Equal(1, RoboInterface.batteryMode);
		}

		[Fact]
		public void TwoReportsInOneCallAreBothParsed()
		{
			new Rig();
			// The first frame takes 4 bytes (command, length 2, body 55, 0) and the second the
			// remaining 10.
			Receive(Battery, 2, 55, 0, Config, 8, 1, 2, 3, 4, 5, 6, 7, 8);
			Assert.Equal(55, RoboInterface.batteryCapacity);
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, RoboInterface.config);
		}

		[Fact]
		public void ABodyTooShortIsDroppedAndTheNextReportStillParsed()
		{
			new Rig();
			int proximity = 0;
			RoboInterface.ProximityEventHandler count = (value, index) => proximity++;
			RoboInterface.ProximityEvent += count;
			var log = new System.IO.StringWriter();
			var console = System.Console.Out;
			// The parser reports its exception on the console, so output is captured here and
			// restored in finally.
			System.Console.SetOut(log);
			try
			{
				Receive((byte)Commands.RoboCommand.ULTRASONIC, 2, 7, 0, Config, 2, 9, 9);
			}
			finally
			{
				System.Console.SetOut(console);
				// The event is static, so the handler is removed to keep it from counting in later
				// tests.
				RoboInterface.ProximityEvent -= count;
			}
			Assert.Equal(0, proximity);
			Assert.Contains("Exception in ParseCommand", log.ToString());
			// The 2-byte config body fills the first two of the eight entries, and the other six
			// read as zero.
			Assert.Equal(new byte[] { 9, 9, 0, 0, 0, 0, 0, 0 }, RoboInterface.config);
		}
	}
}
