// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip). Written from the game's
// calls. There is no animation library data: a clip is made on first use of its name (1 frame at 30 fps, no events)
// unless the composition has put it in the library. A clip plays once, advanced by Time.deltaTime, raising
// AnimationEventTriggered on each frame it reaches that carries an event; the library's first clip is the default.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name;
	public float fps = 30f;
	public int frameCount = 1;
	public int[] eventFrames = new int[0];

	internal bool HasEvent (int frame) { return Array.IndexOf (eventFrames, frame) >= 0; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public List<tk2dSpriteAnimationClip> library = new List<tk2dSpriteAnimationClip> ();
	public bool playAutomatically;

	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip currentClip;
	int frame;
	float clipTime;
	bool playing;

	public bool Playing { get { return playing; } }

	tk2dSpriteAnimationClip DefaultClip {
		get { return library.Count > 0 ? library[0] : null; }
	}

	// The sprite this animator drives (Unity's RequireComponent adds one if missing).
	public tk2dBaseSprite Sprite {
		get { return GetComponent<tk2dBaseSprite> () ?? gameObject.AddComponent<tk2dSprite> (); }
	}

	tk2dSpriteAnimationClip GetClipByName (string clipName) {
		tk2dSpriteAnimationClip clip = library.Find (c => c.name == clipName);
		if (clip == null) {
			// An unknown name gets a new clip in this stub, where tk2d's lookup gives null.
			clip = new tk2dSpriteAnimationClip { name = clipName };
			library.Add (clip);
		}
		return clip;
	}

	void Start () {
		if (playAutomatically && DefaultClip != null) { Play (DefaultClip); }
	}

	public void Play () { Play (currentClip ?? DefaultClip); }

	public void Play (string clipName) { Play (GetClipByName (clipName)); }

	// Playing the clip that is already playing carries on; any other clip starts at its first frame.
	public void Play (tk2dSpriteAnimationClip clip) {
		if (clip == null || (playing && clip == currentClip)) { return; }
		StartAt (clip, 0);
	}

	public void PlayFromFrame (int startFrame) {
		tk2dSpriteAnimationClip clip = currentClip ?? DefaultClip;
		if (clip != null) { StartAt (clip, startFrame); }
	}

	public void SetFrame (int newFrame) {
		if (currentClip == null) { currentClip = DefaultClip; }
		if (currentClip == null) { return; }
		frame = Mathf.Clamp (newFrame, 0, currentClip.frameCount - 1);
		clipTime = frame;
		Raise (frame);
	}

	public void Stop () { playing = false; }

	void StartAt (tk2dSpriteAnimationClip clip, int startFrame) {
		currentClip = clip;
		playing = true;
		frame = Mathf.Clamp (startFrame, 0, clip.frameCount - 1);
		clipTime = frame;
		Raise (frame);
	}

	void Update () {
		if (!playing) { return; }
		tk2dSpriteAnimationClip clip = currentClip;
		clipTime += Time.deltaTime * clip.fps;
		int reached = (int)clipTime;
		// Frames only raise events here; tk2d also sets the sprite's image for each frame.
		while (playing && clip == currentClip && frame < reached && frame + 1 < clip.frameCount) { frame++; Raise (frame); }
		if (playing && clip == currentClip && reached >= clip.frameCount) { playing = false; }
	}

	void Raise (int eventFrame) {
		if (currentClip.HasEvent (eventFrame) && AnimationEventTriggered != null) {
			AnimationEventTriggered (this, currentClip, eventFrame);
		}
	}
}
