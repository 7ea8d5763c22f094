using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayClassTests : World
{
	[Fact]
	public void FiredAmmoMovesAndKillsThePlayerItReaches () {
		PlayerScript player = BuildRun (1, 4);
		GameObject prefab = Level.level.levelDataPrefabs.Find (p => p.name == "spikeyTurret").GetComponent<SpikeyTurret> ().ammoPrefab;
		Ammo ammo = Object.Instantiate (prefab).GetComponent<Ammo> ();
		ammo.Init ();
		Vector3 start = player.transform.position - new Vector3 (4f, 0f, 0f);

		ammo.Fire (start, new Vector3 (10f, 0f, 0f), 5f, true);
		Engine.Frame ();
		Assert.Equal (start.x + 10f / 60f, ammo.transform.position.x, 3);
		Assert.False (player.isDead);
		Engine.Seconds (0.5f);
		Assert.True (player.isDead);
		Assert.True (ammo.Available);					// spent on the hit
		Engine.Seconds (1f);
		Assert.True (DeathScreen.instance.Displaying);
	}

	[Fact]
	public void GridParticlesTakeOnlyFreePixelsAndGetThemBackWhenTheyDie () {
		BuildRun (1, 4);
		GridParticles grid = GridParticles.instance;
		Vector2 spot = new Vector2 (1000f, 1000f);
		for (int i = 0; i < 40; i++) { grid.Land (new Vector2 (300f + 10f * i, 300f), 0f); }	// 3 or more pixels each
		Assert.DoesNotContain (Vector2.zero, grid.positions);	// every pixel of the pool in use

		grid.Land (spot, 0f);
		Assert.Equal (0, grid.positions.Count (p => p.x > 900f));
		Engine.Seconds (3f);
		Assert.Equal (0, grid.positions.Count (p => p.x > 200f));	// faded: all given back
		grid.Land (spot, 0f);
		Assert.True (grid.positions.Count (p => p.x > 900f) > 0);
	}

	[Fact]
	public void CameraScriptIsLevelsCameraAndFollowsThePlayer () {
		LoadGameplay ();
		Assert.Same (Camera.main.GetComponent<CameraScript> (), Level.level.CurrentCamera);
		Level.level.InstantiateRun (1, 4);
		Engine.Seconds (2f);
		Transform player = Level.level.CurrentPlayer.transform;
		Vector3 before = player.position;

		Input.SetAxis ("Keyboard LeftStickHorizontal", 1f);	// aim right and let go: a jump
		Engine.Seconds (0.2f);
		Input.SetAxis ("Keyboard LeftStickHorizontal", 0f);
		Engine.Seconds (1f);
		Vector3 camera = Camera.main.transform.position;
		Assert.True (Vector2.Distance (before, player.position) > 0.5f);
		Assert.Equal (player.position.x, camera.x, 1);
		Assert.Equal (player.position.y, camera.y, 1);
	}
}
