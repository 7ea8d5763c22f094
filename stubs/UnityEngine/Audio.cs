// Stand-in for Unity's audio (UnityEngine): AudioSource, AudioListener. Written from the game's calls; no sound is
// made. A source plays its clip for the clip's length (forever when looping); time runs in real (unscaled) time,
// as Unity's audio does, at the source's pitch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend;
		public bool mute, loop;

		[NonSerialized] bool playing;
		[NonSerialized] float position;
		readonly List<float> oneShotsLeft = new List<float> ();

		public float time { get { return position; } set { position = Math.Max (0f, value); } }

		public bool isPlaying {
			get { return playing && clip != null && (loop || position < clip.length) || oneShotsLeft.Count > 0; }
		}

		public void Play () { playing = clip != null; }

		public void Stop () {
			playing = false;
			position = 0f;
			oneShotsLeft.Clear ();
		}

		public void PlayOneShot (AudioClip clip) { PlayOneShot (clip, 1f); }

		public void PlayOneShot (AudioClip clip, float volumeScale) {
			if (clip != null && clip.length > 0f) { oneShotsLeft.Add (clip.length); }
		}

		void Update () {
			float step = Time.unscaledDeltaTime * Math.Abs (pitch);
			if (playing) {
				if (clip == null) { playing = false; }
				else {
					position += step;
					if (position >= clip.length) {
						if (!loop) { playing = false; position = 0f; }
						else if (clip.length > 0f) { position %= clip.length; }
						else { position = 0f; }
					}
				}
			}
			for (int i = oneShotsLeft.Count - 1; i >= 0; i--) {
				oneShotsLeft[i] -= step;
				if (oneShotsLeft[i] <= 0f) { oneShotsLeft.RemoveAt (i); }
			}
		}

		void OnDisable () {
			playing = false;
			oneShotsLeft.Clear ();
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}
}
