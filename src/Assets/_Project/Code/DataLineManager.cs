/*
 * Spawns horizontal bands of sliced sprites tinted with the background gradient's end colour,
 * scrolls them each frame, and recycles the leading sprite of each band to its tail once it has
 * left the bounds. Each DataLine holds a chain in which every sprite is parented to the one before
 * it. Moving, scaling or destroying the first sprite therefore carries the whole chain. Start
 * subscribes to Level delegates so that bands respawn when a run ends or loads and shift depth
 * when a new level activates. OnDestroy removes those subscriptions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DataLineManager : MonoBehaviour {

		/// <summary>
		/// One band. sprites[0] is the root, and the only sprite whose transform is translated,
		/// scaled or destroyed directly.
		/// </summary>
		[Serializable]
		private struct DataLine {
			public List<tk2dSlicedSprite> sprites;
			public float velocity;
			public int spriteType;
			public float scale;
			public CameraScript cam;
			/// <summary>
			/// While this is positive the out-of-bounds test is skipped. It is set to 2 seconds
			/// after each recycle.
			/// </summary>
			private float shiftDelayTimer;

			public void UpdateDataLines () {
				sprites[0].transform.Translate (velocity * Time.deltaTime, 0f, 0f);
				
				if (shiftDelayTimer > 0f) { shiftDelayTimer -= Time.deltaTime; }
				else {
					// Three points are tested: the root's position, and points half and one full
					// width behind it against the direction of travel, where width is dimensions.x
					// / 64 × scale. For example, dimensions.x 1280 and scale 2 give a width of 40,
					// so with positive velocity the points are x, x − 20 and x − 40.
					if (AreAllPointsOutOfBounds (new Vector3[] {sprites[0].transform.position,
											    sprites[0].transform.position - Vector3.right * Mathf.Sign 	(velocity) * (sprites[0].dimensions.x / 64f * scale) * 0.5f,
											    sprites[0].transform.position - Vector3.right * Mathf.Sign 	(velocity) * (sprites[0].dimensions.x / 64f) * scale})) {
						// The second sprite is reparented first so it becomes the new root and
						// keeps its world position. The old root is then hung off the last sprite,
						// one width further along and shifted vertically by its own y flip times
						// its height.
						sprites[1].transform.parent = sprites[0].transform.parent;

						tk2dSlicedSprite newSprite = sprites[0];
						sprites.RemoveAt (0);
				
						newSprite.transform.parent = sprites[sprites.Count - 1].transform;
						newSprite.transform.position = sprites[sprites.Count - 1].transform.position
						                               - Vector3.right * Mathf.Sign(velocity) * (velocity > 0f ? newSprite.dimensions.x / 64f : sprites[sprites.Count - 1].dimensions.x / 64f) * scale
						                               + Vector3.up * newSprite.scale.y * (newSprite.dimensions.y / 64f * scale);
						
						sprites.Add (newSprite);
						shiftDelayTimer = 2f;
					}
				}
			}

			/// <summary>
			/// Only x is compared. The function returns false as soon as any point lies strictly
			/// within ±bounds.x/2 of world zero, which is ±150 with the default bounds.
			/// </summary>
			private bool AreAllPointsOutOfBounds (Vector3[] points) {
				for (int i = 0; i < points.Length; i++) { if (points[i].x > -DataLineManager.instance.bounds.x * 0.5f && points[i].x < DataLineManager.instance.bounds.x * 0.5f) { return false; } }

				return true;
			}

			/// <summary>
			/// Only the root is scaled; the rest of the chain inherits the scale through parenting.
			/// </summary>
			public void Rescale (float newScale) {
				scale = newScale;
				sprites[0].transform.localScale = new Vector3 (scale, scale, 1f);
			}

			public void Move (Vector2 movement) {}

			public void RepositionZ (float newZ) {
				sprites[0].transform.localPosition = new Vector3 (sprites[0].transform.localPosition.x, sprites[0].transform.localPosition.y, newZ);
			}

			/// <summary>
			/// Destroying the root GameObject also removes every other sprite in the chain, because
			/// they are all its descendants.
			/// </summary>
			public void DestroySprites () {
				GameObject.Destroy (sprites[0].gameObject);
			}
			
			public void Recolor (Color newColor) {
				for (int i = 0; i < sprites.Count; i++) { sprites[i].color = newColor; }
			}
		}

		public static DataLineManager instance;
		public GameObject prefab;
		public Vector2 alphaRange = new Vector2 (0.08f, 0.18f);

		//Private Variables
		private CameraScript cam;
		private List<DataLine> dataLines = new List<DataLine>();
		/// <summary>
		/// x is the width used for the recycle test; y is the height over which bands are spawned.
		/// </summary>
		private Vector2 bounds = new Vector2 (300f, 200f);
		private int spawnRange = 40;
		private int linesPerArea = 5;
		/// <summary>
		/// Indexed by spriteType − 1. Only the y component is read, and it sets each sprite's
		/// height.
		/// </summary>
		private Vector2[] spriteDimensions = new Vector2[] {
			new Vector2 (305f, 61f),
			new Vector2 (166f, 33f),
			new Vector2 (228f, 106f),
			new Vector2 (330f, 61f),
			new Vector2 (169f, 33f),
			new Vector2 (251f, 106f)
		};

		void Awake () {
			// Keep this single instance, because AreAllPointsOutOfBounds reads bounds through it.
			if (instance == null) { instance = this; }
			else { Destroy (gameObject); }
		}

		void Start () {
			cam = Camera.main.GetComponent<CameraScript>();
			SpawnNewDataLines();

			Level.level.newLevelActivatedDelegate += RepositionDataLineZ;
			Level.level.runEndedDelegate += SpawnNewDataLines;
			Level.level.runLoadedDelegate += SpawnNewDataLines;
		}

		void OnDestroy () {
			Level.level.newLevelActivatedDelegate -= RepositionDataLineZ;
			Level.level.runEndedDelegate -= SpawnNewDataLines;
			Level.level.runLoadedDelegate -= SpawnNewDataLines;
		}

		void SpawnNewDataLines () {
			for (int i = 0; i < dataLines.Count; i++) {
				dataLines[i].DestroySprites();
			}

			dataLines.Clear();
			
			// With the defaults, spawning starts at y = −80 and maxCount is (200 / 40) × 5 = 25.
			// That gives five rows at −80, −40, 0, 40 and 80, each row holding five bands jittered
			// by ±20, and each band having six sprites.
			int nextSpawnPos = (int)(-bounds.y * 0.5f + spawnRange * 0.5f);
			int maxCount = (int)(bounds.y / spawnRange) * linesPerArea;
			
			while (dataLines.Count < maxCount) {
				for (int i = 0; i < linesPerArea; i++) {
					CreateNewDataLine(new DataLine(), true, 6, nextSpawnPos + UnityEngine.Random.Range(-spawnRange * 0.5f, spawnRange * 0.5f));
				}
				
				nextSpawnPos += spawnRange;
			}
		}

		void Update () {
			// DataLine is a struct. Each entry is copied, updated and written back so that the
			// changed shiftDelayTimer is kept.
			for (int i = 0; i < dataLines.Count; i++) { DataLine dataLine = dataLines[i]; dataLine.UpdateDataLines(); dataLines[i] = dataLine; }
		}

		/// <summary>
		/// When addToDataLineList is true, the band gets a fresh sprite list and random settings:
		/// type 1–5, speed 8–43 and scale 1–9. When it is false, sprites are appended to the given
		/// band's existing list, which is shared by reference.
		/// </summary>
		void CreateNewDataLine (DataLine dataLine, bool addToDataLineList, int newSpriteCount, float yPos) {
			DataLine newDataLine = dataLine;
			Color bkgColor = BkgBlurAndGradient.instance.GradientEndColor;
			
			if (addToDataLineList) {
				newDataLine.cam = cam;
				newDataLine.spriteType = UnityEngine.Random.Range (1, 6);
				// Direction alternates with the list count: the 0th band moves left, the 1st moves
				// right, and so on.
				newDataLine.velocity = (dataLines.Count % 2 == 0 ? -1 : 1) * UnityEngine.Random.Range (8, 44);
				newDataLine.scale = UnityEngine.Random.Range (1, 10);
				newDataLine.sprites = new List<tk2dSlicedSprite>();
			}
			
			for (int i = 0; i < newSpriteCount; i++) {
				GameObject spriteObject = Instantiate (prefab);
				spriteObject.name = "Data Line " + newDataLine.sprites.Count;
				// The first sprite hangs off the manager and carries the band's scale. Later
				// sprites are children of the previous sprite with unit local scale, so they
				// inherit it.
				spriteObject.transform.parent = newDataLine.sprites.Count > 0 ? newDataLine.sprites[newDataLine.sprites.Count - 1].transform : this.transform;
				spriteObject.transform.localScale = newDataLine.sprites.Count > 0 ? Vector3.one : new Vector3 (newDataLine.scale, newDataLine.scale, 1f);

				tk2dSlicedSprite newSprite = spriteObject.GetComponent<tk2dSlicedSprite>();
				newSprite.SetSprite ("dataLine0" + newDataLine.spriteType);
				newSprite.SetBorder (1f, 0f, 0f, 0f);
				// Width is random from 800 to 2999 pixels; height comes from the table.
				newSprite.dimensions = new Vector2 (UnityEngine.Random.Range (800, 3000), spriteDimensions[newDataLine.spriteType - 1].y);

				// Even indices keep y scale 1 and odd indices get −1. Each later sprite is also
				// offset up or down by its height according to the same sign.
				float flip = (i % 2 == 0 ? 1 : -1);

				if (newDataLine.sprites.Count > 0) {
					newSprite.color = newDataLine.sprites[0].color;
					// The sprite is placed one width behind the previous sprite against the
					// direction of travel. It uses its own width when moving right and the
					// previous sprite's width when moving left.
					spriteObject.transform.position = newDataLine.sprites[newDataLine.sprites.Count - 1].transform.position
													- Vector3.right * Mathf.Sign(newDataLine.velocity) * (newDataLine.velocity > 0f ? newSprite.dimensions.x / 64f : newDataLine.sprites[newDataLine.sprites.Count - 1].dimensions.x / 64f) * newDataLine.scale
													+ Vector3.up * flip * (newSprite.dimensions.y / 64f * newDataLine.scale);
				}
				else { 
					newSprite.color = new Color (bkgColor.r, bkgColor.g, bkgColor.b, UnityEngine.Random.Range (alphaRange.x, alphaRange.y)); 

					// The root starts at the camera's x and the given y, at z 6.5, pushed one
					// width ahead in the direction of travel.
					spriteObject.transform.position = new Vector3 (Camera.main.transform.position.x,
																	yPos,
																	UnityEngine.Random.Range (0f, 1f) > 0.8f ? 6.5f : 6.5f)
															+ Vector3.right * Mathf.Sign(newDataLine.velocity) * (newSprite.dimensions.x / 64f * newDataLine.scale); }

				newSprite.scale = new Vector3 (1f, flip, 1f);

				newDataLine.sprites.Add (newSprite);
			}
			
			if (addToDataLineList) { dataLines.Add (newDataLine); }
		}

		public void RepositionDataLineZ () {
			for (int i = 0; i < dataLines.Count; i++) {
				DataLine newDataLine = dataLines[i];
				// The z value is CurrentLevel × 4 + 2.5; for example, level 2 gives 10.5. Only
				// root local z changes, and the chain follows it.
				newDataLine.RepositionZ (UnityEngine.Random.Range (0f, 1f) > 0.8f ? Level.level.CurrentLevel * 4 + 2.5f : Level.level.CurrentLevel * 4 + 2.5f);
			}
		}

		/// <summary>
		/// Every band gets the current gradient end colour with its own random alpha from
		/// alphaRange, and all sprites within a band share that colour.
		/// </summary>
		public void Recolor () {
			Color bkgColor = BkgBlurAndGradient.instance.GradientEndColor;

			for (int i = 0; i < dataLines.Count; i++) {
				dataLines[i].Recolor (new Color (bkgColor.r, bkgColor.g, bkgColor.b, UnityEngine.Random.Range (alphaRange.x, alphaRange.y)));
			}
		}
	}
