/*
 * On Awake, tints the child animator's sprite with the scheme colour platformLayer02 and plays
 * clip variant 1 or 2, chosen at random. This needs ColorSchemes.colorSchemes to exist with a
 * scheme already loaded.
 */
using UnityEngine;

public class DirectionSign : MonoBehaviour {

	tk2dSpriteAnimator directionSignLayer;
	private int varient;

	void Awake () {
		directionSignLayer = GetComponentInChildren<tk2dSpriteAnimator>();
		SetDirectionSignColors();
	}

    private void SetDirectionSignColors () {
        directionSignLayer.Sprite.color = ColorSchemes.colorSchemes.GetColor ("platformLayer02");
        varient = UnityEngine.Random.Range(1, 3);
        directionSignLayer.Play ("DirectionSign0" + varient + "Layer01");
    }
}
