// Stand-in for the Unity engine (UnityEngine): device information (SystemInfo), quality level
// (QualitySettings), stack traces as text (StackTraceUtility) and layer names (LayerMask).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		/// This machine: its name and processor architecture.
		public static string deviceModel => Environment.MachineName + " (" + RuntimeInformation.OSArchitecture + ")";
		public static string operatingSystem => RuntimeInformation.OSDescription;
		public static int processorCount => Environment.ProcessorCount;
	}

	public static class QualitySettings
	{
		/// Nothing is rendered, so the level changes nothing.
		public static void SetQualityLevel(int index) { }
	}

	public static class StackTraceUtility
	{
		/// The caller's stack, one frame a line.
		public static string ExtractStackTrace() => new System.Diagnostics.StackTrace(1, true).ToString();
	}

	public struct LayerMask
	{
		/// Unity's built-in layers and the game's own, each with a fixed number.
		static readonly Dictionary<string, int> _Layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
			{ "NGUI", 8 }, { "InGameClickable", 9 }, { "UnbornRandomizer", 10 }, { "OffscreenItem0", 11 } };

		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int bits) => new LayerMask { value = bits };

		/// The layer's number, or -1 for a name that is not a layer.
		public static int NameToLayer(string layerName) => layerName != null && _Layers.TryGetValue(layerName, out int l) ? l : -1;
	}
}
