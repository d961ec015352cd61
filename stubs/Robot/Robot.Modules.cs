// Stand-in for the robot (a device, plain: it lets the project's code run): its modules' firmware updates, module changes and battery alert.
using System.Collections.Generic;
using System.Linq;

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
			outdatedModules.Add(new OutdatedModule { Address = address, Index = index, Type = type });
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
