using UnityEngine;

/// <summary>
/// Once the player is within range it steers toward them with eased angle and speed. It explodes on
/// hitting the player or another Follow, on level complete, or when its timer runs out.
/// </summary>
public class Follow : MonoBehaviour {
	/// <summary>
	/// This stays false until the first ResetToStartPoint runs CheckIfActivate, so it never chases
	/// before then.
	/// </summary>
	bool shouldActivate; // this means that the star must be showing before it will activate. So if you start on a level later than this star and dont reappear it, do not activate
	bool canCheckForPlayer;

	Transform myTransform;

	tk2dSprite[] platformLayers = new tk2dSprite[0]; // layer0 = circle, layer1 = theDark, layer 2 = pupil, layer 3 = theDark,  then tween clamp & starColor
	Color[] platformColors = new Color[0];
	float endScale = 4f;

	ParticleSystem particleSystem;
	ParticleSystem.EmissionModule particleSystemEm;
	ParticleSystem explodeParticleSystem;
	ParticleSystem.EmissionModule explodeEm;

	float distanceToActivate;
	bool active;

	Transform player;

	Ease easedAngle = new Ease(0f,true);
	float moveAngle;

	Ease speed = new Ease(0f);

	new Collider2D collider;
	Rigidbody2D rb;

	bool exploded = false;
	Timer explodeTimer;

	AudioObject audioObjectActivation;
	AudioObject audioObject;

	float gn = DeveloperSettings.goldenNumber;

	bool onCurrentLevel = false;

	Transform eyeBack;
	Transform pupil;

	bool isWhite = false;

	void Awake(){
		collider = gameObject.GetComponent<Collider2D>();
		rb = gameObject.GetComponent<Rigidbody2D>();

		// get reference to all tk2dSprites in the platform
		platformLayers = GetComponentsInChildren<tk2dSprite>();
		SetPlatformColors();
		Helpers.SortLayers(platformLayers,0f);

		platformLayers[5].transform.localPosition = new Vector3(0,0,-0.01f); // in front of eye back
		
		myTransform = transform;

		eyeBack = transform.FindChild("eyeBack");
		pupil = eyeBack.FindChild("Pupil");

		// The activation radius and the chase speed are both scaled by goldenNumber.
		distanceToActivate = 250f*gn;

		particleSystem = myTransform.FindChild("Particle System").GetComponent<ParticleSystem>();
		particleSystem.startColor = ColorSchemes.colorSchemes.GetColor("darkDust",false);
		particleSystemEm = particleSystem.emission;

		explodeParticleSystem = myTransform.FindChild("Platform Explode Particles").GetComponent<ParticleSystem>();
		explodeParticleSystem.startColor = ColorSchemes.colorSchemes.GetColor("darkDust",false); // maybe make it the same as the level background color
		explodeEm = explodeParticleSystem.emission;

		AnimateCircle();

		ShowEye(false);

		// canCheckForPlayer only turns on after the player's spawn animation, so nothing chases
		// during it.
		Level.level.levelInPlayDelegate += OnPlayerSpawned;
	}

	void OnPlayerSpawned(){ // listening for when player finishes its spawn animation
		canCheckForPlayer = true;
	}

	void CheckIfActivate(){
		// Explode disables the collider. After a reset, a follower that has exploded therefore
		// reads as not activatable.
		shouldActivate = collider.enabled;
	}

	void ShowEye(bool cond){
		if(cond){
			Helpers.SpriteAlpha(platformLayers[4],1f);
			Helpers.SpriteAlpha(platformLayers[5],1f);
		} else{
			Helpers.SpriteAlpha(platformLayers[4],0f);
			Helpers.SpriteAlpha(platformLayers[5],0f);
		}
	}

	/// <summary>
	/// Activate's timer calls this 6 times. Starting from normal, it ends on normal: white, normal,
	/// white, normal, white, normal.
	/// </summary>
	void SwapColor(){
		// quickly change between white and red
		// use normal platform colors for element colors

		if(isWhite){
			SetNormal();
		} else{
			SetWhite();
		}

		isWhite = !isWhite;
				
	}

