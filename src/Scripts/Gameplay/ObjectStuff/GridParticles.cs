/*
 * Runs a singleton pool of GridPixel objects that light up cells of an integer grid around the
 * current level. Level callbacks rebuild the pool when a level starts and destroy it when the
 * level completes or the player dies. Land and Animation start pixels with a direction and a life
 * count, and CheckDirection continues such a pixel one cell onward. The positions array, indexed
 * by each pixel's id, records its last cell, so no two pixels are started on the same cell. Update
 * tracks the player's rounded cell and, on about 5% of frames, starts a random animation near it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GridParticles : MonoBehaviour
{
    public GameObject pixel;

    public static GridParticles instance;

    Transform player;
    int poolAmount = 100;
    bool hasSpawned;

    float gridSize = 1f;

    Vector2 playerPos = Vector2.zero;
    int surroundings = 3;

    public Vector2[] positions;

    List<GridPixel> pixels = new List<GridPixel>();

    void Awake() {
        // Any second instance destroys its own object, so the static instance always refers to the
        // first one.
        if(instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        Level.level.levelCompleteDelegate += ResetParticles;
        Level.level.levelStartDelegate += StartParticles;
        Level.level.playerDiedDelegate += ResetParticles;

        // Sized to poolAmount, because pixel ids run from 0 to poolAmount - 1 and index this
        // array.
        positions = new Vector2[poolAmount];
    }

    /// <summary>
    /// Returns true when no pixel has pos recorded, which means the cell is free; callers stop on
    /// false.
    /// </summary>
    bool CheckIsPositionUsed(Vector2 pos) {
        bool result = true;

        for(int i = 0; i < poolAmount; i++) {
            if(positions[i] == pos) {   // if we find it's already done
                result = false;
                break;
            }
        }

        return result;
    }

    void MakePrefabs() {
        // Clears the previous pool first, so repeated level starts never stack pools.
        KillPrefabs();

        // Reuses an existing GridPixels folder under the level object, or creates one, so the
        // pixels are parented to the current level.
        Transform existingFolder = Level.level.CurrentLevelObject.transform.FindChild("GridPixels");
        GameObject folder;
        if (existingFolder != null) {
            folder = existingFolder.gameObject;
        } else {
            folder = new GameObject();
            folder.name = "GridPixels";
            folder.transform.SetParent(Level.level.CurrentLevelObject.transform);
        }

        Vector3 offset = new Vector3(0, 0, 2);
        folder.transform.localPosition = offset;

        for(int i = 0; i < poolAmount; i++) {
            GameObject newPixel = Instantiate(pixel);
            pixels.Add(newPixel.GetComponent<GridPixel>());
            pixels[i].SetColor(ColorSchemes.colorSchemes.GetColor("lightShafts", false));
            pixels[i].SetSize(gridSize);
            pixels[i].id = i;
            positions[i] = Vector2.zero;
            newPixel.transform.SetParent(folder.transform);
        }
    }

    void SpawnLand() {
        // Picks 0, 90, 180 or 270 degrees.
        int randomAngle = Random.Range(0, 4) * 90;
        Land(Vector2.zero, randomAngle);
    }

    public void Spawn() {
        SpawnLand();
        // After the immediate landing, TimerManager is asked to call SpawnLand again with the
        // values 100 and 4.
        TimerManager.CreateTimer(SpawnLand, 100f, 4);
    }

    void KillPrefabs() {
        for (int i = 0; i < pixels.Count; i++) {
            if (pixels[i].pixelGameObject != null)
                pixels[i].Kill();
        }
      
        pixels.Clear();
    }

    void OnDestroy() {
        Level.level.levelCompleteDelegate -= ResetParticles;
        Level.level.levelStartDelegate -= StartParticles;
        Level.level.playerDiedDelegate -= ResetParticles;
    }
    
    void ResetParticles() {
        player = null;

        KillPrefabs();
    }

    void StartParticles() {
        MakePrefabs();

        player = Level.level.CurrentPlayer.transform;

        playerPos = Vector2.zero;

        hasSpawned = false;
    }

    GridPixel GetPixel() {
        for(int i = 0; i < pixels.Count; i++) {
            if(pixels[i].CanBeUsed()) {
                return pixels[i];
            }
        }

        // Returns null when every pixel is busy, and the callers then start nothing.
        return null;
    }

    void ActivatePixel(Vector2 pos) {
        if (!CheckIsPositionUsed(pos))
            return;

        GridPixel pixel = GetPixel();

        if(pixel != null) {
            positions[pixel.id] = pos;
            pixel.SetPos(pos);
            pixel.Activate();
        }
    }

    void ActivatePixelWithDirection(Vector2 pos, float angle, int life) {
        // A life below 1 ends a chain. Each started pixel gets life - 1, so a chain started with
        // 20 can take at most 20 steps.
        if (!CheckIsPositionUsed(pos) || life < 1)
            return;

        GridPixel pixel = GetPixel();

        if (pixel != null) {
            positions[pixel.id] = pos;
            pixel.SetPos(pos);
            pixel.Activate();
            pixel.GiveDirection(angle);
            pixel.SetLife(life - 1);
        }
    }

    public void CheckDirection(Vector2 pos, float angle, int life) {
        // Each component of the unit direction is rounded to -1, 0 or 1; for example, 0.71 becomes
        // 1, so a diagonal step moves one cell on both axes.
        Vector2 dir = Helpers.GetPower(angle, 1);
        dir.x = Mathf.Round(dir.x);
        dir.y = Mathf.Round(dir.y);

        ActivatePixelWithDirection(pos + dir, angle, life);
    }

    void UpdatePlayerPos() {
        Vector2 localPlayerPos = playerPos;
        ActivatePixel(localPlayerPos * gridSize);

        for (int i = -surroundings; i < surroundings; i++) {
            for (int j = -surroundings; j < surroundings; j++) {
                if (i == 0 || j == 0)
                    continue;

                if(Random.value > 0.85f) {
                    Vector2 pixelPos;
                    pixelPos.x = localPlayerPos.x + i;
                    pixelPos.y = localPlayerPos.y + j;

                    ActivatePixel(pixelPos);
                }
            }
        }
    }

    public void Land(Vector2 pos, float rot) {
        // Random.Range with integers excludes the upper bound, so the size is 1 or 2, which gives
        // a 3x3 or 5x5 square without its centre. The flow type is 1 or 2, and the life is 15 to
        // 29.
        int sizeOfLanding = Random.Range(1, 3); 
        int typeOfFlow = Random.Range(1, 3);
        int initialLife = Random.Range(15, 30);

        for (int i = -sizeOfLanding; i <= sizeOfLanding; i++) {
            for (int j = -sizeOfLanding; j <= sizeOfLanding; j++) {
                if (i == 0 && j == 0)
                    continue;

                Vector2 pixelPos;
                pixelPos.x = pos.x + i;
                pixelPos.y = pos.y + j;

                // Only cells within 80 degrees of rot - 90, measured from pos, start a pixel,
                // which gives roughly a half square.
                float angleDiff = Helpers.SmallestAngleDiff(Helpers.AngleOf(pos, pixelPos), rot - 90);

                if (typeOfFlow == 1) {
                    if (angleDiff >= -80 && angleDiff <= 80) {
                        ActivatePixelWithDirection(pixelPos * gridSize, rot - 90, initialLife);
                    }

                } else if (typeOfFlow == 2) {
                    if (angleDiff >= -80 && angleDiff <= 80) {
                        // Flow type 2 sends the two sides of that half outward in opposite
                        // directions, rot + 180 and rot.
                        if(angleDiff < 0) {
                            ActivatePixelWithDirection(pixelPos * gridSize, rot + 180, initialLife);
                        } else {
                            ActivatePixelWithDirection(pixelPos * gridSize, rot, initialLife);
                        }
                       
                    }
                }
            }
        }
    }

    void Animation() {
        // Picks a point up to 50.5 units from the player's cell.
        float distance = Random.value * 50.5f;
        float angle = Helpers.RandomAngle();

        Vector2 pos = playerPos * gridSize + Helpers.GetPower(angle, distance);

        int whichToDo = Random.Range(1, 3);

        if (whichToDo == 1) {
            int randomAngle = Random.Range(0, 4) * 90;
            // Type 1 starts three pixels one grid step apart along the diagonal, all moving the
            // same way with life 20.
            ActivatePixelWithDirection(pos, randomAngle, 20);
            ActivatePixelWithDirection(pos + new Vector2(gridSize, gridSize), randomAngle, 20);
            ActivatePixelWithDirection(pos + new Vector2(gridSize * 2, gridSize * 2), randomAngle, 20);
        } else if (whichToDo == 2) {
            int randomAngle = Random.Range(0, 4) * 90;
            ActivatePixelWithDirection(pos, randomAngle, 20);
        }
    }

    void Update() {
        if (player != null) {
            Vector2 newPos = player.localPosition;

            // Converts the position to whole grid cells; with gridSize 1, an x of 3.6 becomes 4.
            newPos.x = Mathf.Round(newPos.x / gridSize);
            newPos.y = Mathf.Round(newPos.y / gridSize);

            if (newPos != playerPos || !hasSpawned) {
                playerPos = newPos;
                hasSpawned = true;
            }

            if (Random.value > 0.95f) {
                Animation();
            }
        }
    }
}
