using UnityEngine;
using System.Collections;

public class BlastGate : MonoBehaviour
{

	private Color[] blastGateColors;
	private tk2dSprite[] blastGateLayers = new tk2dSprite[2];

	ParticleSystem myParticles;

	/*##########################################################
	## Core Functions
	##########################################################*/
	
	private void Awake()
	{
		blastGateLayers = GetComponentsInChildren<tk2dSprite>();

		SetBlastGateColors();

		myParticles = transform.Find("Blaster Particle Effect").GetComponent<ParticleSystem>();
	}

	private void SetBlastGateColors()
	{
		blastGateColors = new Color[]
		{
			ColorSchemes.colorSchemes.GetColor("platformLayer02", false),
			ColorSchemes.colorSchemes.GetColor("platformLayer04", false)
		};

		blastGateLayers[0].color = blastGateColors[0];
		blastGateLayers[1].color = blastGateColors[1];

		Helpers.SortLayers(blastGateLayers, 0);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag == "Player")
		{
			other.GetComponent<PlayerScript>().SetBlastGate();
			transform.localScale *= 1.3f;
			GetComponent<BoxCollider2D>().enabled = false;
			iTween.ScaleTo(gameObject,iTween.Hash("time", 0.2f,"scale",Vector3.one));

			Color c = ColorSchemes.colorSchemes.GetColor("tracer", false);
			myParticles.startColor = c;

			myParticles.Emit(10);
			AudioManager.PlayClip("blastGate0" + Random.Range(1, 4), false, false, null, false);

			StartCoroutine("Disable");
		}
	}

	private IEnumerator Disable()
	{
		yield return new WaitForSeconds(0.2f);

		for(int i = 0; i < blastGateLayers.Length; i ++)
		{
			blastGateLayers[i].GetComponent<MeshRenderer>().enabled = false;
		}
	}

	public void ResetToStartPoint()
	{
		GetComponent<BoxCollider2D>().enabled = true;
		gameObject.transform.localScale = Vector3.one;

		for(int i = 0; i < blastGateLayers.Length; i ++)
		{
			blastGateLayers[i].GetComponent<MeshRenderer>().enabled = true;
		}
	}

	public void Transitioning(float lerp)
	{
		for(int i = 0; i < blastGateLayers.Length; i ++)
		{
			blastGateLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, blastGateColors[i], lerp);
		}
	}
}
