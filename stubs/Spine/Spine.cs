// Stand-in for the Spine runtime (Spine.AnimationState, TrackEntry, Animation, Skeleton) and spine-unity
// (Spine.Unity.SkeletonAnimation). Written from the game's calls (IntroSceneControllerScript.cs): the state keeps the
// current animation of each track and the ones queued after it. There is no skeleton data, so nothing is posed and
// queued animations do not advance on their own.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public string Name { get; private set; }
		public Animation (string name) { Name = name; }
	}

	public class TrackEntry
	{
		public int TrackIndex { get; internal set; }
		public Animation Animation { get; internal set; }
		public bool Loop { get; set; }
		public float Delay { get; set; }
		public TrackEntry Next { get; internal set; }
	}

	public class AnimationState
	{
		readonly List<TrackEntry> tracks = new List<TrackEntry> ();

		public TrackEntry GetCurrent (int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

		// Replaces the track's current animation and drops what was queued after it.
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			TrackEntry entry = NewEntry (trackIndex, animationName, loop, 0f);
			while (tracks.Count <= trackIndex) { tracks.Add (null); }
			tracks[trackIndex] = entry;
			return entry;
		}

		// Queues the animation after the track's last one; on an empty track it becomes the current one.
		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			TrackEntry last = GetCurrent (trackIndex);
			if (last == null) {
				TrackEntry current = SetAnimation (trackIndex, animationName, loop);
				current.Delay = delay;
				return current;
			}
			while (last.Next != null) { last = last.Next; }
			last.Next = NewEntry (trackIndex, animationName, loop, delay);
			return last.Next;
		}

		public void ClearTrack (int trackIndex) {
			if (trackIndex < tracks.Count) { tracks[trackIndex] = null; }
		}

		public void ClearTracks () { tracks.Clear (); }

		static TrackEntry NewEntry (int trackIndex, string animationName, bool loop, float delay) {
			return new TrackEntry { TrackIndex = trackIndex, Animation = new Animation (animationName), Loop = loop, Delay = delay };
		}
	}

	public class Skeleton
	{
		// Puts the bones and slots back in their setup pose: there is no skeleton data here, so nothing to change.
		public void SetToSetupPose () { }
	}
}

namespace Spine.Unity
{
	public class SkeletonAnimation : MonoBehaviour
	{
		// Made on first use; not copied by Instantiate, so each copy has its own.
		[NonSerialized] Spine.AnimationState animationState;
		[NonSerialized] Skeleton skeletonInstance;

		public Spine.AnimationState state { get { return animationState ?? (animationState = new Spine.AnimationState ()); } }
		public Skeleton skeleton { get { return skeletonInstance ?? (skeletonInstance = new Skeleton ()); } }
	}
}
