// Stand-in for the Unity engine: AudioClip and Microphone, a device that records in simulated time.
// Setting (environment variable):
//   ROBO_MIC_WAV   a 16-bit PCM WAV file whose samples the microphone "hears" (first channel, resampled
//                  to the recording rate, cut or padded with silence); unset: silence.
using System;
using System.IO;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		readonly float[] data;

		internal AudioClip(float[] data, int channels)
		{
			this.data = data;
			this.channels = channels;
		}

		public int samples { get { return data.Length / channels; } }

		public int channels { get; private set; }

		// Copies from offsetSamples on, wrapping around at the end of the clip as Unity does.
		public bool GetData(float[] buffer, int offsetSamples)
		{
			if (data.Length == 0)
				return false;
			for (int i = 0; i < buffer.Length; i++)
				buffer[i] = data[(offsetSamples * channels + i) % data.Length];
			return true;
		}
	}

	// One device (the name is ignored). A recording is filled at Start; its position follows Time.time.
	public static class Microphone
	{
		static AudioClip clip;
		static float startTime;
		static int rate;
		static bool recording;

		static Microphone()
		{
			Engine.Resetting += () =>
			{
				clip = null;
				recording = false;
			};
		}

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			clip = new AudioClip(ReadWav(lengthSec * frequency, frequency), 1);
			startTime = Time.time;
			rate = frequency;
			recording = true;
			return clip;
		}

		// Samples recorded since Start, up to the clip's length.
		static int Elapsed()
		{
			return (int)Math.Min((long)clip.samples, (long)((Time.time - startTime) * rate));
		}

		// Recording until End, or until the frame after the one in which the clip filled up (the device
		// notices one frame late, so a WaitForSeconds of the clip's length still finds it recording).
		public static bool IsRecording(string deviceName)
		{
			return recording && Time.time - Time.deltaTime - startTime < (float)clip.samples / rate;
		}

		public static void End(string deviceName)
		{
			recording = false;
		}

		public static int GetPosition(string deviceName)
		{
			return recording ? Elapsed() : 0;
		}

		// The WAV's samples as floats, length samples at the given rate; silence without a file.
		static float[] ReadWav(int length, int frequency)
		{
			float[] result = new float[length];
			string path = Environment.GetEnvironmentVariable("ROBO_MIC_WAV");
			if (string.IsNullOrEmpty(path))
				return result;
			byte[] wav = File.ReadAllBytes(path);
			int channels = 1, sourceRate = frequency, at = 12;
			while (at + 8 <= wav.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(wav, at, 4);
				int size = BitConverter.ToInt32(wav, at + 4);
				if (id == "fmt ")
				{
					channels = BitConverter.ToInt16(wav, at + 10);
					sourceRate = BitConverter.ToInt32(wav, at + 12);
				}
				else if (id == "data")
				{
					int count = Math.Min(size, wav.Length - at - 8) / (2 * channels);
					for (int i = 0; i < length; i++)
					{
						long source = (long)i * sourceRate / frequency;
						if (source >= count)
							break;
						result[i] = BitConverter.ToInt16(wav, at + 8 + (int)source * 2 * channels) / 32768f;
					}
					break;
				}
				at += 8 + size + (size & 1);
			}
			return result;
		}
	}
}
