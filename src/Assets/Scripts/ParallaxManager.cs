using UnityEngine;
using System.Collections.Generic;

// The levels of a run as parallax layers. The camera is orthographic, so depth is drawn by scale: each layer is
// scaled about the camera's position by how far its level lies behind the level in play (which stays at scale 1
// and in place), easing to new scales when the next level comes into play.
public class ParallaxManager : MonoBehaviour
{
	public static ParallaxManager parallaxManager;

	public class layerObject
	{
		public GameObject layer;
		public int i;
		public Ease scale = new Ease(1f);
	}

	public List<layerObject> layers = new List<layerObject>();
	public List<Transform> layerTransforms = new List<Transform>();

	private const float shrinkPerLevel = 0.25f;
	private const float growPerLevelPassed = 0.5f;
	private const float scaleEase = 0.1f;

	private int levelInPlay = 1;

	void Awake()
	{
		if(parallaxManager == null)
		{
			parallaxManager = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ChangeLevelScales(int level, bool instant)
	{
		levelInPlay = level;

		for(int a = 0; a < layers.Count; a++)
		{
			layers[a].scale.Actual = ScaleAtDepth(layers[a].i - (level - 1));

			if(instant)
			{
				layers[a].scale.Eased = layers[a].scale.Actual;
			}
		}

		MoveLayers();
	}

	private float ScaleAtDepth(int depth)
	{
		if(depth >= 0)
		{
			return 1f / (1f + depth * shrinkPerLevel);
		}

		// levels already played pass out towards the camera
		return 1f - depth * growPerLevelPassed;
	}

	public void SetListPosI(int parallaxPos, int index)
	{
		layers[parallaxPos].i = index;
	}

	public void ClearLayers()
	{
		layers.Clear();
		layerTransforms.Clear();
	}

	public void ResetToStart()
	{
		ChangeLevelScales(1, true);
	}

	public void UpdateBackgrounds()
	{
		BkgBlurAndGradient background = BkgBlurAndGradient.instance;

		background.EnableCorrectLayers(levelInPlay);

		// the gradient behind the level in play is full, the one behind the next level half way
		for(int a = levelInPlay - 1; a <= levelInPlay && a < background.layers.Count; a++)
		{
			background.UpdateBackground(a, a == levelInPlay - 1 ? 1f : 0.5f);
		}
	}

	void LateUpdate()
	{
		for(int a = 0; a < layers.Count; a++)
		{
			Ease scale = layers[a].scale;
			scale.GetEased(scaleEase);

			if(Mathf.Abs(scale.Eased - scale.Actual) < 0.001f)
			{
				scale.Eased = scale.Actual;
			}
		}

		MoveLayers();
	}

	private void MoveLayers()
	{
		Camera cam = Camera.main;

		if(cam == null)
		{
			return;
		}

		Vector3 centre = cam.transform.position;

		for(int a = 0; a < layerTransforms.Count && a < layers.Count; a++)
		{
			Transform t = layerTransforms[a];

			if(t == null)
			{
				continue;
			}

			float s = layers[a].scale.Eased;
			t.localScale = new Vector3(s, s, 1f);
			t.localPosition = new Vector3(centre.x * (1f - s), centre.y * (1f - s), t.localPosition.z);
		}
	}
}
