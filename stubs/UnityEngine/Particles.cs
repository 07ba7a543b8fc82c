// Stand-in for Unity's ParticleEmitter (legacy) and ParticleSystem: no particles are made, so waits on them end at once.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit;
		public bool enabled = true;
		public int particleCount { get { return 0; } }
		public void Emit() { }
		public void Emit(int count) { }
		public void ClearParticles() { }
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public bool loop;
		public int particleCount { get { return 0; } }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}
}
