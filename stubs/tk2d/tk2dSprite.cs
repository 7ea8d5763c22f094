// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dTiledSprite,
// tk2dClippedSprite, tk2dSpriteDefinition). Written from the game's calls: a sprite holds its colour, scale and the
// name of the sprite it shows (set with SetSprite); nothing is drawn.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public abstract class tk2dBaseSprite : MonoBehaviour
{
	Color spriteColor = Color.white;
	Vector3 spriteScale = Vector3.one;
	tk2dSpriteDefinition definition = new tk2dSpriteDefinition { name = "" };

	public Color color { get { return spriteColor; } set { spriteColor = value; } }
	public Vector3 scale { get { return spriteScale; } set { spriteScale = value; } }
	public tk2dSpriteDefinition CurrentSprite { get { return definition; } }

	public void SetSprite (string spriteName) {
		definition = new tk2dSpriteDefinition { name = spriteName };
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2 (50f, 50f);
	public float borderLeft, borderBottom, borderRight, borderTop;

	public void SetBorder (float left, float bottom, float right, float top) {
		borderLeft = left;
		borderBottom = bottom;
		borderRight = right;
		borderTop = top;
	}
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2 (50f, 50f);
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	// The visible part in sprite units (0..1 on each axis).
	public Rect ClipRect = new Rect (0f, 0f, 1f, 1f);
}
