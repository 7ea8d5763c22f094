// Stand-in for Unity's Animator (UnityEngine). Written from the game's calls; there is no controller: any state name
// can be played, and the state's time runs with Time.deltaTime * speed. Nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public float playbackTime;

		/// <summary>Stand-in addition: clip length in seconds per state name, set by the composition (default 1 s).</summary>
		public Dictionary<string, float> clipLengths = new Dictionary<string, float> ();

		[NonSerialized] string state;
		[NonSerialized] float stateTime;

		// Nothing is ever recorded (StartRecording is not used), so the recorder buffer is empty, as Unity reports it.
		public float recorderStartTime { get { return -1f; } }
		public float recorderStopTime { get { return -1f; } }

		/// <summary>Stand-in addition: the state last played, or null.</summary>
		public string currentStateName { get { return state; } }

		/// <summary>Stand-in addition: the current state's time in clip lengths (1 = one pass through the clip).</summary>
		public float normalizedTime { get { return state == null ? 0f : stateTime / ClipLength (state); } }

		float ClipLength (string stateName) {
			float length;
			return clipLengths.TryGetValue (stateName, out length) && length > 0f ? length : 1f;
		}

		public void Play (string stateName) { Play (stateName, -1, float.NegativeInfinity); }

		/// <summary>normalizedTime -Infinity keeps the time if the state is already playing, else starts it at 0.</summary>
		public void Play (string stateName, int layer, float normalizedTime) {
			if (float.IsNegativeInfinity (normalizedTime)) {
				if (stateName == state) { return; }
				normalizedTime = 0f;
			}
			state = stateName;
			stateTime = normalizedTime * ClipLength (stateName);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) {
			return new AnimatorStateInfo { length = state == null ? 0f : ClipLength (state), normalizedTime = normalizedTime };
		}

		void Update () {
			if (state != null) { stateTime += Time.deltaTime * speed; }
		}
	}

	public struct AnimatorStateInfo
	{
		public float length;
		public float normalizedTime;
	}
}
