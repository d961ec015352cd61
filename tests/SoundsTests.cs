/*
 * Exercises recording into a user sound slot, the robot's sound and IR lists, the live screen's
 * play buttons, and FileTransfer's queueing. Hear writes a WAV file and points ROBO_MIC_WAV at it
 * for the microphone to read. Workspace connects the robot and opens the workspace's Sounds group,
 * and OpenBlock and Record then work a block's popup. Results are read from what the robot
 * received: transfer frames, stored files and played sounds, compared with
 * RoboPlugin.CompressAudio of the expected samples.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>J13 (record a sound into a slot) and J14 (the robot's sounds and IR codes), and FileTransfer's rules.</summary>
	public class SoundsTests
	{
		/// <summary>
		/// Sample rate in Hz. Rate / 4 = 2000 samples gives the 0.25 s of silence on each side.
		/// </summary>
		const int Rate = 8000;

		/// <summary>
		/// Makes the microphone hear a 16-bit mono WAV at 8 kHz: the sound with 0.25 s of silence before and
		/// after. Returns the sound's samples as the microphone reads them.
		/// </summary>
		static float[] Hear(params short[] sound)
		{
			string path = Path.Combine(Path.GetTempPath(), "robo-tests", Guid.NewGuid().ToString("N") + ".wav");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			short[] samples = new short[Rate / 4].Concat(sound).Concat(new short[Rate / 4]).ToArray();
			using (var w = new BinaryWriter(File.Create(path)))
			{
				// Standard 44-byte PCM WAV header. The RIFF size is 36 plus the data bytes. A
				// 16-byte fmt chunk follows, giving format 1 (PCM), one channel, 8000 Hz, 16000
				// bytes per second, 2-byte frames and 16 bits per sample.
				w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt ".ToCharArray());
				w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
				w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
				foreach (short s in samples) w.Write(s);
			}
			Environment.SetEnvironmentVariable("ROBO_MIC_WAV", path);
			// Only the sound itself is returned, scaled by 1/32768, so 16384 becomes 0.5.
			return sound.Select(s => s / 32768f).ToArray();
		}

		/// <summary>The workspace with the robot connected (its state set first), and the dock's Sounds group open.</summary>
		static Rig Workspace(System.Action<Robot> set = null)
		{
			var rig = new Rig("Rex");
			// The robot's state is set before the scene loads and connects, so the connection sees
			// it from the start.
			set?.Invoke(rig.Robot);
			rig.Load("my_robot");
			rig.Connect();
			rig.Load("workspace");
			Engine.Run(0.5f);
			Tap("Sounds");
			Engine.Run(0.5f);
			return rig;
		}

		/// <summary>Drags a dock item into the workspace (none: the block is there) and taps the block: its settings popup opens.</summary>
		static void OpenBlock<T>(string item) where T : Action
		{
			if (item != null) Pointer.Drag(Rig.Named(item), null, new Vector3(0, 200, 0));
			Engine.Run(0.5f);
			Pointer.Tap(Rig.Find<T>().gameObject);
			Engine.Run(0.5f);
		}

		static void Tap(string name) { Assert.True(Pointer.Tap(Rig.Named(name)), name); Engine.Frame(); }

		/// <summary>Selects the slot, records for a second, stops; waits until the slot shows full.</summary>
		static void Record(string slot)
		{
			var button = Rig.Named(slot).GetComponent<RecordButton>();
			Tap(slot);
			Tap(slot);
			Engine.Run(1);
			Tap(slot);
			// The label shows the slot number plus one, so Slot2 reads "3" once full.
			Rig.Until(() => button.text.text == (button.number + 1).ToString() && button.background.sprite == button.full);
		}

		[Fact]
		public void RecordsASoundIntoASlotAndPlaysAndDeletesIt()
		{
			// A square wave whose sign flips every 10 samples. That is a 20-sample period, or 400
			// Hz at 8000 Hz, lasting 2000 samples (0.25 s).
			float[] tone = Hear(Enumerable.Range(0, 2000).Select(i => (short)(i / 10 % 2 == 0 ? 16384 : -16384)).ToArray());
			var rig = Workspace();
			OpenBlock<UserSoundAction>("UserSound");
			Record("Slot2");

			byte[] file = RoboPlugin.CompressAudio(tone);
			byte[] start = rig.Robot.Received(Commands.RoboGui.FILE_TRANSFER_START).Single();
			// The start frame carries the file length as a 4-byte int in BitConverter's byte
			// order, then the ASCII name, which therefore starts at byte 4.
			Assert.Equal(file.Length, BitConverter.ToInt32(start, 0));
			Assert.Equal("2.ogg", System.Text.Encoding.ASCII.GetString(start, 4, start.Length - 4));
			var chunks = rig.Robot.Received(Commands.RoboGui.FILE_TRANSFER_CHUNK);
			Assert.All(chunks, c => Assert.True(c.Length <= 255));
			Assert.Equal(file, rig.Robot.Files["2.ogg"]);

			// Opened again, the block shows the slot full: a tap plays it.
			Tap("ClosePopup");
			OpenBlock<UserSoundAction>(null);
			Tap("Slot2");
			Rig.Until(() => rig.Robot.Played.Contains("user sound 2"));
			Tap("DeleteSlot2");
			Assert.Equal(new byte[] { 2 }, rig.Robot.Received(Commands.RoboCommand.DELETE_SOUND).Single());
			Environment.SetEnvironmentVariable("ROBO_MIC_WAV", null);
		}

		[Fact]
		public void RecordingTrimsOnlyTheSilenceAtTheEnds()
		{
			var rig = Workspace();
			OpenBlock<UserSoundAction>("UserSound");
			// With ROBO_MIC_WAV cleared, Slot0's recording is expected to store an empty file,
			// with zero in its start frame's length bytes.
			Environment.SetEnvironmentVariable("ROBO_MIC_WAV", null);
			Record("Slot0");
			Hear(16384);
			Record("Slot1");
			// The quiet samples of 300 between two loud ends must survive: the whole sequence, not
			// just its ends, is expected in 3.ogg.
			float[] heard = Hear(new short[] { 16384 }.Concat(Enumerable.Repeat((short)300, 10)).Concat(new short[] { -16384 }).ToArray());
			Record("Slot3");

			Assert.Equal(new byte[4], rig.Robot.Received(Commands.RoboGui.FILE_TRANSFER_START)[0].Take(4));
			Assert.Empty(rig.Robot.Files["0.ogg"]);
			Assert.Empty(rig.Robot.Files["1.ogg"]);
			Assert.Equal(RoboPlugin.CompressAudio(heard), rig.Robot.Files["3.ogg"]);
			Environment.SetEnvironmentVariable("ROBO_MIC_WAV", null);
		}

		[Fact]
		public void FileTransferSendsOneFileAtATimeInConfirmedChunks()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			var finished = new List<string>();
			FileTransfer.TransferFinishedEventHandler done = finished.Add;
			FileTransfer.TransferFinishedEvent += done;
			byte[] a = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray(), b = new byte[10];
			int before = rig.Robot.Frames.Count;

			FileTransfer.Send("a.bin", a);
			FileTransfer.Send("b.bin", b);
			// Before the engine runs, only one chunk has gone out for both Sends, so the rest of
			// a.bin and all of b.bin wait.
			Assert.Single(rig.Robot.Received(Commands.RoboGui.FILE_TRANSFER_CHUNK));
			Rig.Until(() => finished.Count == 2);

			var frames = rig.Robot.Frames.Skip(before).Where(f => f.Command == (byte)Commands.RoboGui.FILE_TRANSFER_START || f.Command == (byte)Commands.RoboGui.FILE_TRANSFER_CHUNK).ToList();
			// Each start frame is 4 length bytes plus a 5-character name, giving 9. The 600 bytes
			// of a.bin go as 255 + 255 + 90, and the 10 bytes of b.bin go as one chunk.
			Assert.Equal(new[] { 9, 255, 255, 90, 9, 10 }, frames.Select(f => f.Body.Length));
			Assert.Equal(new[] { "a.bin", "b.bin" }, finished);
			Assert.Equal(a, rig.Robot.Files["a.bin"]);

			// A drop ends the transfer as finished; after reconnecting the next file goes whole.
			FileTransfer.Send("c.bin", a);
			rig.Robot.Drop();
			Rig.Until(() => finished.Contains("c.bin"));
			int handshakes = rig.Robot.Received(Commands.RoboCommand.CONFIG_REQUEST).Count;
			rig.Robot.ComeBack();
			Rig.Until(() => rig.Robot.Received(Commands.RoboCommand.CONFIG_REQUEST).Count > handshakes);
			FileTransfer.Send("d.bin", b);
			Rig.Until(() => finished.Contains("d.bin"));
			FileTransfer.TransferFinishedEvent -= done;
			// c.bin was cut off by the drop; it is reported finished but never stored.
			Assert.False(rig.Robot.Files.ContainsKey("c.bin"));
			Assert.Equal(b, rig.Robot.Files["d.bin"]);
		}

		[Fact]
		public void ListsTheRobotsSoundsAndIrCodesPlaysAndDeletes()
		{
			var rig = Workspace(r => { r.Sounds = new byte[] { 0x05, 0x02 }; r.Irs = new byte[] { 0x06 }; });
			string Shown(string list) => string.Join(",", Rig.Named(list).GetComponentsInChildren<ObjectCreator>().Select(c => c.name));
			Assert.Equal("Sound1,Sound3,Sound10", Shown("SoundList"));
			Assert.Equal("Ir2,Ir3", Shown("IrList"));

			Assert.True(Pointer.Drag(Rig.Named("Sound3"), Rig.Find<DeleteAreaCode>().gameObject));
			Assert.Equal(new byte[] { 3 }, rig.Robot.Received(Commands.RoboCommand.DELETE_SOUND).Single());
			Assert.True(Pointer.Drag(Rig.Named("Ir3"), Rig.Find<DeleteAreaCode>().gameObject));
			Assert.Equal(new byte[] { 3 }, rig.Robot.Received(Commands.RoboCommand.DELETE_IR).Single());
			RoboInterface.RequestIrs();
			// The IR list is requested again from the robot before checking that Ir3 has gone.
			Rig.Until(() => Shown("IrList") == "Ir2");

			OpenBlock<SoundAction>("Sound10");
			Tap("PreviewSound");
			Rig.Until(() => rig.Robot.Played.Contains("sound 10"));

			Selectable record = Rig.Named("RecordIr").GetComponent<Selectable>();
			Tap("RecordIr");
			Assert.False(record.interactable);
			// The record button is disabled right after the tap and becomes usable again once the
			// IR recording is over.
			Rig.Until(() => record.interactable);
			Assert.Single(rig.Robot.Received(Commands.RoboCommand.IR_RECORD));
		}

		[Fact]
		public void LiveButtonsPlayTheirSoundOrIrCode()
		{
			var rig = new Rig("Rex");
			rig.Load("my_robot");
			rig.Connect();
			rig.Load("live");
			Engine.Run(0.5f);
			var live = Example.LiveScene.Current;
			Pointer.Drag(Rig.Named("AddSoundButton3"), live.grid.gameObject, live.Cell(0, 0));
			Pointer.Drag(Rig.Named("AddIrButton2"), live.grid.gameObject, live.Cell(2, 0));
			Engine.Run(0.5f);
			Tap("Start");

			foreach (PlaySound button in UnityEngine.Object.FindObjectsOfType<PlaySound>()) Pointer.Tap(button.gameObject);
			Rig.Until(() => rig.Robot.Played.Count == 2);
			// FindObjectsOfType gives no set order, so the played names are sorted before
			// comparing.
			Assert.Equal(new[] { "ir 2", "sound 3" }, rig.Robot.Played.OrderBy(p => p));
		}
	}
}
