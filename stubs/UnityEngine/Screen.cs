// Stand-in for the Unity engine (UnityEngine): the device screen, a fixed 640x960 portrait phone
// (the game lays its GUI out on a 640x960 reference).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 640;
		public static int height => 960;
	}
}
