using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : World
{
	[Fact]
	public void RunIsBuiltFromWorldRunDataLevelDataAndTheReplaceIndex () {
		LoadGameplay ();
		Level.level.InstantiateRun (1, 4);
		Engine.Frame ();

		// worldRunData: stage 1 run 4 is levels 1, 2, 3, 4, 6 (named from 0)
		Assert.Equal (new[] { "Level 0", "Level 1", "Level 2", "Level 3", "Level 5" },
			Level.level.LevelObjectIndex.Select (objects => objects[0].parent.name));
		// levelData: level 1's par time and its second object, key "s" at (129, 97) pixels
		Assert.Equal (3f, Level.level.CurrentParredTime);
		// The first level's objects in build order; index 1 is the second object.
		Transform second = Level.level.LevelObjectIndex[0][1];
		Assert.Equal ("shortPlatform", second.name);	// levelDataReplaceIndex: "s"
		float gn = DeveloperSettings.goldenNumber;
		// Pixel y grows downward, so the local y is negated: 97 pixels down gives -97 *
		// goldenNumber.
		Assert.Equal (new Vector2 (129f * gn, -97f * gn), (Vector2)second.localPosition);
		// level 2's "v" (a start velocity), its "fc" (the camera's fixed point there); level 3's "l" (its weight object)
		Assert.Equal (new Vector2 (60f * gn, 0f), Level.level.LevelObjectIndex[1][3].GetComponent<PlatformProperties> ().startVelocity);
		Assert.Equal (new Vector2 (194f * gn, -40f * gn), Level.level.CurrentCamera.fixedCameras[1]);
		Assert.Equal (Level.level.LevelObjectIndex[2][3].gameObject, Level.level.LevelObjectIndex[2][2].GetComponent<PlatformProperties> ().weightObject);
	}
}
