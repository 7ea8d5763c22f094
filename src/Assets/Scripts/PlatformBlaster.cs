/*
 * Gives a platform its blast-barrel feedback by reacting to events from the sibling
 * PlatformProperties component. When the player lands, the platform pops from 1.3 scale back to 1,
 * a clip plays and the shared GameVars.inBlastBarrel flag is set. When the player leaves, the flag
 * is cleared, tinted particles burst and the child "Body" drops and eases back up. Handlers are
 * attached in Start and detached in OnDestroy.
 */
using UnityEngine;

public class PlatformBlaster : MonoBehaviour
{
	PlatformProperties platformProperties;
	GameObject body;
	ParticleSystem myParticles;

	#region Mono

	void Start()
	{
		body = transform.FindChild("Body").gameObject;
		platformProperties = this.GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		platformProperties.OnPlatformExit += PlatformExit;
		platformProperties.OnPlatformOccupied += PlatformOccupied;
		platformProperties.OnPlatformVacent += PlatformVacent;

		myParticles = transform.Find("Blaster Particle Effect").GetComponent<ParticleSystem>();
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
		platformProperties.OnPlatformExit -= PlatformExit;
		platformProperties.OnPlatformOccupied -= PlatformOccupied;
		platformProperties.OnPlatformVacent -= PlatformVacent;

		// Clears the flag so it does not stay set after the platform is gone mid-occupation.
		GameVars.inBlastBarrel = false;
	}

	#endregion


	void PlatformEnter()
	{
		Vector3 originalScale = new Vector3(1.3f, 1.3f, 1.3f);
		Vector3 startingScale = new Vector3(1f, 1f, 1f);

		// Snapping to 1.3 first makes the tween below shrink from 1.3 back to 1 over 0.2 seconds.
		this.transform.localScale = originalScale;

		iTween.ScaleTo(this.gameObject, iTween.Hash("time", 0.2f, "easeType", "easeInOutQuad", "scale", startingScale));

		AudioManager.PlayClip("barrel0", 3, false, false, null);

		GameVars.inBlastBarrel = true;
	}

	void PlatformExit()
	{
		GameVars.inBlastBarrel = false;

		Color originalColor = ColorSchemes.colorSchemes.GetColor("tracer", false);
		originalColor.a = 0.3f;
		myParticles.startColor = originalColor;
		myParticles.Emit(10);

		// Random duration between 0.15 and 0.3 seconds, so that repeated exits do not look
		// identical.
		float t = 0.15f + (UnityEngine.Random.value * 0.15f);

		// Body starts 2 units below its rest point and the tween below eases it back to local y =
		// 0.
		body.transform.localPosition = new Vector3(0f, -2, 0f);
		iTween.MoveTo(	body, iTween.Hash( 	"islocal", true,
											"time", t,
											"easeType", "easeInOutQuad",
											"y", 0 	)	);
	}

	void PlatformVacent(){}
	void PlatformOccupied(){}
}
