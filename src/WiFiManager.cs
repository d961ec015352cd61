/// <summary>
/// State byte of RoboInterface.SetWiFiManager.
/// </summary>
public enum WiFiManager : byte
{
    Off = 0,
    On = 1
}
