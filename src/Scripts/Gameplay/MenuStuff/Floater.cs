using UnityEngine;

/// <summary>
/// Menu figure that drifts around its centre, jitters its shield and randomly plays a shock
/// animation.
/// </summary>
public class Floater : MonoBehaviour
{
    #region CLASSES

    #endregion

    #region PUBLIC AND SERIALIZED VARIABLES

    bool cageVibrates = true;    // whether shield animates
    bool playerDrifts = true;    // whether the player floats around
    bool canShock = true;    // whether the player can zap

    #endregion

    #region PRIVATE AND PROTECTED VARIABLES

    float gn = DeveloperSettings.goldenNumber;  // golden number

    Transform myTransform;  // transform to bound script to
    Transform bodyTransform;    // transform to control the body

    // sprites
    tk2dSprite shockSprite; // shock sprite

    // lists
    System.Collections.Generic.List<Transform> layers = new System.Collections.Generic.List<Transform>(); // transforms of the layers
    System.Collections.Generic.List<tk2dSprite> layerSprites = new System.Collections.Generic.List<tk2dSprite>();  // sprites of the layers
    System.Collections.Generic.List<tk2dSpriteAnimator> layerSpriteAnimations = new System.Collections.Generic.List<tk2dSpriteAnimator>(); // animator components of layers

    Transform shield;   // the shield that wobbles
    tk2dSprite shieldSprite;    // shield sprite

    // random numbers
    float myAngle;  // the angle of this object around the object below
    float minRotationSpeed = 1f;    // minimum speed the object can orbit
    float maxRotationSpeed = 4f;    // maximum speed the object can orbit
    float maxDistance = 20f;    // the furthest it can initially get pushed from its centre
    Ease myRotationSpeed;   // speed of orbit
    Ease myDistance;    // how far from its centre
    Timer randomTimer;  // timer for getting new values for orbit

    Timer animateTimer; // timer for getting new values for orbit

    // shock
    int myTime; // amount of time until next shock
    int particleCount = 5;  // shows amount of spark particles
    bool isShocked; // whether it's currently shocked
    int frameNum = 1;   // frame of animation

    Color[] playerLayerColors = new Color[7];    // colors of player layers
    Color lightDust;    // color of base layer
    Color bgLayer01;    // color of certain points of the shock animation
    Color warpColor;    // color of shield

    #endregion

    #region PRIVATE METHODS

    void Start() {  // sets all the initial values
        // add randomisation based on golden number
        lightDust = ColorSchemes.colorSchemes.GetColor("lightDust", false);
        bgLayer01 = ColorSchemes.colorSchemes.GetColor("bgLayer01", false);
        warpColor = ColorSchemes.colorSchemes.GetColor("warp", false);
        // Scaled once here, so the orbit offset ranges over plus or minus 20 × gn.
        maxDistance *= gn;

        // setup transforms
        myTransform = transform;
        myTransform.localScale = Vector3.one * 0.5f;
        bodyTransform = myTransform.FindChild("Body");
        shockSprite = bodyTransform.FindChild("Shock").GetComponent<tk2dSprite>();
        // Index 0 of layers and layerSprites is the Shock sprite. Layer1 to Layer7 sit at indices
        // 1 to 7.
        layers.Add(bodyTransform.FindChild("Shock"));
        layerSprites.Add(shockSprite);

        // make shock larger
        bodyTransform.FindChild("Shock").localScale = Vector3.one * 2f;
        shockSprite.GetComponent<Renderer>().enabled = false;


        // get player main layer colors and set up transforms and sprites
        for (int i = 1; i <= 7; i++) {
            layers.Add(bodyTransform.FindChild("Layer" + i));
            layerSprites.Add(layers[i].GetComponent<tk2dSprite>());
            // layerSpriteAnimations has no Shock entry, so its index i belongs to layers[i + 1].
            layerSpriteAnimations.Add(layers[i].GetComponent<tk2dSpriteAnimator>());
            // Colour slots are offset by one from layerSprites: playerLayerColors[0] goes to
            // layerSprites[1].
            playerLayerColors[i - 1] = ColorSchemes.colorSchemes.GetColor("playerLayer0" + i, false);
        }

        // set layers so they're not inside eachother
        Helpers.SortLayers(layerSprites.ToArray(), 0);

        // setup shield
        shield = myTransform.FindChild("Shield");
        shieldSprite = shield.GetComponent<tk2dSprite>();

        SetColor(); // change colors

        // randomise orbit and timers
        myAngle = Helpers.RandomAngle();
        myRotationSpeed = new Ease(Random.Range(minRotationSpeed, maxRotationSpeed));
        myDistance = new Ease(Random.Range(-maxDistance, maxDistance));
        randomTimer = TimerManager.CreateTimer(SetRandoms, 1000, 9999);

        InitaliseAnimation();
    }

    // start animating
    void InitaliseAnimation() {
        // set all the layers to run
        for (int i = 0; i < 7; i++) {
            // Animation i plays on Layer(i + 1), e.g. index 0 plays floatLayer01.
            layerSpriteAnimations[i].Play("floatLayer0" + (i + 1));
        }
    }

