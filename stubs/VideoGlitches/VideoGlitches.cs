// Stand-in for the Video Glitches image effects (VideoGlitches.VideoGlitchOldTV, VideoGlitchRGBDisplay). Written from
// the game's calls: camera components that hold the effect strength the code sets; nothing is drawn.
using UnityEngine;

namespace VideoGlitches
{
	public class VideoGlitchOldTV : MonoBehaviour
	{
		public float amount;
	}

	public class VideoGlitchRGBDisplay : MonoBehaviour
	{
		public float amount;
	}
}
