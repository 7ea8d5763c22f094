using UnityEngine;

// One pixel of GridParticles' pool: when activated it lights up at its grid position and fades out. A pixel given
// a direction passes the light on to the next grid cell that way after a few frames, for as many cells as its life.
// When it has faded it frees its grid position and can be used again.
public class GridPixel : MonoBehaviour
{
    public int id;
    public GameObject pixelGameObject;

    const float fadePerFrame = 0.04f;   // fully faded after 25 frames
    const float framesToPass = 2f;

    Transform myTransform;
    tk2dSprite sprite;
    Color color = Color.white;
    Vector2 gridPos;
    bool active;
    float alpha;
    bool hasDirection;
    float direction;
    int life;
    float passTimer;

    void Awake() {
        pixelGameObject = gameObject;
        myTransform = transform;
        sprite = GetComponentInChildren<tk2dSprite>();
        ShowAlpha(0f);
    }

    public bool CanBeUsed() {
        return !active;
    }

    public void SetPos(Vector2 pos) {
        gridPos = pos;
        myTransform.localPosition = new Vector3(pos.x, pos.y, 0f);
    }

    public void Activate() {
        active = true;
        hasDirection = false;
        life = 0;
        passTimer = framesToPass;
        alpha = 1f;
        ShowAlpha(alpha);
    }

    public void GiveDirection(float angle) {
        hasDirection = true;
        direction = angle;
    }

    public void SetLife(int cells) {
        life = cells;
    }

    public void SetColor(Color c) {
        color = c;
        ShowAlpha(active ? alpha : 0f);
    }

    public void SetSize(float size) {
        myTransform.localScale = new Vector3(size, size, 1f);
    }

    public void Kill() {
        active = false;
        Destroy(gameObject);
    }

    void ShowAlpha(float a) {
        if (sprite != null) {
            sprite.color = new Color(color.r, color.g, color.b, color.a * a);
        }
    }

    void Update() {
        if (!active)
            return;

        if (hasDirection) {
            passTimer -= Helpers.CoronaDT;

            if (passTimer <= 0f) {
                hasDirection = false;
                GridParticles.instance.CheckDirection(gridPos, direction, life);
            }
        }

        alpha -= fadePerFrame * Helpers.CoronaDT;

        if (alpha <= 0f) {
            active = false;
            ShowAlpha(0f);
            GridParticles.instance.positions[id] = Vector2.zero;
        } else {
            ShowAlpha(alpha);
        }
    }
}
