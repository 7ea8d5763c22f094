using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayClassTests : World
{
	[Fact]
	public void GridParticlesTakeOnlyFreePixelsAndGetThemBackWhenTheyDie () {
		BuildRun (1, 4);
		GridParticles grid = GridParticles.instance;
		Vector2 spot = new Vector2 (1000f, 1000f);
		// Forty landings 10 units apart fill the pool before the far spot is tried.
		for (int i = 0; i < 40; i++) { grid.Land (new Vector2 (300f + 10f * i, 300f), 0f); }	// 3 or more pixels each
		Assert.DoesNotContain (Vector2.zero, grid.positions);	// every pixel of the pool in use

		grid.Land (spot, 0f);
		Assert.Equal (0, grid.positions.Count (p => p.x > 900f));
		Engine.Seconds (3f);
		Assert.Equal (0, grid.positions.Count (p => p.x > 200f));	// faded: all given back
		// The same landing now takes pixels, so the pool was refilled by fading alone.
		grid.Land (spot, 0f);
		Assert.True (grid.positions.Count (p => p.x > 900f) > 0);
	}

	[Fact]
	public void ADataLinePassesItsHeadToItsTailAtMostOnceInTwoSeconds () {
		LoadGameplay ();
		Transform manager = DataLineManager.instance.transform;
		Transform[] heads = manager.Cast<Transform> ().ToArray ();
		Dictionary<Transform, int> lastShift = new Dictionary<Transform, int> ();
		// 1200 frames at 60 a second cover 20 s; a child of the manager that was not a head the
		// frame before marks a shift.
		for (int frame = 0; frame < 60 * 20; frame++) {
			Engine.Frame ();
			foreach (Transform head in manager.Cast<Transform> ().Except (heads)) {	// the old head went to the tail, under this one
				Transform line = head.GetComponentsInChildren<Transform> ().OrderBy (t => t.name).First ();	// "Data Line 0", the line's first sprite
				int last;
				Assert.False (lastShift.TryGetValue (line, out last) && frame - last < 120, "a line shifted twice within 2 s");
				lastShift[line] = frame;
			}
			heads = manager.Cast<Transform> ().ToArray ();
		}
		Assert.NotEmpty (lastShift);
	}

	[Fact]
	public void CameraScriptIsLevelsCameraAndFollowsThePlayer () {
		LoadGameplay ();
		Assert.Same (Camera.main.GetComponent<CameraScript> (), Level.level.CurrentCamera);
		Level.level.InstantiateRun (1, 4);
		Engine.Seconds (2f);
		Transform player = Level.level.CurrentPlayer.transform;
		Vector3 before = player.position;

		Input.SetAxis (Horizontal, 1f);	// aim right and let go: a jump
		Engine.Seconds (0.2f);
		Input.SetAxis (Horizontal, 0f);
		Engine.Seconds (1f);
		Vector3 camera = Camera.main.transform.position;
		Assert.True (Vector2.Distance (before, player.position) > 0.5f);
		// With precision 1 the values are compared rounded to one decimal place.
		Assert.Equal (player.position.x, camera.x, 1);
		Assert.Equal (player.position.y, camera.y, 1);
	}
}
