// Stand-in for Unity's UnityEngine.AudioSource: plays a clip silently on the frame loop's clock (time, isPlaying).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip playing;
		bool paused, oneShot;

		public float pitch = 1f;
		public float panLevel = 1f;
		public bool loop;
		public float time;
		public bool isPlaying { get; private set; }

		/// <summary>A new clip stops the source, as in Unity.</summary>
		public AudioClip clip
		{
			get { return playing; }
			set
			{
				if (!ReferenceEquals(value, playing)) { isPlaying = paused = false; time = 0f; }
				playing = value;
			}
		}

		/// <summary>Starts the clip, or resumes it after Pause.</summary>
		public void Play()
		{
			if (!paused) time = 0f;
			paused = false;
			isPlaying = playing != null;
		}

		public void Play(ulong delay) { Play(); }
		public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }
		public void Stop() { isPlaying = paused = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		/// <summary>Plays the clip on a new object that is destroyed when the clip ends.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) return;
			GameObject go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource source = go.AddComponent<AudioSource>();
			source.oneShot = true;
			source.clip = clip;
			source.Play();
		}

		// Advances with the loop's clock (called by the frame loop like any Update).
		void Update()
		{
			if (!isPlaying) return;
			float len = playing == null ? 0f : playing.length;
			time += Time.deltaTime * pitch;
			if (time < len) return;
			if (loop && len > 0f)
			{
				time %= len;
				return;
			}
			Stop();
			if (oneShot) Destroy(gameObject);
		}
	}
}
