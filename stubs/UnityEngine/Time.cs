// Stand-in for the Unity engine (UnityEngine): the clock. Simulated: each frame of EngineHost.Step moves it by
// EngineHost.FrameStep seconds (scaled by timeScale for the game clocks).
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>Scaled seconds since the start.</summary>
		public static float time { get; private set; }
		/// <summary>Scaled length of this frame.</summary>
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		/// <summary>Scaled seconds since the last non-additive level load.</summary>
		public static float timeSinceLevelLoad { get; private set; }
		/// <summary>Unscaled simulated seconds since the start.</summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }

		internal static void Reset()
		{
			time = deltaTime = timeSinceLevelLoad = realtimeSinceStartup = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
