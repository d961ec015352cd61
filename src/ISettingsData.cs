/// <summary>
/// Data edited by a SettingsLive popup in live mode.
/// </summary>
public interface ISettingsData
{
}
