// Stand-in for the robot (a device, plain: it lets the project's code run): its modules' firmware updates, module changes and battery alert.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

/// <summary>
/// Settings for the example, read when the robot is made (environment variables):
///   ROBO_BATTERY_MODE      its battery mode (2 or 3: on power; default 0)
///   ROBO_OUTDATED_MODULES  modules that ask for an update once the robot has reported its config,
///                          as address:index:type, comma-separated, in decimal (default none)
/// </summary>
public partial class Robot
{
	/// <summary>
	/// A module that waits for a firmware update.
	/// </summary>
	public class OutdatedModule
	{
		public byte Address;
		public byte Index;
		public byte Type;
		public bool Reported;
	}

	// MODULE_UPDATE statuses (the app's FirmwareUpdateModule.Status).
	public const byte ModuleNeedsUpdate = 0;
	public const byte ModuleDone = 2;

	private readonly List<OutdatedModule> outdatedModules = new List<OutdatedModule>();

	/// <summary>
	/// The modules still waiting for an update, in order.
	/// </summary>
	public IList<OutdatedModule> OutdatedModules
	{
		get { lock (sync) return outdatedModules.ToList(); }
	}

	[Feature]
	private void SetUpModules()
	{
		outdatedModules.Clear();
		BatteryMode = byte.Parse(Setting("ROBO_BATTERY_MODE", "0"), CultureInfo.InvariantCulture);
		foreach (string module in Setting("ROBO_OUTDATED_MODULES", "").Split(',', StringSplitOptions.RemoveEmptyEntries))
		{
			byte[] m = module.Split(':').Select(b => byte.Parse(b, CultureInfo.InvariantCulture)).ToArray();
			outdatedModules.Add(new OutdatedModule { Address = m[0], Index = m[1], Type = m[2] });
		}
		// After its config, the robot reports the modules that wait for an update and were not reported yet.
		Action<byte[]> reportConfig = handlers[(byte)Commands.RoboCommand.CONFIG_REQUEST];
		On(Commands.RoboCommand.CONFIG_REQUEST, body =>
		{
			reportConfig(body);
			foreach (OutdatedModule module in outdatedModules.Where(m => !m.Reported))
			{
				module.Reported = true;
				Send(Commands.RoboCommand.MODULE_UPDATE, module.Address, module.Index, ModuleNeedsUpdate, module.Type);
			}
		});
		// [address, type] updates that module: it is reported done [address, index, 2, type]. A
		// module that waits for no update gets no answer.
		On(Commands.RoboCommand.MODULE_UPDATE, body =>
		{
			OutdatedModule module = outdatedModules.FirstOrDefault(m => m.Address == body[0] && m.Type == body[1]);
			if (module != null)
			{
				outdatedModules.Remove(module);
				Send(Commands.RoboCommand.MODULE_UPDATE, module.Address, module.Index, ModuleDone, module.Type);
			}
		});
	}

	/// <summary>
	/// A module asks for an update: the robot reports it as [address, index, 0, type].
	/// </summary>
	public void ReportOutdatedModule(byte address, byte index, byte type)
	{
		lock (sync)
		{
			outdatedModules.Add(new OutdatedModule { Address = address, Index = index, Type = type, Reported = true });
		}
		Send(Commands.RoboCommand.MODULE_UPDATE, address, index, ModuleNeedsUpdate, type);
	}

	/// <summary>
	/// Modules are attached or removed: the robot takes the new 8 config bytes and reports them.
	/// </summary>
	public void ChangeModules(params byte[] config)
	{
		Config = config;
		Send(Commands.RoboCommand.ROBO_CONFIG, (byte[])config.Clone());
	}

	/// <summary>
	/// The battery changes (mode 2 or 3: on power): the robot reports it.
	/// </summary>
	public void ChangeBattery(byte capacity, byte mode)
	{
		Battery = capacity;
		BatteryMode = mode;
		Send(Commands.RoboCommand.BATTERY, capacity, mode);
	}

	/// <summary>
	/// The battery runs low: the robot pushes BATTERYALERT.
	/// </summary>
	public void AlertBatteryLow()
	{
		Send(Commands.RoboCommand.BATTERYALERT);
	}
}
