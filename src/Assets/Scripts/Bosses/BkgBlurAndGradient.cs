using UnityEngine;
using System.Collections.Generic;

public class BkgBlurAndGradient : MonoBehaviour
{
	public static BkgBlurAndGradient instance;

	#region Declarations

	[System.Serializable]
	public struct Layer
	{
		public MeshFilter gradient;
		public Transform gradientTransform;

		public void GetNewMat()
		{
			gradient.GetComponent<MeshRenderer>().material = new Material(gradient.GetComponent<MeshRenderer>().material);
		}

		public void Update(float blurVal, Color[] colors)
		{
			gradient.mesh.colors = colors;
		}
	}

	public List<Layer> layers = new List<Layer>();

	private Color startColor;
	private Color endColor;

	private Transform myTransform;

	private Transform cameraTransform;
	private Camera mainCamera;


	#endregion

	/*##########################################################
	## Core Functions
	##########################################################*/

	private void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	private void Start () 
	{
		for(int i = 0; i < layers.Count; i ++)
		{
			layers[i].GetNewMat();
			Layer l = layers[i];
			l.gradientTransform = layers[i].gradient.transform;
			layers[i] = l;
		}

		myTransform = transform;

		mainCamera = Camera.main;

		cameraTransform = mainCamera.transform;
	}


	public void EnableCorrectLayers(int currentLevel)
	{
		for(int i = 1; i <= layers.Count; i ++)
		{
			bool active = false;

			if(i == currentLevel || i == currentLevel + 1)
			{
				active = true;
			}

			layers[i-1].gradient.gameObject.SetActive(active);
		}
	}

	public void GetColors()
	{
		startColor = ColorSchemes.colorSchemes.GetColor("bgLayer02", false);
		endColor = ColorSchemes.colorSchemes.GetColor("bgLayer01", false);
	}

	public void UpdateBackground(int layer, float amount)
	{
		layers[layer].Update(amount, GetBackgroundColor(amount));
		Level.level.CurrentCamera.SetBackgroundColor(GetBackgroundColor(1));
	}

	Color[] GetBackgroundColor(float alpha)
	{
		alpha *= 2;

		if(alpha > 1)
		{
			alpha = 1;
		}

		Color tempStartColor = new Color(startColor.r, startColor.g, startColor.b, alpha);
		Color tempEndColor = new Color(endColor.r, endColor.g, endColor.b, alpha);

		Color[] c = new Color[4];

		c[0] = tempStartColor;
		c[1] = tempEndColor;
		c[2] = tempStartColor;        
		c[3] = tempEndColor;
		return c;
	}

	private void Update()
	{
		myTransform.position = new Vector3(cameraTransform.position.x, cameraTransform.position.y, 0);
		myTransform.eulerAngles = new Vector3(0, 0, cameraTransform.eulerAngles.z);
		
		float camHeight = mainCamera.orthographicSize;
		float scaleY = 2f * camHeight * 1.1f;
		float scaleX = scaleY * mainCamera.aspect;

		Vector2 scaleFactor = new Vector2(scaleX, scaleY) * 1.05f;
		
		for(int i = 0; i < layers.Count; i ++)
		{
			layers[i].gradientTransform.localScale = new Vector3(scaleFactor.x, scaleFactor.y, 1);
		}
	}
	
/*##########################################################
## Accessors
##########################################################*/
	
	public Color GradientEndColor{
		get {
			return endColor;
		}
	}
	public Color GradientStartColor{
		get {
			return startColor;
		}
	}

}
