// Stand-in for the Unity engine (UnityEngine): a particle system that keeps its play state and emits nothing.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float startDelay { get; set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>There are no particles to remove.</summary>
		public void Clear() { }
	}
}
