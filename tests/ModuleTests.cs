/*
 * Feeds config frames into RoboInterface as if the robot had sent them. It then checks that Module
 * answers availability per type and slot, and counts per type, from the latest config.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Module: availability and counts against the robot's config.</summary>
	public class ModuleTests
	{
		static void Config(params byte[] config)
		{
			// A frame is the ROBO_CONFIG command byte, the payload length 8, then the eight config
			// bytes. The short engine run lets the frame be handled before the checks.
			var frame = new byte[] { (byte)Commands.RoboCommand.ROBO_CONFIG, 8 }.Concat(config).ToArray();
			RoboInterface.ReceiveData(frame, frame.Length);
			Engine.Run(0.1f);
		}

		[Fact]
		public void AvailabilityAndCountsFollowTheConfig()
		{
			new Rig();
			// Motors 0 and 2, LED 1, the ultrasonic sensor.
			Config(0x85, 0, 1, 0, 0, 0, 0, 0);
			Assert.True(Module.ModuleAvailable(ModuleType.Motor, 0));
			Assert.False(Module.ModuleAvailable(ModuleType.Motor, 1));
			Assert.True(Module.ModuleAvailable(ModuleType.Motor, 2));
			Assert.False(Module.ModuleAvailable(ModuleType.LedRgb, 0));
			Assert.True(Module.ModuleAvailable(ModuleType.LedRgb, 1));
			Assert.True(Module.ModuleAvailable(ModuleType.Ultrasonic, 0));
			Assert.False(Module.ModuleAvailable(ModuleType.Motion, 0));
			Assert.Equal(2, Module.NumberAvailableModulesForType(ModuleType.Motor));
			Assert.Equal(1, Module.NumberAvailableModulesForType(ModuleType.LedRgb));
			Assert.Equal(0, Module.NumberAvailableModulesForType(ModuleType.Servo));
			// The Unknown type counts zero here.
			Assert.Equal(0, Module.NumberAvailableModulesForType(ModuleType.Unknown));

			// An all-set config shows that the motor count stops at four.
			Config(0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF);
			Assert.Equal(4, Module.NumberAvailableModulesForType(ModuleType.Motor));
		}
	}
}
