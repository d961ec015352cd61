// Stand-in for the robot (a device, plain: it lets the project's code run): its sounds, user sounds and IR codes, the files sent to it, and what it played.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public partial class Robot
{
	private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
	private readonly List<string> played = new List<string>();
	private string fileName;
	private int fileLength;
	private List<byte> fileData;

	/// <summary>Its sounds, one bit each (sound n, 1-based, is bit n - 1). Default: 10 sounds.</summary>
	public byte[] Sounds { get; set; }

	/// <summary>Its user-sound slots, one bit each (slot n is bit n, from the file "n.ogg"). Default: none.</summary>
	public byte[] UserSounds { get; set; }

	/// <summary>Its IR codes, one bit each (code n, 1-based, is bit n - 1). Default: none.</summary>
	public byte[] Irs { get; set; }

	/// <summary>
	/// The files received complete, by name.
	/// </summary>
	public IDictionary<string, byte[]> Files
	{
		get { lock (sync) return new Dictionary<string, byte[]>(files); }
	}

	/// <summary>
	/// What it played, in order: "sound n", "ir n" or "user sound n", as numbered in the frame.
	/// </summary>
	public IList<string> Played
	{
		get { lock (sync) return played.ToList(); }
	}

	[Feature]
	private void SetUpSounds()
	{
		Sounds = new byte[] { 255, 3 };
		UserSounds = new byte[] { 0 };
		Irs = new byte[] { 0 };
		files.Clear();
		played.Clear();
		fileName = null;
		fileData = null;

		On(Commands.RoboCommand.SOUNDS_REQUEST, body => Send(Commands.RoboCommand.SOUNDS, (byte[])Sounds.Clone()));
		On(Commands.RoboCommand.USERSOUNDS_REQUEST, body => Send(Commands.RoboCommand.USERSOUNDS, (byte[])UserSounds.Clone()));
		On(Commands.RoboCommand.IRS_REQUEST, body => Send(Commands.RoboCommand.IRS, (byte[])Irs.Clone()));

		On(Commands.RoboCommand.SOUND, body => Play("sound " + body[0]));
		On(Commands.RoboCommand.IR, body => Play("ir " + body[0]));
		On(Commands.RoboCommand.PLAY_USERSOUND, body => Play("user sound " + body[0]));

		// The app sends DELETE_SOUND n for the listed sound n (SoundsContainer) and for user slot n
		// (RecordButton; RoboInterface.DeleteSound clears bit n of its copy): both bits are cleared.
		On(Commands.RoboCommand.DELETE_SOUND, body =>
		{
			SetBit(Sounds, body[0] - 1, false);
			SetBit(UserSounds, body[0], false);
		});
		On(Commands.RoboCommand.DELETE_IR, body => SetBit(Irs, body[0] - 1, false));

		// A second later (the user points a remote at it) a new IR code goes into the first free bit,
		// then IR_RECORDED.
		On(Commands.RoboCommand.IR_RECORD, body => After(1, () =>
		{
			int free = Enumerable.Range(0, Irs.Length * 8).FirstOrDefault(i => !GetBit(Irs, i), -1);
			if (free >= 0)
			{
				SetBit(Irs, free, true);
			}
			Send(Commands.RoboCommand.IR_RECORDED);
		}));

		// [32-bit length, little-endian][name]: a new file, which takes the chunks until it holds that length.
		On(Commands.RoboGui.FILE_TRANSFER_START, body =>
		{
			fileLength = BitConverter.ToInt32(body, 0);
			fileName = Encoding.ASCII.GetString(body, 4, body.Length - 4);
			fileData = new List<byte>();
		});
		On(Commands.RoboGui.FILE_TRANSFER_CHUNK, body =>
		{
			if (fileData == null)
			{
				return;
			}
			fileData.AddRange(body);
			if (fileData.Count >= fileLength)
			{
				files[fileName] = fileData.ToArray();
				Debug.Log("Robot: received file " + fileName + " (" + fileData.Count + " bytes)");
				// A complete "n.ogg" fills user slot n.
				Match slot = Regex.Match(fileName, @"^(\d+)\.ogg$");
				if (slot.Success)
				{
					SetBit(UserSounds, int.Parse(slot.Groups[1].Value), true);
				}
				fileName = null;
				fileData = null;
			}
		});
	}

	private void Play(string what)
	{
		played.Add(what);
		Debug.Log("Robot: plays " + what);
	}

	private static bool GetBit(byte[] mask, int bit)
	{
		return bit >= 0 && bit / 8 < mask.Length && (mask[bit / 8] & (1 << (bit % 8))) != 0;
	}

	private static void SetBit(byte[] mask, int bit, bool value)
	{
		if (bit < 0 || bit / 8 >= mask.Length)
		{
			return;
		}
		if (value)
		{
			mask[bit / 8] |= (byte)(1 << (bit % 8));
		}
		else
		{
			mask[bit / 8] &= (byte)~(1 << (bit % 8));
		}
	}
}
