// Stand-in for the Unity engine (UnityEngine): audio sources, the listener and clips. They keep their settings and play no sound.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioListener : Behaviour
	{
		/// <summary>Master volume, 0..1.</summary>
		public static float volume { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public float pitch { get; set; } = 1;
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }
		/// <summary>True from Play until Stop (no clip ever ends on its own here).</summary>
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}
