/*
 * Makes decorative sprites fall away from a platform when it is entered, flickering and fading as
 * they go, and restores them on reset. Awake records the "Drop Sprites" child and every
 * "Terminal_" descendant with its starting local pose, and gives each sprite a colour.
 * PlatformEnter detaches the group so Update can move and rotate it in world space.
 * ResetToStartPoint reparents the group and restores the saved poses. Transitioning blends the
 * sprite colours in from the background gradient's end colour.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformSpritesDrop : MonoBehaviour
{
	PlatformProperties platformProperties = null;
	Transform dropSpritesMainParent;
	List<Transform> dropSpriteParents = new List<Transform>();
	Vector3 dropSpritesMainParentPos;
	Vector3 dropSpritesMainParentRot;
	List<Vector3> dropSpriteParentsPos = new List<Vector3>();
	List<Vector3> dropSpriteParentsRot = new List<Vector3>();
	List<tk2dSprite> dropSprites = new List<tk2dSprite>();
	List<Color> dropSpritesColor = new List<Color>();

	public float verticalSpeed = 0.2f;
	float startVerticalSpeed;
	public float spriteGravity = 1f;
	float alpha = 1f;
	bool hitPlatform = false;

	int ticker = 2;
	int tocker = 1;

	public float spriteFadeTime = 0.5f;

	public float rotationSpeed = 60f;
	public float rotationClamp = 170f;

	void Awake()
	{
		// Returns early once initialised, so the handler and the lists are never added twice.
		if (platformProperties != null)
			return;

		platformProperties = GetComponent<PlatformProperties>();
		platformProperties.OnPlatformEnter += PlatformEnter;
		dropSpritesMainParent = transform.FindChild("Drop Sprites").transform;
		dropSpritesMainParentPos = dropSpritesMainParent.localPosition;
		dropSpritesMainParentRot = dropSpritesMainParent.localEulerAngles;
		startVerticalSpeed = verticalSpeed;
		// GetComponentsInChildren also returns the parent itself. Only names containing
		// "Terminal_" are kept, with each position and rotation stored at the matching index.
		Transform[] transforms = dropSpritesMainParent.GetComponentsInChildren<Transform>();
		foreach (Transform t in transforms)
		{
			if (t.name.Contains("Terminal_"))
			{
				dropSpriteParents.Add(t);
				dropSpriteParentsPos.Add(t.localPosition);
				dropSpriteParentsRot.Add(t.localEulerAngles);
			}
		}
		for (int i = 0; i < dropSpriteParents.Count; i++)
		{
			tk2dSprite[] sprites = dropSpriteParents[i].GetComponentsInChildren<tk2dSprite>();
			for (int j = 0; j < sprites.Length; j++)
			{
				dropSprites.Add(sprites[j]);
				if (GetComponent<ConsolePlatform>())
				{
					if (sprites[j].CurrentSprite.name.Contains("Layer01"))
					{
						dropSpritesColor.Add(ColorSchemes.colorSchemes.GetColor("consoleBase"));
					}
					else if (sprites[j].CurrentSprite.name.Contains("Layer02"))
					{
						dropSpritesColor.Add(ColorSchemes.colorSchemes.GetColor("consoleScreen"));
					}
					else if (sprites[j].CurrentSprite.name.Contains("Text"))
					{
						dropSpritesColor.Add(ColorSchemes.colorSchemes.GetColor("consoleText"));
					}
				}
				else if (sprites[j].name.Contains("Clamp"))
					dropSpritesColor.Add(ColorSchemes.colorSchemes.GetColor(sprites[j].name.Contains("01") ? "platformLayer03" : "platformLayer04"));
				// Each sprite takes the most recently added colour. Transitioning indexes
				// dropSpritesColor by the same i as dropSprites, so the two lists must stay
				// aligned one-to-one.
				sprites[j].color = dropSpritesColor[dropSpritesColor.Count - 1];
			}
			Helpers.SortLayers(sprites, 0f);
		}
	}

	public void Transitioning(float lerp)
	{
		for (int i = 0; i < dropSprites.Count; i++)
		{
			dropSprites[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, dropSpritesColor[i], lerp);
		}
	}

	void OnDestroy()
	{
		platformProperties.OnPlatformEnter -= PlatformEnter;
	}

	void Update()
	{
		// Motion stops once alpha reaches zero, so the fall lasts about spriteFadeTime seconds,
		// 0.5 by default.
		if (!hitPlatform || alpha <= 0f)
			return;
		
		// verticalSpeed is applied per frame without a deltaTime factor. From 0.2 with gravity 1
		// at 60 frames per second it drops about 0.0167 each frame, so the sprites rise for about
		// 12 frames and then fall.
		verticalSpeed -= spriteGravity * Time.deltaTime;
		for (int i = 0; i < dropSpriteParents.Count; i++)
		{
			dropSpriteParents[i].transform.position = new Vector3(dropSpriteParents[i].transform.position.x,
				dropSpriteParents[i].transform.position.y + verticalSpeed,
				dropSpriteParents[i].transform.position.z);
			// Neighbouring parents turn in opposite directions: index 0 gets a negative amount,
			// index 1 a positive one, and so on.
			float rotationAmount = rotationSpeed * Time.deltaTime * ((i+1) % 2 == 0 ? 1 : -1);
			float dspRotationAngle = dropSpriteParents[i].transform.rotation.z + rotationAmount;
			if (dspRotationAngle > -rotationClamp && dspRotationAngle < rotationClamp)
				dropSpriteParents[i].transform.Rotate(new Vector3(0f,0f,rotationAmount));
		}

		// ticker and tocker produce a flicker. Starting from ticker 2 and tocker 1: frame one
		// shows the current alpha, frame two hides, frame three stays hidden, and frame four shows
		// again. That gives two frames visible, then two hidden.
		ticker--;
		alpha -= Time.deltaTime / spriteFadeTime;

		if (ticker == 0)
		{
			ticker = 2;
			tocker = tocker == 1 ? 0 : 1;
			if (tocker == 0)
			{
				for (int i = 0; i < dropSprites.Count; i++)
				{
					Helpers.SpriteAlpha(dropSprites[i], 0f);
				}
			}
			else
			{
				for (int i = 0; i < dropSprites.Count; i++)
				{
					Helpers.SpriteAlpha(dropSprites[i], alpha);
				}
			}
		}
		else if (tocker != 0)
		{
			for (int i = 0; i < dropSprites.Count; i++)
			{
				Helpers.SpriteAlpha(dropSprites[i], alpha);
			}
		}


	}

	void PlatformEnter()
	{
		hitPlatform = true;

		// Detaching from the platform lets the sprites fall independently of any later platform
		// movement.
		dropSpritesMainParent.parent = null;
	}

	public void ResetToStartPoint()
	{
		// Nothing moved if the platform was never entered, so there is nothing to restore.
		if (!hitPlatform)
			return;
		hitPlatform = false;

		dropSpritesMainParent.parent = transform;
		dropSpritesMainParent.localPosition = dropSpritesMainParentPos;
		dropSpritesMainParent.localEulerAngles = dropSpritesMainParentRot;
		dropSpritesMainParent.localScale = Vector3.one;
		for (int i = 0; i < dropSpriteParents.Count; i++)
		{
			dropSpriteParents[i].localPosition = dropSpriteParentsPos[i];
			dropSpriteParents[i].localEulerAngles = dropSpriteParentsRot[i];
		}
		verticalSpeed = startVerticalSpeed;
		alpha = 1f;
		for (int i = 0; i < dropSprites.Count; i++)
		{
			Helpers.SpriteAlpha(dropSprites[i], alpha);
		}
	}
}