	void SetPlatformColors(){
		// use this function to initially set colors and for transitioning

		platformColors = new Color[]{ColorSchemes.colorSchemes.GetColor("warp",false),
										ColorSchemes.colorSchemes.GetColor("spikeyLayer01",false),
										ColorSchemes.colorSchemes.GetColor("platformLayer01",false), 
										ColorSchemes.colorSchemes.GetColor("darkDust",false),
										ColorSchemes.colorSchemes.GetColor("spikeyEye01",false), 
										ColorSchemes.colorSchemes.GetColor("spikeyEye02",false)
										};

		for(int i=0; i<platformLayers.Length; i++){
			platformLayers[i].color = platformColors[i];
		}
	}

	void SetNormal(){
		// use this function to initially set colors and for transitioning
		platformLayers[1].color = ColorSchemes.colorSchemes.GetColor("spikeyLayer01",false); // use for flash as well
		platformLayers[2].color = ColorSchemes.colorSchemes.GetColor("platformLayer01",false); 
		platformLayers[3].color = ColorSchemes.colorSchemes.GetColor("darkDust",false);
		platformLayers[4].color = ColorSchemes.colorSchemes.GetColor("spikeyEye01",false); 
		platformLayers[5].color = ColorSchemes.colorSchemes.GetColor("spikeyEye02",false);
	}

	/// <summary>
	/// Every listed layer takes spikeyEye01 whatever the local name says.
	/// </summary>
	void SetWhite(){
		Color warpColor = ColorSchemes.colorSchemes.GetColor("spikeyEye01",false);
		// use this function to initially set colors and for transitioning
		platformLayers[1].color = warpColor; // use for flash as well
		platformLayers[2].color = warpColor; 
		platformLayers[3].color = warpColor;
		platformLayers[4].color = warpColor; 
		platformLayers[5].color = warpColor;
	}

	public void Transitioning(float lerp){
		// Layer 0 is skipped so the circle's own color and alpha handling are left alone.
		for(int i=1; i<platformLayers.Length; i++){
			platformLayers[i].color = Color.Lerp(BkgBlurAndGradient.instance.GradientEndColor, platformColors[i], lerp);
		}
	}

	void SetPlatformAlphas(float a){
		// Layer 0 is excluded. Its alpha is driven by AnimateCircle and turned off in Activate.
		for(int i=1; i<platformLayers.Length; i++){
			Helpers.SpriteAlpha(platformLayers[i],a);
		}
	}

	void Update(){
		if((shouldActivate && canCheckForPlayer) && Level.level.CurrentPlayer){
			if(!player){
				player = Level.level.CurrentPlayer.transform;
			}

			if(!active){
				float distance = Vector3.Distance(player.position,myTransform.position);
				if(distance<=distanceToActivate){
					Activate();
				}
				// Returning here skips speed.GetEased, so speed only ramps once the follower is
				// active.
				return;
			} else{
				if(exploded){
					// Holds still while the explode tweens play.
					rb.velocity = Vector2.zero;
				} else{
					float angle = Helpers.AngleOf(player.position,myTransform.position)+180f; // get angle (+ 180 so that its bounded from 0-360, not -180 to 180), so Lerp can apply correctly
					easedAngle.Actual = angle; // every update set the easedAngle to the new angle
					easedAngle.GetEased(0.055f);
					moveAngle = easedAngle.Eased;

					// Speed eases toward 600*gn through GetEased at the end of Update, so the
					// chase builds up from zero.
					speed.Actual = 600f*gn;
					Vector2 p = Helpers.GetPower(moveAngle,speed.Eased); // sets to eased Hypot 

					rb.velocity = p;
					
					// angle+180 cancels the earlier +180 offset. The eye shifts 0.5 along that
					// direction and the pupil's y is squashed to 3%.
					Vector2 pupilMove = Helpers.GetPower(angle+180f,0.5f);
					eyeBack.localPosition = new Vector3(pupilMove.x,pupilMove.y,0);
					pupil.localPosition = new Vector3(pupilMove.x,pupilMove.y*0.03f,-1);
				}
			}
			speed.GetEased(0.01f);
		}
	}

