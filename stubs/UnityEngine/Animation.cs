// Stand-in for the Unity engine (UnityEngine): legacy Animation with its states and clips, and Animator. Nothing is
// posed; a playing state's time runs on with Time.time times its speed, so code that reads it sees it move.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class TrackedReference { }

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1;
	}

	/// <summary>Serializable only so that Instantiate gives a copied Animation its own states.</summary>
	[System.Serializable]
	public class AnimationState : TrackedReference
	{
		float _Time, _Stamp, _Speed = 1;
		bool _Enabled;

		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 1;

		public float time
		{
			get { return _Enabled ? _Time + (Time.time - _Stamp) * _Speed : _Time; }
			set { _Time = value; _Stamp = Time.time; }
		}

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}

		public float speed
		{
			get { return _Speed; }
			set { time = time; _Speed = value; }
		}

		public bool enabled
		{
			get { return _Enabled; }
			set { time = time; _Enabled = value; }
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> _States = new List<AnimationState>();
		AnimationClip _Clip;

		/// <summary>The default clip; a blank one until set, as a placeholder's animation would have.</summary>
		public AnimationClip clip
		{
			get { return _Clip ?? (_Clip = new AnimationClip()); }
			set { _Clip = value; }
		}

		/// <summary>
		/// The state of that name. Stand-in: a state for a name that has no clip is made on demand with length 1
		/// (there are no clips from art files), so the game's code can set its speed and time.
		/// </summary>
		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in _States) if (s.name == name) return s;
				AnimationState state = new AnimationState { name = name };
				_States.Add(state);
				return state;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { this[newName].clip = clip; }

		public AnimationClip GetClip(string name)
		{
			foreach (AnimationState s in _States) if (s.name == name) return s.clip;
			return null;
		}

		public bool Play() => Play(clip.name);

		/// <summary>Plays that state alone; a state that was not playing starts from 0.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			foreach (AnimationState s in _States) if (s != state) s.enabled = false;
			if (!state.enabled) { state.time = 0; state.enabled = true; }
			return true;
		}

		/// <summary>No blending: the state plays at once.</summary>
		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>No timeline to wait on: the queued state plays at once.</summary>
		public AnimationState CrossFadeQueued(string animation) { Play(animation); return this[animation]; }

		public void Stop()
		{
			foreach (AnimationState s in _States) { s.enabled = false; s.time = 0; }
		}

		/// <summary>Poses nothing.</summary>
		public void Sample() { }

		public IEnumerator GetEnumerator() => new List<AnimationState>(_States).GetEnumerator();
	}

	public struct AnimatorStateInfo
	{
		public int nameHash { get; set; }
		public float normalizedTime { get; set; }
		public float length { get; set; }
	}

	/// <summary>Keeps its parameters; it has no state machine, so it reports one empty state of length 1 at time 0.</summary>
	public class Animator : Behaviour
	{
		// A list (not a dictionary) so that Instantiate gives a copy its own parameters.
		readonly List<KeyValuePair<string, object>> _Parameters = new List<KeyValuePair<string, object>>();

		public Vector3 deltaPosition => Vector3.zero;

		public void SetInteger(string name, int value) { Set(name, value); }
		public void SetBool(string name, bool value) { Set(name, value); }

		void Set(string name, object value)
		{
			_Parameters.RemoveAll(p => p.Key == name);
			_Parameters.Add(new KeyValuePair<string, object>(name, value));
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = 1 };
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = 1 };
		public bool IsInTransition(int layerIndex) => false;

		/// <summary>A stable hash of the name (FNV-1a over its UTF-16 code units).</summary>
		public static int StringToHash(string name)
		{
			unchecked
			{
				uint h = 2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return (int)h;
			}
		}
	}
}
