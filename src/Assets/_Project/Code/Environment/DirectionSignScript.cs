/*
 * Tints the sign and picks a random clip variant like DirectionSign. It also shows or hides its
 * "animation" child according to the player's jump count. Jump and land events only take effect
 * between OnLevelStart and ResetToStartPoint. Start subscribes to the Level delegates and
 * OnDestroy removes the subscriptions.
 */
using UnityEngine;

public class DirectionSignScript : MonoBehaviour {

	tk2dSpriteAnimator directionSignLayer;
	private int varient;
	public int showAt;
	public int hideAt;
	private GameObject animationObject;
	private bool isActive = false;

	void Awake () {
		directionSignLayer = GetComponentInChildren<tk2dSpriteAnimator>();
		SetDirectionSignColors();

		animationObject = transform.FindChild ("animation").gameObject;
	}

	void Start () {
		Level.level.onPlayerJumpDelegate += OnPlayerJump;
		Level.level.onPlayerLandDelegate += OnPlayerLand;
	}

	void InitSign () {
		if (showAt > Level.level.playerJumpNumber) { animationObject.SetActive(false); }
	}

	/// <summary>
	/// For example, with showAt 2 and hideAt 4, the child is hidden after the transition. It
	/// reappears on landing when the jump number is 2 and is hidden again on the jump that makes it
	/// 4.
	/// </summary>
	void OnPlayerJump () {
		if (!isActive) { return; }

		if (showAt == Level.level.playerJumpNumber) {
			InitSign();
		}

		if (hideAt == Level.level.playerJumpNumber) {
			animationObject.SetActive(false);
		}
	}

	void OnPlayerLand () {
		if (!isActive) { return; }

		// A sign with showAt 0 is never shown by landing; only Transitioning can show it.
		if (showAt > 0 && showAt == Level.level.playerJumpNumber) { animationObject.SetActive (true); }
	}

    private void SetDirectionSignColors () {
        directionSignLayer.Sprite.color = ColorSchemes.colorSchemes.GetColor ("platformLayer02");
        varient = UnityEngine.Random.Range(1, 3);
        directionSignLayer.Play ("DirectionSign0" + varient + "Layer01");
    }

	public void OnLevelStart () {	
		isActive = true;
	}

	public void ResetToStartPoint () {
		isActive = false;
	}

	/// <summary>
	/// At lerp exactly 1 the child is shown, and InitSign hides it again if showAt is still ahead
	/// of the current jump number. Any other lerp hides it.
	/// </summary>
	public void Transitioning (float lerp) {
		if (lerp == 1) {
			animationObject.SetActive(true);
			InitSign();
		}
		else { animationObject.SetActive (false); }
	}

	void OnDestroy () {
		Level.level.onPlayerJumpDelegate -= OnPlayerJump;
		Level.level.onPlayerLandDelegate -= OnPlayerLand;
	}
}