	void Activate(){
		// animate color
		TimerManager.CreateTimer(SwapColor,30f,6);

		active = true;
		Helpers.SpriteAlpha(platformLayers[0],0f); // turn circle color off

		if(audioObject){ // this must happen before audioManager so it can assign a new reference
			audioObject.Stop();
			audioObject = null;
		}

		if(audioObjectActivation){ // this must happen before audioManager so it can assign a new reference
			audioObjectActivation.Stop();
			audioObjectActivation = null;
		}

		audioObjectActivation = AudioManager.PlayClipAndReturn("activateFollower0"+Random.Range(1,3),true,false,myTransform,false); // assign reference to audioObject BEFORE function so that clip wont have time to stop if clip.length is shorter than time it takes to run function
		audioObject = AudioManager.PlayClipAndReturn("follower0"+Random.Range(1,3),true,false,myTransform,true); // assign reference to audioObject BEFORE function so that clip wont have time to stop if clip.length is shorter than time it takes to run function

		ShowEye(true);

		float angle = Helpers.AngleOf(player.position,myTransform.position)+180f; // get angle (+ 180 so that its bounded from 0-360, not -180 to 180), so Lerp can apply correctly
		easedAngle = new Ease(angle,true); // every update set the easedAngle to the new angle, do not reset from 0 because angle should not lerp in from 0 to current angle of player

		// Self-destructs after 4000 unless something else explodes it first. ResetToStartPoint
		// cancels this timer.
		explodeTimer = TimerManager.CreateTimer(Explode,4000f); // must be set AFTER player=Level.level.Player, because when the level is restarted, player is destroyed and working with timers at the same time as gameObject destruction can cause issues

		particleSystemEm.enabled = true; // we want to emit warp colored particles
		particleSystem.Play();
	}

	public void AnimateCircle(){
		if(active){ // first of all check if active and stop
			return;
		}				

		// Each pulse restarts at 0.1. The oncomplete calls this again, so it loops while inactive
		// and on the current level.
		platformLayers[0].transform.localScale = Vector2.one*0.1f;

		// need to check if the star is possible to actually collect (this is not working when its instantiated later as it is when player dies (instantiated in Star.cs)) -- works now that its in in scale instead of localScale
		if(onCurrentLevel){ // must be both not active and on the current level
			iTween.ScaleTo(platformLayers[0].gameObject,iTween.Hash("scale",new Vector3(endScale,endScale,1f),"time",0.75f,"easetype",iTween.EaseType.easeInQuad,"onupdate","AnimateCircleUpdate","onupdatetarget",gameObject,"oncomplete","AnimateCircle","oncompletetarget",gameObject));
		}
	}

	void AnimateCircleUpdate(){
		if(active){ // do not animate alpha if the star has been collected
			return;
		}

		// Alpha goes from 1 at scale 0.1 to 0 at endScale 4. At scale 2.05 it is 0.5.
		Helpers.SpriteAlpha(platformLayers[0],Mathf.Lerp(1f,0f,Mathf.InverseLerp(0.1f,endScale,platformLayers[0].transform.localScale.x)));
	}

	void OnTriggerEnter2D(Collider2D other){
		if(other.tag=="Player"){
			Explode();
			other.GetComponent<PlayerScript>().Die(false,false); // no particle effect
		} else if(other.tag=="Follow"){ // collides with other spikeyTriangles
			Explode();
			other.GetComponent<Follow>().Explode();
		}
	}

	public void OnLevelComplete(){
		Explode();
	}

