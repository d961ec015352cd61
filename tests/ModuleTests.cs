using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Module: the bits of each module type in RoboInterface.configInt, and availability against a config.</summary>
	public class ModuleTests
	{
		static void Config(params byte[] config)
		{
			var frame = new byte[] { (byte)Commands.RoboCommand.ROBO_CONFIG, 8 }.Concat(config).ToArray();
			RoboInterface.ReceiveData(frame, frame.Length);
			Engine.Run(0.1f);
		}

		[Fact]
		public void EachTypeAndIndexHasItsOwnConfigBit()
		{
			Assert.Equal(1L << 3, Module.BitmaskForType(ModuleType.Motor, 3));
			Assert.Equal(1L << 5, Module.BitmaskForType(ModuleType.Servo, 1));
			Assert.Equal(1L << 7, Module.BitmaskForType(ModuleType.LedRgb, 1));
			Assert.Equal(1L << 8, Module.BitmaskForType(ModuleType.LedMatrix));
			Assert.Equal(1L << 9, Module.BitmaskForType(ModuleType.Ir));
			Assert.Equal(1L << 10, Module.BitmaskForType(ModuleType.Camera));
			Assert.Equal(1L << 12, Module.BitmaskForType(ModuleType.Button, 1));
			Assert.Equal(1L << 13, Module.BitmaskForType(ModuleType.Lightsensor));
			Assert.Equal(1L << 14, Module.BitmaskForType(ModuleType.Meteo));
			Assert.Equal(1L << 16, Module.BitmaskForType(ModuleType.Ultrasonic));
			Assert.Equal(1L << 17, Module.BitmaskForType(ModuleType.Motion));
			Assert.Equal(0L, Module.BitmaskForType(ModuleType.Unknown));
			Assert.Equal(0L, Module.BitmaskForType(ModuleType.Motor, 4));

			// The one-argument form is index 0 (the workshop builds spell out Motor 0 and 1).
			foreach (ModuleType type in Enum.GetValues(typeof(ModuleType)))
			{
				Assert.Equal(Module.BitmaskForType(type, 0), Module.BitmaskForType(type));
			}

			// Every module, Accelerometer and Linetracker included, has one bit that no other shares.
			long[] masks = Enum.GetValues(typeof(ModuleType)).Cast<ModuleType>()
				.SelectMany(t => Enumerable.Range(0, Module.NumberForType(t)).Select(i => Module.BitmaskForType(t, i))).ToArray();
			Assert.Equal(4 + 2 + 2 + 1 + 1 + 1 + 2 + 1 + 1 + 1 + 1 + 2 + 1, masks.Length);
			Assert.All(masks, m => Assert.True(m != 0 && (m & (m - 1)) == 0));
			Assert.Equal(masks.Length, masks.Distinct().Count());
			Assert.All(masks, m => Assert.True(Enum.IsDefined(typeof(ModuleBit), (ModuleBit)m)));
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
			Assert.Equal(0, Module.NumberAvailableModulesForType(ModuleType.Unknown));

			// A requirement is met only with all its bits; none is always met.
			var requirement = new GameObject("Block").AddComponent<ModuleRequirement>();
			Assert.True(requirement.Meet);
			requirement.requirement = (long)(ModuleBit.Motor1 | ModuleBit.Motor3);
			Assert.True(requirement.Meet);
			requirement.requirement = (long)(ModuleBit.Motor1 | ModuleBit.Motor2);
			Assert.False(requirement.Meet);

			Config(0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF);
			Assert.Equal(4, Module.NumberAvailableModulesForType(ModuleType.Motor));
			Assert.True(requirement.Meet);
		}
	}
}
