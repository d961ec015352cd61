/*
 * Bridges the app and a robot over a byte-framed link in which every message is a 2-byte header
 * (command byte, body length byte) followed by up to 255 body bytes. Incoming bytes enter through
 * ReceiveData, which gathers them in a shared 2048-byte buffer. ProcessBuffer cuts complete frames
 * off its front, and ParseCommand queues each one through UnityThreadRunner. There a switch
 * updates cached state (config, firmware version, battery, user sounds, loudness) and raises the
 * matching static event. Outgoing methods each build a body and pass it to SendCommand, which uses
 * RoboNetwork.link when it is set and RoboPlugin.TransmitData otherwise. All state is static, so
 * every caller shares one receive buffer and one set of cached values.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using UnityEngine;

public static class RoboInterface
{
    #region property

    /// <summary>
    /// True until a FIRMWARE_VERSION reply arrives. After that it holds NewBoard's result for the
    /// reported version, so "1.4.2" gives false and "2.3.0" gives true.
    /// </summary>
    public static bool Robo_2
    {
        get { return Robo_2_; }
    }

    /// <summary>
    /// Returns the live config_ array rather than a copy, so a caller that writes to it changes the
    /// cached configuration.
    /// </summary>
    public static byte[] config { get { return config_; } }

    /// <summary>
    /// Reads the first 8 config bytes as one Int64 in the machine's byte order. With the initial
    /// all-0xff bytes this is -1.
    /// </summary>
    public static long configInt
    {
        get { return BitConverter.ToInt64(config_, 0); }
    }

    public static string firmwareVersion { get { return firmwareVersion_; } }

    /// <summary>
    /// Cached from the most recent BATTERY reply and 0 until one arrives.
    /// </summary>
    public static byte batteryCapacity
    {
        get { return batteryCapacity_; }
    }

    public static byte batteryMode
    {
        get { return batteryMode_; }
    }

    /// <summary>
    /// Bit mask of user sound slots taken from body byte 0 of a USERSOUNDS reply. DeleteSound
    /// clears bits locally, and the setter lets callers overwrite the mask.
    /// </summary>
    public static byte userSounds
    {
        get { return userSounds_; }
        set { userSounds_ = value; }
    }

    /// <summary>
    /// Holds whichever came later: the value set by SoundLoudness or the value in a LONGSENSORMODE
    /// reply.
    /// </summary>
    public static int loudness
    {
        get { return loudness_; }
    }

    #endregion

    /// <summary>
    /// Holds received bytes that do not yet form a complete frame. Valid data always starts at
    /// index 0 and spans bufferSize bytes.
    /// </summary>
    private static byte[] buffer = new byte[2048];
    private static int bufferSize = 0;
    /// <summary>
    /// Pack = 1 makes the two byte fields marshal to exactly 2 bytes, which is the header length on
    /// the wire.
    /// </summary>
    private static int CommandHeaderSize = Marshal.SizeOf(typeof(CommandHeader));

    #region Serialize/Deserialize
    /// <summary>
    /// Copies a struct's marshaled layout into a new array by going through unmanaged memory. Here
    /// it is used only for the frame header.
    /// </summary>
    private static byte[] Serialize<T>(T s) where T : struct
    {
        int size = Marshal.SizeOf(typeof(T));

        byte[] arr = new byte[size];

        IntPtr ptr = Marshal.AllocHGlobal(size);

        Marshal.StructureToPtr(s, ptr, true);

        Marshal.Copy(ptr, arr, 0, size);

        Marshal.FreeHGlobal(ptr);

        return arr;
    }

    /// <summary>
    /// Reverse of Serialize: copies Marshal.SizeOf(T) bytes from array at offset into unmanaged
    /// memory and marshals them back into a struct. The caller must make sure that many bytes exist
    /// past offset.
    /// </summary>
    private static T Deserialize<T>(byte[] array, int offset = 0) where T : struct
    {
        int size = Marshal.SizeOf(typeof(T));

        IntPtr ptr = Marshal.AllocHGlobal(size);

        Marshal.Copy(array, offset, ptr, size);

        T s = (T)Marshal.PtrToStructure(ptr, typeof(T));

        Marshal.FreeHGlobal(ptr);

        return s;
    }
    #endregion

    /// <summary>
    /// Accepts any amount of data, copying as much as fits into buffer and draining complete frames
    /// after each copy. A frame is at most 257 bytes, and ProcessBuffer removes every complete
    /// frame. So fewer than 257 bytes remain after each drain, the next chunk always has room, and
    /// the loop advances until length reaches 0.
    /// </summary>
    public static void ReceiveData(byte[] data, int length)
    {
        int offset = 0;

        while (length > 0)
        {
            int chunk = Math.Min(length, buffer.Length - bufferSize);

            Array.Copy(data, offset, buffer, bufferSize, chunk);

            bufferSize += chunk;
            offset += chunk;
            length -= chunk;

            ProcessBuffer();
        }
    }

    /// <summary>
    /// Removes complete frames from the front of buffer in arrival order. For example, bytes 10 02
    /// AA BB 11 yield command 0x10 with body AA BB. The lone 11 stays buffered until a later
    /// ReceiveData supplies its size byte and body.
    /// </summary>
    private static void ProcessBuffer()
    {
        if (bufferSize < CommandHeaderSize)
        {
            return;
        }

        CommandHeader command = Deserialize<CommandHeader>(buffer, 0);

        // A header whose body has not fully arrived ends the loop. Its bytes stay in place for the
        // next call.
        while (command.bodySize <= (bufferSize - CommandHeaderSize))
        {
            byte[] body = new byte[command.bodySize];

            Array.Copy(buffer, CommandHeaderSize, body, 0, command.bodySize);

            // Shrinking bufferSize first makes the next copy move only the bytes after this frame
            // to the start of buffer.
            bufferSize -= CommandHeaderSize + command.bodySize;

            Array.Copy(buffer, CommandHeaderSize + command.bodySize, buffer, 0, bufferSize);

            // ParseCommand gets its own copy of the body, so later shifts of buffer do not affect
            // the queued command.
            ParseCommand(command.command, body);

            // Fewer than 2 leftover bytes cannot be read as a header, so the loop must stop before
            // deserializing again.
            if (bufferSize < CommandHeaderSize)
            {
                break;
            }

            command = Deserialize<CommandHeader>(buffer, 0);
        }
    }

    /// <summary>
    /// Header of every frame in both directions: the command byte, then the body length byte, which
    /// caps bodies at 255 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    private struct CommandHeader
    {
        public byte command;
        public byte bodySize;
    }

    #region events
    /// <summary>
    /// These events are raised from the actions ParseCommand queues. InvokeBattery, RandomConfig
    /// and RandomSounds also raise BatteryEvent, RoboConfigurationEvent and SoundsEvent directly on
    /// the caller's side.
    /// </summary>
    public delegate void RoboConfigurationEventHandler(byte[] config);
    public static event RoboConfigurationEventHandler RoboConfigurationEvent;

    public delegate void FirmwareVersionEventHandler(string version);
    public static event FirmwareVersionEventHandler FirmwareVersionEvent;

    public delegate void RunProgramEventHandler(byte state);
    public static event RunProgramEventHandler RunProgramEvent;

    public delegate void CurrentStateEventHandler(byte state);
    public static event CurrentStateEventHandler CurrentStateEvent;

    public delegate void SoundsEventHandler(byte[] sounds);
    public static event SoundsEventHandler SoundsEvent;

    public delegate void UserSoundsEventHandler(byte[] sounds);
    public static event UserSoundsEventHandler UserSoundsEvent;

    public delegate void IrsEventHandler(byte[] irs);
    public static event IrsEventHandler IrsEvent;

    public delegate void IrRecordedEventHandler();
    public static event IrRecordedEventHandler IrRecordedEvent;

    public delegate void LightLevelEventHandler(ushort value, int index);
    public static event LightLevelEventHandler LightLevelEvent;

    public delegate void SoundLevelEventHandler(byte value, int index);
    public static event SoundLevelEventHandler SoundLevelEvent;

    public delegate void TempLevelEventHandler(byte value);
    public static event TempLevelEventHandler TempLevelEvent;

    public delegate void MotionDetectorEventHandler(byte value, int index);
    public static event MotionDetectorEventHandler MotionDetectorEvent;

    public delegate void BatteryEventHandler(byte capacity, byte mode);
    public static event BatteryEventHandler BatteryEvent;

    public delegate void ProximityEventHandler(UInt32 value, int index);
    public static event ProximityEventHandler ProximityEvent;

    public delegate void WiFiStatusEventHandler(byte status);
    public static event WiFiStatusEventHandler WiFiStatusEvent;

    public delegate void WiFiStatusStringEventHandler(string status);
    public static event WiFiStatusStringEventHandler WiFiStatusStringEvent;

    public delegate void BatteryAlertEventHandler();
    public static event BatteryAlertEventHandler BatteryAlertEvent;

    public delegate void FirmwareUpdateEventHandler(byte status);
    public static event FirmwareUpdateEventHandler FirmwareUpdateEvent;

    public delegate void WiFiInfoRequestEventHandler();
    public static event WiFiInfoRequestEventHandler WiFiInfoRequestEvent;

    public delegate void DownloadProgressEventHandler(UInt32 total, UInt32 current);
    public static event DownloadProgressEventHandler DownloadProgressEvent;

    public delegate void MagicMotorValueEventHandler(int index, int value);
    public static event MagicMotorValueEventHandler MagicMotorValueEvent;

    public delegate void ActionResponseEventHandler(byte id, byte status);
    public static event ActionResponseEventHandler ActionResponseEvent;

    public delegate void SoundLoudnessEventHandler(byte loudness);
    public static event SoundLoudnessEventHandler SoundLoudnessEvent;

    public delegate void ButtonEventHandler(byte pressed, int index);
    public static event ButtonEventHandler ButtonEvent;

    public delegate void ModuleUpdateEventHandler(byte address, byte index, byte status, byte type);
    public static event ModuleUpdateEventHandler ModuleUpdateEvent;

    /// <summary>
    /// Arguments come from a 10-byte body: three UInt16 readings, then four bytes, the first of
    /// which is the index.
    /// </summary>
    public delegate void LinetrackerEventHandler(ushort left, ushort center, ushort right, int index, byte bleft, byte bcenter, byte bright);
    public static event LinetrackerEventHandler LinetrackerEvent;

    public delegate void AccelerometerEventHandler(bool putDown, bool pickUp, bool movement, int index);
    public static event AccelerometerEventHandler AccelerometerEvent;
    #endregion

    /// <summary>
    /// Starts as eight 0xff bytes. A ROBO_CONFIG reply clears it and copies in up to 8 body bytes,
    /// so a shorter body leaves zeros at the end.
    /// </summary>
    public static byte[] config_ = { 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff, 0xff };

    private static string firmwareVersion_ = string.Empty;

    private static bool Robo_2_ = true;

    private static byte batteryCapacity_;
    private static byte batteryMode_;
    private static byte userSounds_;
    private static int loudness_;

    public const string LastRoboVersion = "2.3.0";

    /// <summary>
    /// Sends a local state through the same queued path as a received CURRENT_STATE frame.
    /// CurrentStateEvent therefore fires when the queued command runs, not during this call.
    /// </summary>
    public static void InvokeCurrentState(byte state)
    {
        ParseCommand((byte)Commands.RoboCommand.CURRENT_STATE, new byte[] { state });
    }

    /// <summary>
    /// True when version contains digits.digits.digits anywhere, for example "1.4.2" or
    /// "v2.0.1-beta". "1.4" gives false.
    /// </summary>
    public static bool SupportLongMessage(string version)
    {
        Regex r = new Regex(@"\d+\.\d+\.\d+");

        return r.IsMatch(version);
    }

    /// <summary>
    /// Parses the first x.y.z match and returns true only when major is 2 or more. "2.3.0" gives
    /// true and "1.9.9" gives false. No match, or a major too large for Int32, also gives false.
    /// </summary>
    public static bool NewBoard(string version)
    {
        System.Text.RegularExpressions.Match match =
            System.Text.RegularExpressions.Regex.Match(version, @"(?<major>\d+)\.(?<minor>\d+)\.(?<build>\d+)");
        int major;
        if (match.Success && Int32.TryParse(match.Groups["major"].Value, out major) && major >= 2)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Raises BatteryEvent at once on the calling thread with the cached values, which are both 0
    /// before any BATTERY reply.
    /// </summary>
    public static void InvokeBattery()
    {
        if (BatteryEvent != null)
            BatteryEvent(batteryCapacity_, batteryMode_);
    }

    /// <summary>
    /// Hands a closure to UnityThreadRunner, so the switch below runs later when that runner
    /// processes it, not inside ProcessBuffer. Unknown command bytes fall through and are ignored.
    /// A body shorter than a case expects makes indexing or BitConverter throw. The catch logs the
    /// error so that later frames are still handled.
    /// </summary>
    private static void ParseCommand(byte command, byte[] body)
    {
        UnityThreadRunner.AddCommand(
            new UnityThreadRunner.Command(
                () =>
                    {
                        Debug.Log("Receiving command: " + command.ToString("X") + " data: " + BitConverter.ToString(body));

                        try
                        {
                            switch (command)
                            {
                                case (byte)Commands.RoboCommand.ROBO_CONFIG:
                                    Array.Clear(config_, 0, config_.Length);
                                    // Handlers receive the raw body, which may be shorter or
                                    // longer than 8 bytes, while config_ keeps at most 8.
                                    Array.Copy(body, config_, Math.Min(body.Length, config_.Length));
                                    if (RoboConfigurationEvent != null)
                                        RoboConfigurationEvent(body);
                                    break;
                                case (byte)Commands.RoboCommand.FIRMWARE_UPDATE:
                                    if (FirmwareUpdateEvent != null)
                                        FirmwareUpdateEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.GET_TIME:
                                    SendTime();
                                    break;
                                case (byte)Commands.RoboCommand.FIRMWARE_VERSION:
                                    // The whole body is decoded as ASCII, so any trailing bytes in
                                    // it become part of the version string.
                                    firmwareVersion_ = System.Text.Encoding.ASCII.GetString(body);
                                    Debug.Log("firmwareVersion_: " + firmwareVersion_.Length + " " + firmwareVersion_);
                                    // Long messages are enabled only for an x.y.z version whose
                                    // major is below 2, for example "1.4.2". "2.3.0" skips this
                                    // and sets Robo_2_ to true instead.
                                    if (SupportLongMessage(firmwareVersion_) && !NewBoard(firmwareVersion_))
                                    {
                                        RoboPlugin.EnableLongMessage();
                                    }
                                    Robo_2_ = NewBoard(firmwareVersion_);
                                    if (FirmwareVersionEvent != null)
                                        FirmwareVersionEvent(firmwareVersion_);
                                    break;
                                case (byte)Commands.RoboCommand.DOWNLOAD_PROGRESS:
                                    // The body holds two UInt32 values, total then current, in the
                                    // machine's byte order, so it needs at least 8 bytes.
                                    if (DownloadProgressEvent != null)
                                        DownloadProgressEvent(BitConverter.ToUInt32(body, 0), BitConverter.ToUInt32(body, 4));
                                    break;
                                case (byte)Commands.RoboCommand.PROGRAM_START:
                                    if (RunProgramEvent != null)
                                        RunProgramEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.CURRENT_STATE:
                                    if (CurrentStateEvent != null)
                                        CurrentStateEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.WIFI_STATUS:
                                    if (WiFiStatusEvent != null)
                                        WiFiStatusEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.GET_WIFI_INFO:
                                    if (WiFiInfoRequestEvent != null)
                                        WiFiInfoRequestEvent();
                                    break;
                                case (byte)Commands.RoboCommand.WIFI_STATUS_STRING:
                                    if (WiFiStatusStringEvent != null)
                                        WiFiStatusStringEvent(System.Text.Encoding.ASCII.GetString(body));
                                    break;
                                case (byte)Commands.RoboCommand.MODULE_UPDATE:
                                    if (ModuleUpdateEvent != null)
                                        ModuleUpdateEvent(body[0], body[1], body[2], body[3]);
                                    break;
                                case (byte)Commands.RoboCommand.SOUNDS:
                                    if (SoundsEvent != null)
                                        SoundsEvent(body);
                                    break;
                                case (byte)Commands.RoboCommand.USERSOUNDS:
                                    // Only the first body byte is cached as the slot mask, while
                                    // handlers still get the whole body.
                                    userSounds_ = body[0];
                                    if (UserSoundsEvent != null)
                                        UserSoundsEvent(body);
                                    break;
                                case (byte)Commands.RoboCommand.IRS:
                                    if (IrsEvent != null)
                                        IrsEvent(body);
                                    break;
                                case (byte)Commands.RoboCommand.IR_RECORDED:
                                    if (IrRecordedEvent != null)
                                        IrRecordedEvent();
                                    break;
                                case (byte) Commands.RoboCommand.LIGHT_LEVEL:
                                    if (LightLevelEvent != null)
                                        LightLevelEvent(BitConverter.ToUInt16(body, 0), body[2]);
                                    break;
                                case (byte)Commands.RoboCommand.SOUND_LEVEL:
                                    if (SoundLevelEvent != null)
                                        SoundLevelEvent(body[0], body[1]);
                                    break;
                                case (byte)Commands.RoboCommand.TEMP_LEVEL:
                                    if (TempLevelEvent != null)
                                        TempLevelEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.MOTION_DETECTOR:
                                    if (MotionDetectorEvent != null)
                                        MotionDetectorEvent(body[0], body[1]);
                                    break;
                                case (byte)Commands.RoboCommand.ULTRASONIC:
                                    if (ProximityEvent != null)
                                        ProximityEvent(BitConverter.ToUInt32(body, 0), body[4]);
                                    break;
                                case (byte)Commands.RoboCommand.BATTERY:
                                    // Cached before the event is raised, so InvokeBattery can
                                    // replay the latest values later.
                                    batteryCapacity_ = body[0];
                                    batteryMode_ = body[1];
                                    if (BatteryEvent != null)
                                        BatteryEvent(body[0], body[1]);
                                    break;
                                case (byte)Commands.RoboCommand.BUTTON:
                                    if (ButtonEvent != null)
                                        ButtonEvent(body[0], body[1]);
                                    break;
                                case (byte)Commands.RoboCommand.LINETRACKER:
                                    if (LinetrackerEvent != null)
                                        LinetrackerEvent(BitConverter.ToUInt16(body, 0), BitConverter.ToUInt16(body, 2), BitConverter.ToUInt16(body, 4), body[6], body[7], body[8], body[9]);
                                    break;
                                case (byte)Commands.RoboCommand.ACCELERATION:
                                    if (AccelerometerEvent != null)
                                        AccelerometerEvent(body[0] != 0, body[1] != 0, body[2] != 0, body[3]);
                                    break;
                                case (byte)Commands.RoboCommand.BATTERYALERT:
                                    if (BatteryAlertEvent != null)
                                        BatteryAlertEvent();
                                    break;
                                case (byte)Commands.RoboCommand.LONGSENSORMODE:
                                    // A loudness reply overwrites any value that SoundLoudness set
                                    // locally.
                                    loudness_ = body[0];
                                    if (SoundLoudnessEvent != null)
                                        SoundLoudnessEvent(body[0]);
                                    break;
                                case (byte)Commands.RoboCommand.ACTION_RESPONSE:
                                    if (ActionResponseEvent != null)
                                        ActionResponseEvent(body[0], body[1]);
                                    break;
                            }
                        } 
                        catch (Exception e)
                        {
                            Debug.Log("Exception in ParseCommand: " + e);
                        }
                    }));
    }

    /// <summary>
    /// Frames are sent as a 2-byte header followed by the body. The header's length byte is
    /// (byte)body.Length, so callers must keep bodies at 255 bytes or fewer. While the network link
    /// is connected the frame goes through it (returning 0), else the return value is whatever
    /// RoboPlugin.TransmitData reports.
    /// </summary>
    static int SendCommand(byte command, byte[] body)
    {
        Debug.Log("Sending command: " + command.ToString("X") + " data: " + BitConverter.ToString(body));

        byte[] header = Serialize(new CommandHeader { command = command, bodySize = (byte)body.Length });
        byte[] serializedCommand = new byte[CommandHeaderSize + body.Length];

        header.CopyTo(serializedCommand, 0);
        body.CopyTo(serializedCommand, CommandHeaderSize);

        if (RoboNetwork.link != null)
        {
            RoboNetwork.link.Send(serializedCommand);
            return 0;
        }
        return RoboPlugin.TransmitData(serializedCommand);
    }

    public static void SendTime()
    {
        // Whole seconds since the Unix epoch in UTC, truncated to int. The first 4 body bytes
        // carry it in the machine's byte order.
        int seconds = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        byte[] body = new byte[5];
        Array.Copy(BitConverter.GetBytes(seconds), body, 4);

        // Local offset from UTC in hours. Byte 4 carries it in half hours: +5:30 gives 11, and
        // -5:00 gives -10, which the byte cast stores as 246.
        double hours = (DateTime.Now - DateTime.UtcNow).TotalHours;
        body[4] = (byte)Mathf.RoundToInt((float)(hours * 2)); // Senda half hours to support India GMT+5:30 timezone

        SendCommand((byte)Commands.RoboGui.SET_TIME, body);
    }

    public static void SetApplication(byte application)
    {
        byte[] body = new byte[] { application };
        SendCommand((byte)Commands.RoboGui.APPLICATION, body);
    }

    public static void SetRunCommand(byte run)
    {
        byte[] body = new byte[] { run };
        SendCommand((byte)Commands.RoboCommand.PROGRAM_START, body);
    }

    public static void SetCurrentState(byte state)
    {
        byte[] body = new byte[] { state };
        SendCommand((byte)Commands.RoboCommand.CURRENT_STATE, body);
    }

    public static void RequestWiFiStatus()
    {
        SendCommand((byte)Commands.RoboGui.GET_WIFI_STATUS, new byte[0]);
    }

    /// <summary>
    /// The body layout is [ssid length][ssid bytes][password length][password bytes]. For example,
    /// "ab" and "xyz" give 02 'a' 'b' 03 'x' 'y' 'z'. Each string must be under 256 characters, and
    /// the whole body must stay within 255 bytes.
    /// </summary>
    public static void SetWiFi(string ssid, string password)
    {
        byte[] data = new byte[2 + ssid.Length + password.Length];

        Array.Copy(System.Text.Encoding.ASCII.GetBytes(ssid), 0, data, 1, ssid.Length);
        Array.Copy(System.Text.Encoding.ASCII.GetBytes(password), 0, data, 2 + ssid.Length, password.Length);

        data[0] = (byte)ssid.Length;
        data[1 + ssid.Length] = (byte)password.Length;

        SendCommand((byte)Commands.RoboGui.SET_WIFI, data);
    }

    public static void SetWiFiSSID(string ssid)
    {
        // Uses the same length-prefixed form as the SSID half of SetWiFi.
        byte[] data = new byte[1 + ssid.Length];

        Array.Copy(System.Text.Encoding.ASCII.GetBytes(ssid), 0, data, 1, ssid.Length);

        data[0] = (byte)ssid.Length;

        SendCommand((byte)Commands.RoboGui.SET_SSID, data);
    }

    public static void SetWiFiPassword(string password)
    {
        // Sends the password alone as [length][bytes], like the password half of SetWiFi.
        byte[] data = new byte[1 + password.Length];

        Array.Copy(System.Text.Encoding.ASCII.GetBytes(password), 0, data, 1, password.Length);

        data[0] = (byte)password.Length;

        SendCommand((byte)Commands.RoboGui.SET_PASSWORD, data);
    }

    public static void SetWiFiManager(byte state)
    {
        byte[] data = new byte[1];
        data[0] = state;

        SendCommand((byte)Commands.RoboGui.WIFI_ENABLE, data);
    }

    public static void StartFileTransfer(uint length, string name)
    {
        // The body is the file length as 4 bytes in machine order, followed by the ASCII name with
        // no length prefix. The name's length is implied by the frame's body size.
        byte[] data = new byte[4 + name.Length];

        Array.Copy(BitConverter.GetBytes(length), data, 4);
        Array.Copy(System.Text.Encoding.ASCII.GetBytes(name), 0, data, 4, name.Length);

        SendCommand((byte)Commands.RoboGui.FILE_TRANSFER_START, data);
    }

    /// <summary>
    /// Returns SendCommand's result: 0 when sent over RoboNetwork.link, otherwise
    /// RoboPlugin.TransmitData's value. Each chunk must fit in one 255-byte body.
    /// </summary>
    public static int FileTransferChunk(byte[] data)
    {
        return SendCommand((byte)Commands.RoboGui.FILE_TRANSFER_CHUNK, data);
    }

    public static void RequestRoboConfiguration()
    {
        SendCommand((byte)Commands.RoboCommand.CONFIG_REQUEST, new byte[0]);
    }

    public static void FirmwareUpdate(bool forceStart, bool useLocalFile)
    {
        byte[] data = new byte[2];

        // Each flag becomes one byte, 1 for true and 0 for false.
        data[0] = (byte)(forceStart ? 1 : 0);
        data[1] = (byte)(useLocalFile ? 1 : 0);

        SendCommand((byte)Commands.RoboGui.FIRMWARE_UPDATE, data);
    }

    public static void MountUSB(bool mount)
    {
        byte[] data = new byte[1];
        data[0] = (byte)(mount ? 1 : 0);

        SendCommand((byte)Commands.RoboGui.MOUNT_USB, data);
    }

    public static void SetRoboName(string name)
    {
        char[] chars = name.ToCharArray();

        // Only the first 16 characters are sent, so a 20-character name loses its last 4.
        byte[] strBytes = System.Text.Encoding.ASCII.GetBytes(chars, 0, chars.Length > 16 ? 16 : chars.Length);

        SendCommand((byte)Commands.RoboGui.SET_ROBO_NAME, strBytes);
    }
    
    public static void RequestFirmwareVersion()
    {
        SendCommand((byte)Commands.RoboCommand.FIRMWARE_VERSION_REQUEST, new byte[0]);
    }

    public static void StartLongTest(int minutes)
    {
        byte[] data = new byte[1];
        // Minutes are truncated to one byte, so 300 would be sent as 44.
        data[0] = (byte)minutes;

        SendCommand((byte)Commands.RoboGui.LONG_TEST, data);
    }

    public static void RequestBattery()
    {
        SendCommand((byte)Commands.RoboCommand.BATTERY_REQUEST, new byte[0]);
    }

    /// <summary>
    /// With set false the body is a single 0 byte. With set true it is 1 followed by loudness, and
    /// loudness_ is updated at once without waiting for a reply.
    /// </summary>
    public static void SoundLoudness(bool set, int loudness = 0)
    {
        var data = new byte[set ? 2 : 1];
        if (set)
        {
            data[0] = 1;
            data[1] = (byte)loudness;
            loudness_ = loudness;
        }
        SendCommand((byte)Commands.RoboCommand.LONGSENSORMODE, data);
    }

    // sound play
    public static void RequestSounds()
    {
        SendCommand((byte)Commands.RoboCommand.SOUNDS_REQUEST, new byte[0]);
    }

    /// <summary>
    /// Coroutine that runs every second. It forces the first six config bytes to 0xff, leaves bytes
    /// 6 and 7 as they are, and raises RoboConfigurationEvent with config_ itself rather than a
    /// copy. The loop has no exit, so whoever starts it has to stop it.
    /// </summary>
    public static IEnumerator RandomConfig()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            config_[0] = 0xff;
            config_[1] = 0xff;
            config_[2] = 0xff;
            config_[3] = 0xff;
            config_[4] = 0xff;
            config_[5] = 0xff;

            if (RoboConfigurationEvent != null)
                RoboConfigurationEvent(config_);
        }
    }

    /// <summary>
    /// Raises SoundsEvent once with the fixed body FF 00, then finishes after a single yield.
    /// </summary>
    public static IEnumerator RandomSounds()
    {
        var sounds = new byte[2];
        sounds[0] = 0xff;
        sounds[1] = 0x0;

        if (SoundsEvent != null)
            SoundsEvent(sounds);

        yield return null;
    }

    /// <summary>
    /// Clears the deleted slot's bit locally without waiting for a USERSOUNDS reply. For example,
    /// sound 2 turns mask 0b00000111 into 0b00000011. Only slots 0 to 7 correspond to bits in the
    /// byte mask.
    /// </summary>
    public static void DeleteSound(byte sound)
    {
        SendCommand((byte)Commands.RoboCommand.DELETE_SOUND, new byte[] { sound });
        userSounds_ &= (byte)~(1 << sound);
    }

    public static void RequestUserSounds()
    {
        SendCommand((byte)Commands.RoboCommand.USERSOUNDS_REQUEST, new byte[0]);
    }

    public static void PlayUserSound(int index)
    {
        var data = new byte[1];
        data[0] = (byte)index;
        SendCommand((byte)Commands.RoboCommand.PLAY_USERSOUND, data);
    }

    // ir play
    public static void RequestIrs()
    {
        SendCommand((byte)Commands.RoboCommand.IRS_REQUEST, new byte[0]);
    }

    public static void PlayIr(byte ir)
    {
        // Sends the same IR frame as PlayIr(int). This overload is picked for byte arguments.
        SendCommand((byte)Commands.RoboCommand.IR, new byte[] { ir });
    }

    public static void DeleteIr(byte ir)
    {
        SendCommand((byte)Commands.RoboCommand.DELETE_IR, new byte[] { ir });
    }

    public static void RecordIrs()
    {
        SendCommand((byte)Commands.RoboCommand.IR_RECORD, new byte[0]);
    }

    // light level
    public static void RequestLightLevel(int index)
    {
        // The sensor index is truncated to one byte, as in each sensor request below.
        SendCommand((byte)Commands.RoboCommand.LIGHT_REQUEST, new byte[] { (byte)index });
    }

    // sound level
    public static void RequestSoundLevel(int index)
    {
        SendCommand((byte)Commands.RoboCommand.SOUND_REQUEST, new byte[] { (byte)index });
    }

    // motion detector
    public static void RequestMotion(int index)
    {
        SendCommand((byte)Commands.RoboCommand.MOTION_REQUEST, new byte[] { (byte)index });
    }

    // ultrasonic
    public static void RequestUltrasonic(int index)
    {
        SendCommand((byte)Commands.RoboCommand.ULTRASONIC_REQUEST, new byte[] { (byte)index });
    }

    // button
    public static void RequestButton(int index)
    {
        SendCommand((byte)Commands.RoboCommand.BUTTON_REQUEST, new byte[] { (byte)index });
    }

    // linetracker
    public static void RequestLinetracker(int index)
    {
        SendCommand((byte)Commands.RoboCommand.LINETRACKER_REQUEST, new byte[] { (byte)index });
    }

    // accelerometer
    public static void RequestAccelerometer(int index)
    {
        SendCommand((byte)Commands.RoboCommand.ACCELERATION_REQUEST, new byte[] { (byte)index });
    }

    // module update
    public static void ModuleUpdate(int address, int type)
    {
        // Address and type are each truncated to one byte.
        var data = new byte[2];
        data[0] = (byte)address;
        data[1] = (byte)type;
        SendCommand((byte)Commands.RoboCommand.MODULE_UPDATE, data);
    }

    /// <summary>
    /// Speed is signed, and the byte cast keeps its two's-complement bits, so -100 is sent as 0x9C.
    /// </summary>
    public static void SetMotor(int index, sbyte speed)
    {
        var message = new byte[2];
        message[0] = (byte)index;
        message[1] = (byte)speed;
        SendCommand((byte)Commands.RoboCommand.SET_MOTOR, message);
    }

    /// <summary>
    /// Angle goes out the same way as SetMotor's speed, so -90 becomes 0xA6.
    /// </summary>
    public static void SetServo(int index, sbyte angle)
    {
        var message = new byte[2];
        message[0] = (byte)index;
        message[1] = (byte)angle;
        SendCommand((byte)Commands.RoboCommand.SET_SERVO, message);
    }

    /// <summary>
    /// The body is the first 8 bytes of matrix followed by the index. matrix must hold at least 8
    /// bytes or Array.Copy throws.
    /// </summary>
    public static void SetMatrix(byte[] matrix, int index)
    {
        var message = new byte[9];
        Array.Copy(matrix, message, 8);
        message[8] = (byte)index;
        SendCommand((byte)Commands.RoboCommand.SET_MATRIX, message);
    }

    /// <summary>
    /// color fills bytes 2-4, so it holds at most 3 bytes. Fewer leaves zeros, and more makes
    /// CopyTo throw.
    /// </summary>
    public static void SetLed(int index, byte mode, byte[] color)
    {
        var message = new byte[5];
        message[0] = (byte)index;
        message[1] = mode;
        color.CopyTo(message, 2);
        SendCommand((byte)Commands.RoboCommand.SET_LED, message);
    }

    public static void PlaySound(int index)
    {
        byte[] data = new byte[1];
        data[0] = (byte)index;
        SendCommand((byte)Commands.RoboCommand.SOUND, data);
    }

    public static void PlayIr(int index)
    {
        byte[] data = new byte[1];
        data[0] = (byte)index;
        SendCommand((byte)Commands.RoboCommand.IR, data);
    }

    /// <summary>
    /// These Robo 1.1 frames put 16-bit values high byte first, so speed 300 goes out as 01 2C.
    /// Values outside 0-65535 keep only their low 16 bits.
    /// </summary>
    public static void Robo_1_1_SetMotor(int id, int index, int speed, int wheel, int distance)
    {
        var data = new byte[8];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)(speed >> 8);
        data[3] = (byte)speed;
        data[4] = (byte)(wheel >> 8);
        data[5] = (byte)wheel;
        data[6] = (byte)(distance >> 8);
        data[7] = (byte)distance;
        SendCommand((byte)Commands.Robo_1_1_Command.MOTOR, data);
    }

    /// <summary>
    /// Uses the same high-byte-first 16-bit layout as Robo_1_1_SetMotor, with a reverse byte
    /// inserted after index.
    /// </summary>
    public static void Robo_1_1_SetDrive(int id, int index, int reverse, int speed, int wheel, int distance)
    {
        var data = new byte[9];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)reverse;
        data[3] = (byte)(speed >> 8);
        data[4] = (byte)speed;
        data[5] = (byte)(wheel >> 8);
        data[6] = (byte)wheel;
        data[7] = (byte)(distance >> 8);
        data[8] = (byte)distance;
        SendCommand((byte)Commands.Robo_1_1_Command.DRIVE, data);
    }

    public static void Robo_1_1_SetServo(int id, int index, int angle)
    {
        // Angle is sent as 16 bits, high byte first, so 180 becomes 00 B4.
        var data = new byte[4];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)(angle >> 8);
        data[3] = (byte)angle;
        SendCommand((byte)Commands.Robo_1_1_Command.SERVO, data);
    }

    public static void Robo_1_1_SetLed(int id, int index, byte red, byte green, byte blue, int time, int blink)
    {
        // The colour is three raw bytes. time is 16 bits high byte first, and blink is one byte.
        var data = new byte[8];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = red;
        data[3] = green;
        data[4] = blue;
        data[5] = (byte)(time >> 8);
        data[6] = (byte)time;
        data[7] = (byte)blink;
        SendCommand((byte)Commands.Robo_1_1_Command.LED, data);
    }

    public static void Robo_1_1_SetLedScreen(int id, int index, byte[] rows, int time)
    {
        // rows supplies 8 bytes at offsets 2-9 and must hold at least 8. time follows, high byte
        // first.
        var data = new byte[12];
        data[0] = (byte)id;
        data[1] = (byte)index;
        Array.Copy(rows, 0, data, 2, 8);
        data[10] = (byte)(time >> 8);
        data[11] = (byte)time;
        SendCommand((byte)Commands.Robo_1_1_Command.LED_SCREEN, data);
    }

    public static void Robo_1_1_PlaySound(int id, int sound)
    {
        var data = new byte[2];
        data[0] = (byte)id;
        data[1] = (byte)sound;
        SendCommand((byte)Commands.Robo_1_1_Command.SOUND, data);
    }

	public static void Robo_1_1_PlayRecordedSound(int id, int sound)
	{
		var data = new byte [2];
		data [0] = (byte)id;
        data[1] = (byte)sound;
		SendCommand ((byte)Commands.Robo_1_1_Command.RECORDED_SOUND, data);
	}

    /// <summary>
    /// Sends at most the first 11 text bytes, but byte 5 holds text.Length rather than the
    /// truncated count. For 20 bytes of text the body is 6 + 11 = 17 bytes with byte 5 set to 20.
    /// Bytes past the eleventh go out through Robo_1_1_SetLedScreenText2.
    /// </summary>
    public static void Robo_1_1_SetLedScreenText1(int id, int index, int orientation, int repeat, int rate, byte[] text)
    {
        var length = text.Length > 11 ? 11 : text.Length;
        var data = new byte[6 + length];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)orientation;
        data[3] = (byte)repeat;
        data[4] = (byte)rate;
        data[5] = (byte)text.Length;
        Array.Copy(text, 0, data, 6, length);
        SendCommand((byte)Commands.Robo_1_1_Command.LED_SCREEN_TEXT1, data);
    }

    /// <summary>
    /// Sends only the bytes from index 11 on, the part Text1 leaves out. For 20 bytes of text the
    /// body is the last 9. A text of 11 bytes or fewer sends nothing.
    /// </summary>
    public static void Robo_1_1_SetLedScreenText2(byte[] text)
    {
        if (text.Length <= 11)
            return;

        var data = new byte[text.Length - 11];
        Array.Copy(text, 11, data, 0, text.Length - 11);
        SendCommand((byte)Commands.Robo_1_1_Command.LED_SCREEN_TEXT2, data);
    }

    public static void Robo_1_1_SetLinetracker(int id, int index, int motors, int directions, int speed, int kp, int kd)
    {
        // motors, directions and speed are one byte each. kp and kd are 16 bits, high byte first.
        var data = new byte[9];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)motors;
        data[3] = (byte)directions;
        data[4] = (byte)speed;
        data[5] = (byte)(kp >> 8);
        data[6] = (byte)kp;
        data[7] = (byte)(kd >> 8);
        data[8] = (byte)kd;
        SendCommand((byte)Commands.Robo_1_1_Command.LINETRACKER, data);
    }

    public static void Robo_1_1_SetProximityTrigger(int id, int index, int condition, int value)
    {
        // value is truncated to one byte here, so 300 is sent as 44.
        var data = new byte[4];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)condition;
        data[3] = (byte)value;
        SendCommand((byte)Commands.Robo_1_1_Command.T_PROXIMITY, data);
    }

    public static void Robo_1_1_SetButtonTrigger(int id, int index, int condition)
    {
        var data = new byte[3];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)condition;
        SendCommand((byte)Commands.Robo_1_1_Command.T_BUTTON, data);
    }

    public static void Robo_1_1_SetLightTrigger(int id, int index, int condition, int value)
    {
        // This 16-bit value goes low byte first, unlike the other Robo 1.1 frames, so 300 becomes
        // 2C 01.
        var data = new byte[5];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)condition;
        data[3] = (byte)value;
        data[4] = (byte)(value >> 8);
        SendCommand((byte)Commands.Robo_1_1_Command.T_LIGHT, data);
    }

    public static void Robo_1_1_SetMotionTrigger(int id, int index, int motion)
    {
        var data = new byte[3];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)motion;
        SendCommand((byte)Commands.Robo_1_1_Command.T_MOTION, data);
    }

    public static void Robo_1_1_SetSoundTrigger(int id, int index, int condition, int value)
    {
        // The sound trigger value is truncated to one byte, like the proximity trigger's.
        var data = new byte[4];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)condition;
        data[3] = (byte)value;
        SendCommand((byte)Commands.Robo_1_1_Command.T_SOUND, data);
    }

    public static void Robo_1_1_SetLinetrackerTrigger(int id, int index, int condition)
    {
        var data = new byte[3];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)condition;
        SendCommand((byte)Commands.Robo_1_1_Command.T_LINETRACKER, data);
    }

    public static void Robo_1_1_SetAccelerometerTrigger(int id, int index, int pickUp)
    {
        var data = new byte[3];
        data[0] = (byte)id;
        data[1] = (byte)index;
        data[2] = (byte)pickUp;
        SendCommand((byte)Commands.Robo_1_1_Command.T_ACCELEROMETER, data);
    }
}