	public void Explode(){ // this is for spiderlings to get rid of all other triangles
		// This guard makes Explode run once. When two followers collide, each triggers and calls
		// Explode on both, and the repeat calls return here.
		if(exploded){ // do nothing if the level has already been completed
			return;
		}
		exploded = true;

		if(audioObject){ // this must happen before audioManager so it can assign a new reference
			audioObject.Stop();
			audioObject = null;
		}

		if(audioObjectActivation){ // this must happen before audioManager so it can assign a new reference
			audioObjectActivation.Stop();
			audioObjectActivation = null;
		}

		audioObject = AudioManager.PlayClipAndReturn("explode0"+Random.Range(1,5),false,false,myTransform,false); // assign reference to audioObject BEFORE function so that clip wont have time to stop if clip.length is shorter than time it takes to run function		

		// No more triggers after this. CheckIfActivate later reads the disabled collider.
		GetComponent<Collider2D>().enabled = false;
		// This is a two-stage burst: a quick shrink to 0.5 over 0.05, then ExplodePart2 grows it
		// to 16.
		iTween.ScaleTo(gameObject,iTween.Hash("scale",new Vector3(0.5f,0.5f,1f),"time",0.05f,"easetype",iTween.EaseType.easeOutQuad,"oncomplete","ExplodePart2"));

		// emit warp particles
		particleSystemEm.enabled = false;
		particleSystem.Stop();

		explodeEm.enabled = false;
		// Clearing before Play restarts the burst from empty even if an earlier one is still
		// alive.
		explodeParticleSystem.Clear();
		
		explodeEm.enabled = true;
		explodeParticleSystem.Play();
	}

	public void OnLevelStart(){
		// need to check if the star is possible to actually collect or not
		onCurrentLevel = true;
		AnimateCircle();
	}

	void ExplodePart2(){ // expand and fade out
		iTween.ScaleTo(gameObject,iTween.Hash("scale",new Vector3(16f,16f,1f),"time",0.3f,"easetype",iTween.EaseType.easeInOutQuad,"onupdate","ExplodePart2Update"));
	}

	void ExplodePart2Update(){ // expand and fade out
		// Alpha is 1 at scale 0, 0.5 at scale 8 and 0 at scale 16. Starting from 0.5 it is about
		// 0.97.
		SetPlatformAlphas(Mathf.InverseLerp(16f,0f,myTransform.localScale.x));
	}

	public void ResetToStartPoint(){
		// this function is called every time the level restarts, use this to put the platform back in its intial state

		if(audioObject){ // on reset we must stop this
			audioObject.Stop(); 
			audioObject = null;
		}

		if(audioObjectActivation){ // on reset we must stop this
			audioObjectActivation.Stop(); 
			audioObjectActivation = null;
		}

		onCurrentLevel = false;
		canCheckForPlayer = false;

		// A fresh Ease so the next chase ramps up from zero again.
		speed = new Ease(0f); 
		rb.velocity = Vector2.zero;

		if(explodeTimer!=null){ // cancel timer that tells follow to explode if player doesnt reach it in time
			explodeTimer.Cancel();
		}

		SetPlatformColors();
		
		particleSystemEm.enabled = false; // turn off trail/sparkle particles
		particleSystem.Stop();

		active = false;

		// Needs active already false, or AnimateCircle returns at once. With onCurrentLevel false
		// it only resets the circle scale, and the pulse restarts from OnLevelStart.
		AnimateCircle();

		// Undoes the explode scale tweens.
		myTransform.localScale = Vector3.one;

		SetPlatformAlphas(1);

		ShowEye(false);

		exploded = false; // set exploded to false so that next time the platform is activated it can check if its broken from explosions

		CheckIfActivate(); // now check again if the follow should show up on this level. If not, dont activate it when touching the player

		isWhite = false;
	}

	void OnDestroy(){ // must stop all audio when destroyed
		if(audioObject){ // on reset we must stop this
			audioObject.Stop(); 
			audioObject = null;
		}

		if(audioObjectActivation){ // on reset we must stop this
			audioObjectActivation.Stop(); 
			audioObjectActivation = null;
		}
		
		// Keeps the level delegate from calling into this destroyed object.
		Level.level.levelInPlayDelegate -= OnPlayerSpawned;
	}

}
