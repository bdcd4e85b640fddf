// Stand-in for the Unity engine (UnityEngine): keyframed curves (AnimationCurve, Keyframe).
using System;

namespace UnityEngine
{
	/// A key on a curve. Tangents are optional: a segment whose two ends both have tangents is a
	/// Hermite curve, any other segment is a straight line between its keys.
	public struct Keyframe
	{
		float? _InTangent, _OutTangent;

		public Keyframe(float time, float value) { this.time = time; this.value = value; _InTangent = _OutTangent = null; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; _InTangent = inTangent; _OutTangent = outTangent; }

		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get { return _InTangent ?? 0f; } set { _InTangent = value; } }
		public float outTangent { get { return _OutTangent ?? 0f; } set { _OutTangent = value; } }
		internal bool HasInTangent => _InTangent.HasValue;
		internal bool HasOutTangent => _OutTangent.HasValue;
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] _Keys;

		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		/// Keys sorted by time.
		public Keyframe[] keys
		{
			get { return (Keyframe[])_Keys.Clone(); }
			set { _Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(_Keys, (a, b) => a.time.CompareTo(b.time)); }
		}
		public int length => _Keys.Length;
		public Keyframe this[int index] => _Keys[index];

		/// Value at a time; before the first key or after the last, the end key's value. Empty curve: 0.
		public float Evaluate(float time)
		{
			int n = _Keys.Length;
			if (n == 0) return 0f;
			if (time <= _Keys[0].time) return _Keys[0].value;
			if (time >= _Keys[n - 1].time) return _Keys[n - 1].value;
			int i = 1;
			while (_Keys[i].time < time) i++;
			Keyframe a = _Keys[i - 1], b = _Keys[i];
			float dt = b.time - a.time;
			if (dt <= 0f) return b.value;
			float t = (time - a.time) / dt;
			if (!a.HasOutTangent || !b.HasInTangent) return a.value + (b.value - a.value) * t;
			float t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
				+ (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
		}
	}
}
