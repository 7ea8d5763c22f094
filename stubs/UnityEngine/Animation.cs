// Stand-in for Unity's Animator (UnityEngine). Written from the game's calls; there is no controller: any state name
// can be played, and each state's clip is 1 s long. Nothing is animated.
using System;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		public float playbackTime;

		[NonSerialized] string state;

		// Nothing is ever recorded (StartRecording is not used), so the recorder buffer is empty, as Unity reports it.
		public float recorderStartTime { get { return -1f; } }
		public float recorderStopTime { get { return -1f; } }

		public void Play (string stateName) { state = stateName; }

		/// <summary>A state keeps no time here, so the normalized time is not used.</summary>
		public void Play (string stateName, int layer, float normalizedTime) { state = stateName; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) {
			return new AnimatorStateInfo { length = state == null ? 0f : 1f };
		}
	}

	public struct AnimatorStateInfo
	{
		public float length;
	}
}
