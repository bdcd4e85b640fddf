// Stand-in for the Unity engine (UnityEngine): the global random number source (seedable).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _Source = new System.Random();

		/// Restarts the sequence, so a test can make runs repeat.
		public static void InitState(int inSeed) { _Source = new System.Random(inSeed); }

		/// In [0, 1].
		public static float value => (float)(_Source.Next(0x1000001) / (double)0x1000000);

		/// Float range: min and max both included.
		public static float Range(float min, float max) => min + (max - min) * value;

		/// Int range: max excluded; returns min when max <= min.
		public static int Range(int min, int max) => max <= min ? min : min + _Source.Next(max - min);
	}
}
