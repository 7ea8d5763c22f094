// Stand-in for the Spine runtime (Spine.AnimationState, TrackEntry, Skeleton) and spine-unity
// (Spine.Unity.SkeletonAnimation). Written from the game's calls (IntroSceneControllerScript.cs), which set, queue and
// clear animations on tracks and read nothing back. There is no skeleton data, so nothing is posed and no track is kept.
using System;
using UnityEngine;

namespace Spine
{
	public class TrackEntry
	{
	}

	public class AnimationState
	{
		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) { return new TrackEntry (); }

		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) { return new TrackEntry (); }

		public void ClearTrack (int trackIndex) { }

		public void ClearTracks () { }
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