    // used in punch animations to change float to something different
    void Freedom() {
        // set all the layers to run
        for (int i = 0; i < 7; i++) {
            layerSpriteAnimations[i].Play("specialJump01SlowLayer0" + (i + 1));
        }

        // hide the last layer
        layers[7].gameObject.SetActive(false);
    }

    // animates float to shock animation
    void SetShock() {
        // set all the layers to run shock
        for (int i = 0; i < 7; i++) {
            layerSpriteAnimations[i].Play("shockLayer0" + (i + 1));
        }
    }

    void showElectric(bool cond) {
        shockSprite.GetComponent<Renderer>().enabled = cond;
    }

    // spark visuals for the shock
    void showSparks(bool cond) {

    }

    // toggles the shock state and its visuals
    void SingleShock() {
        // toggle
        isShocked = !isShocked;

        // change visuals accordingly
        showElectric(isShocked);
        showSparks(isShocked);

        if(isShocked) {
            SetShock();
            SetShockColor();
        } else {
            InitaliseAnimation();
            SetColor();
        } 
    }

    // shock animation, calles single shock for as many amounts of frames
    void Shock() {
        // Integer Random.Range(1, 3) gives 1 or 2, so this is 2 or 4 toggles. An even count always
        // ends unshocked.
        int myFrameAmount = Random.Range(1, 3) * 2;
        // Forces the first toggle to switch the shock on.
        isShocked = false;  // reset so even odd frame sequence can work
        TimerManager.CreateTimer(SingleShock, 60, myFrameAmount);
    }

    // gives new randomised numbers that dictates orbit
    void SetRandoms() {
        // random chance for new values
        if (Random.value > 0.5f) {
            // Speed and distance each get a new target about half the time. The eases then glide
            // towards it.
            myRotationSpeed.Actual = Random.Range(minRotationSpeed, maxRotationSpeed);
        }

        if (Random.value > 0.5f) {
            myDistance.Actual = Random.Range(-maxDistance, maxDistance);
        }

        // shock animation random
        if (canShock && Random.value > 0.66f) {
            Shock();
        } 
    }

    // sets colors based on player's default skin
    void SetColor() {
        layerSprites[0].color = lightDust;
        for (int i = 1; i <= 7; i++) {
            layerSprites[i].color = playerLayerColors[i - 1];
        }
        shieldSprite.color = warpColor;
    }

    // special set for shock animation
    void SetShockColor() {
        // Layer 4 keeps lightDust and the other body layers switch to bgLayer01. The Shock sprite
        // at index 0 is left unchanged.
        for (int i = 1; i <= 7; i++) {
            if(i == 4) {
                layerSprites[i].color = lightDust;
            } else {
                layerSprites[i].color = bgLayer01;
            }
            
        }
    }

    // toggles shield visibility
    void ToggleShield() {
        shield.gameObject.SetActive(!shield.gameObject.activeSelf);
    }

    // makes shield show then retract, on level 5 the float animation changes
    public void OnPunch() {
        // Counting the immediate toggle, level 5 toggles 7 times and ends opposite to its start.
        // Other levels toggle 16 times and end where they began, if every timed call fires.
        canShock = false;
        ToggleShield();

        if (Level.level.CurrentLevel == 5) {
            TimerManager.CreateTimer(ToggleShield, 100, 6);

            Freedom();
        } else {
            TimerManager.CreateTimer(ToggleShield, 100, 15);
        }
    }

    void Update() {
        // move the body of float based on its variables
        if (playerDrifts) {
            // get reaction from each ease
            myRotationSpeed.GetEased(0.1f);
            myDistance.GetEased(0.02f);

            // affect angle
            myAngle -= myRotationSpeed.Eased;

            // place body based on dynamic circle calulation
            Vector2 circlePosition = Helpers.GetPower(myAngle, myDistance.Eased);
            bodyTransform.localPosition = new Vector3(circlePosition.x, circlePosition.y, 0);
        }

        // if cage is vibrating, give it move speed based on direction then apply it
        if (cageVibrates) {
            // local values
            float localAngle = Helpers.RandomAngle();
            // The jitter radius is 0 to 4 × gn. The integer range -20 to 19 gives tilts of -2.0 to
            // 1.9 degrees.
            float localDistanceToMove = Random.value * 2;
            Vector2 orbit = Helpers.GetPower(localAngle, localDistanceToMove * gn * 2);

            // set position
            shield.localPosition = new Vector3(orbit.x, orbit.y, 0);

            // set rotation
            shield.eulerAngles = new Vector3(0, 0, Random.Range(-20, 20) * 0.1f);
        }
    }
    
    void OnDestroy() {
        // Cancels the repeating timer so it cannot call into a destroyed object.
        if (randomTimer)
            randomTimer.Cancel();
        if (animateTimer)
            animateTimer.Cancel();
    }

    #endregion

    #region GETTERS AND SETTERS



    #endregion

    #region COROUTINES



    #endregion
}
