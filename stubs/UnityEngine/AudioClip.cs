// Stand-in for Unity's UnityEngine.AudioClip and AudioType: sound data known by its length (WAV header, or MP3 frames via NLayer); nothing is played.
using System;
using System.IO;
using System.Text;
using NLayer;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

	public sealed class AudioClip : Object
	{
		public float length { get; private set; }
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public bool isReadyToPlay { get { return true; } }

		/// <summary>A silent clip of the given size, as Unity's AudioClip.Create makes.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.Set(lengthSamples, channels, frequency);
			return clip;
		}

		/// <summary>Loads a .wav or .mp3 file (for Resources.Load); null when it is missing.</summary>
		internal static AudioClip FromFile(string path)
		{
			return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileNameWithoutExtension(path)) : null;
		}

		/// <summary>Reads the length from the data itself: RIFF/WAVE header, otherwise MPEG audio; unknown data gives an empty clip.</summary>
		internal static AudioClip FromBytes(byte[] bytes, string name)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			try
			{
				if (bytes.Length >= 12 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" && Encoding.ASCII.GetString(bytes, 8, 4) == "WAVE")
					clip.ReadWav(bytes);
				else if (bytes.Length > 4)
					clip.ReadMp3(bytes);
			}
			catch (Exception e)
			{
				Debug.LogWarning("AudioClip " + name + ": unreadable audio data (" + e.Message + ")");
			}
			return clip;
		}

		void Set(int sampleCount, int channelCount, int rate)
		{
			samples = sampleCount;
			channels = channelCount;
			frequency = rate;
			length = rate > 0 ? (float)sampleCount / rate : 0f;
		}

		void ReadWav(byte[] b)
		{
			int ch = 1, rate = 0, bits = 16, pos = 12;
			while (pos + 8 <= b.Length)
			{
				string id = Encoding.ASCII.GetString(b, pos, 4);
				int size = BitConverter.ToInt32(b, pos + 4);
				if (id == "fmt ")
				{
					ch = BitConverter.ToInt16(b, pos + 10);
					rate = BitConverter.ToInt32(b, pos + 12);
					bits = BitConverter.ToInt16(b, pos + 22);
				}
				else if (id == "data")
				{
					size = Math.Min(size, b.Length - pos - 8);
					Set(size / Math.Max(1, ch * bits / 8), ch, rate);
					return;
				}
				pos += 8 + size + (size & 1);
			}
		}

		void ReadMp3(byte[] b)
		{
			using (MpegFile mp3 = new MpegFile(new MemoryStream(b)))
			{
				Set((int)Math.Round(mp3.Duration.TotalSeconds * mp3.SampleRate), mp3.Channels, mp3.SampleRate);
			}
		}
	}
}
