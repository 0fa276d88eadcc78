/*
 * Runs one archery level session: it holds the countdown timer, score, shot counters and game
 * state, and reacts to messages sent by name from the input, arrow, camera and level objects.
 * InitializeSession, called through NewSession, resets the session, and StartGameplay opens play
 * through NewShot, which moves the state to PrepareShot. OnShotReadyInput records when the charge
 * became full, and OnShootInput moves the state to Shot and stamps the release time. OnWillHit and
 * OnHit steer the target camera and score hits, and HandleNextShot or Update then either start
 * another shot or broadcast OnFinished or OnTimeout to the level. The timer counts down only
 * outside WaitStart, while no end condition is set and the camera is not on a target.
 */
using UnityEngine;
using System.Collections.Generic;

public class BM3_GameManager : MonoBehaviour
{
	/// <summary>
	/// Finished is set when every target has been hit and Timeout when gameplayTime runs out; None
	/// lets HandleNextShot start another shot.
	/// </summary>
	public enum GameOverTypes { None, Timeout, Finished };
	/// <summary>
	/// WaitStart halts Update both here and in BM3_Inputs; PrepareShot is the only state in which
	/// charging can start; Shot lasts from release until NewShot; HappySad is set once a timeout
	/// has been broadcast.
	/// </summary>
	public enum GameStates { WaitStart, Slideshow, PrepareShot, Shot, HappySad };
	
	// references
	protected BM3_CameraManager cameraManager;
	protected BM3_Interface interfaces;
	protected BM3_CameraStates cameraStates;
	protected PlayerAnimations playerAnim;
	protected ArrowsManager arrowsManager;
	protected GameObject playerRef;
	protected TargetsManager targetsManager;
	protected Target lastTarget;
	
	// state
	protected Vector3 shootDirection;	
	/// <summary>
	/// Makes Update send StartInterface exactly once, on the first frame in which canProcede is
	/// true.
	/// </summary>
	protected bool firstFrame  = true;
	protected bool firstShot = true;
	protected float nextBallTime = -1.0f;
	/// <summary>
	/// Stays -1 until the first full charge, so Update skips HandleBowNoise until then; it is also
	/// the reference point for the fast-shot bonus.
	/// </summary>
	protected float chargeReadyTime = -1.0f;
	/// <summary>
	/// The release time, used to ignore early hit predictions and to measure how quickly the shot
	/// was released after full charge.
	/// </summary>
	protected float shootTime = -1.0f;
	protected GameStates gameState;
	protected BM3_Inputs inputs;
	protected bool repeatShot = false;
	/// <summary>
	/// Seconds left in the level: set per level in InitializeSession, counted down in Update.
	/// </summary>
	protected float gameplayTime;
	protected GameOverTypes gameOverType;
	protected int score = 0;
	protected bool hurryUpPlayed = false;
	protected BM3_SoundsManager soundsManager;
	/// <summary>
	/// Lets HidePlayer and ShowPlayer act only when the player's visibility actually changes.
	/// </summary>
	protected bool playerHidden = false;
	
	// statistics
	protected int totArrowShot;
	/// <summary>
	/// Counts red and white hits on active targets and is compared with the targets manager total
	/// to finish the level.
	/// </summary>
	protected int targetsHit;
	protected int validShots;
	/// <summary>
	/// True when the last arrow struck an active target outside its red and white parts; cleared on
	/// every release.
	/// </summary>
	protected bool hitInvalidPart;
	
	// shot data
	protected bool hasHit = false;
	protected List<Target> activeTargets = new List<Target>();
		
	// fx
	public GameObject fxHitCircle_red;
	public GameObject fxHitCircle_white;
	public GameObject fxHitCircle_out;
	public GameObject fxHitLeaves_red;
	public GameObject fxHitSparkles;
	public bool canProcede;
	
	// -- properties
	public GameStates GameState{ get{ return gameState; } }
	public bool IsRepeatShot{ get { return repeatShot; } }
	public float GameplayTime { get { return gameplayTime; } }	
	public bool FirstShot{ get{ return firstShot; } }
	/// <summary>
	/// Truncated integer percentage: 3 valid shots out of 4 arrows gives 75. It returns 0 before
	/// any arrow is shot, so there is no division by zero.
	/// </summary>
	public int Accuracy{ get{ if(totArrowShot <= 0) return 0; else return (int)(((float)validShots/(float)totArrowShot) * 100); } }
	public GameOverTypes GameOverType{ get { return gameOverType; }}	
	public bool HitInvalidPart{ get{ return hitInvalidPart; } }	
	public int Score{ get{ return score; } set{ score = value; } }
	public int TargetsHit{ get{ return targetsHit; } }
	/// <summary>
	/// Remains -1 until StartGameplay records it; BM3_Inputs will not start charging within 0.1 s
	/// of this time.
	/// </summary>
	protected float startGameplayTime = -1.0f;
	public float StartGameplayTime{ get{ return startGameplayTime; } } 
	
	// ---------- messages ----------
	
	void GameplayTimeDownCheat()
	{
		// Takes five seconds off the remaining time; Update turns a value of zero or below into a
		// timeout.
		gameplayTime -= 5.0f;
	}
	
	void HidePlayer()
	{
		if(playerHidden == true)
			return;
		playerHidden = true;
		playerAnim.SendMessage("OnCharge", SendMessageOptions.DontRequireReceiver);
		playerRef.SetActiveRecursively(false);
	}
	
	void ShowPlayer()
	{
		if(playerHidden == false)
			return;
		playerHidden = false;
		playerRef.SetActiveRecursively(true);
		playerAnim.SendMessage("OnCharge");
	}
			
	void AddToScore(int scoreToAdd)
	{
		// The total is pushed to the interface even when zero points are added.
		score += scoreToAdd;	
		interfaces.SendMessage("UpdateScore", score);
	}
	
	void StartGameplay()
	{						
		NewShot(); 	
		
		startGameplayTime = TimeManager.Instance.MasterSource.TotalTime;
		
		interfaces.SendMessage("HideShowIngame", true);
		LevelRoot.Instance.BroadcastMessage("OnStartGameplay", SendMessageOptions.DontRequireReceiver); 
	}
	
	void InitializeSession()
	{
		// A level name with no case leaves gameplayTime at its previous value.
		switch(Application.loadedLevelName)
		{
		case "level_1": gameplayTime = 100.0f; break;
		case "level_2": gameplayTime = 120.0f; break;
		case "level_3": gameplayTime = 120.0f; break;
		case "level_4": gameplayTime = 120.0f; break;
		case "level_5": gameplayTime = 85.0f; break;
		case "level_6": gameplayTime = 95.0f; break;
		case "level_7": gameplayTime = 95.0f; break;
		case "level_8": gameplayTime = 95.0f; break;
		case "level_9": gameplayTime = 132.0f; break;
		case "level_10": gameplayTime = 116.0f; break;
		case "level_11": gameplayTime = 120.0f; break;
		case "level_12": gameplayTime = 120.0f; break;
		case "level_13": gameplayTime = 120.0f; break;
		case "level_14": gameplayTime = 120.0f; break;
		case "level_15": gameplayTime = 120.0f; break;
		case "level_16": gameplayTime = 105.0f; break;	
		}
		
		// The Accuracy counters restart each session, while targetsHit is cleared only in OnReset.
		totArrowShot = 0;
		validShots = 0;
		hitInvalidPart = false;
		playerHidden = false;
		hurryUpPlayed = false;
		LevelRoot.Instance.BroadcastMessage("OnInitSession");
	}
			
	// ---------- HANDLE EVENTS ----------
	
	// the arrow will intersect a target
	void OnWillHit(ArrowPhysics.FutureHit futureHit)
	{
		float totalTime = TimeManager.Instance.MasterSource.TotalTime; 
		// Predictions that arrive less than 0.18 s after the release are dropped, so the target
		// camera is not triggered as the arrow leaves the bow.
		if(totalTime - shootTime < 0.18f)
			return;   	
		
		string hitName = futureHit.hit.collider.name;
		// Ground and water are never framed by the target camera.
		if(hitName.Contains("Terrain") || hitName.Contains("GroundPlane") || hitName.Contains("Water"))
			return; 
		
		cameraManager.SendMessage("OnTargetCamera", futureHit); 
	}
	
	// the arrow hit a target
	void OnHit(RaycastHit hit)
	{			
		string hitName = hit.collider.name;
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// The Target is looked up on the collider's root object, so every part of one target
		// resolves to the same Target.
		lastTarget = hit.collider.transform.root.gameObject.GetComponent<Target>();
		
		// terrain
		if(hitName.Contains("Terrain") || hitName.Contains("GroundPlane"))
		{ 								
			// signal to the arrows manager the terrain collision to show the gfx of the arrows
			hasHit = true;
			arrowsManager.SendMessage("OnHitTerrain");
											
			// While the target camera is active, the next shot is not started here.
			if(cameraManager.CamState != BM3_CameraManager.CamStates.target)
			{
				NewShot();
			}				
		}	
		else if(hitName.Contains("Water"))
		{
			// signal to the arrows manager the water collision to show the gfx of the arrows
			arrowsManager.SendMessage("OnHitWater");				
			hasHit = true;				
		}
		else if(hitName.Contains("backplane"))
		{
			// signal to the arrows manager the terrain collision
			// to show the gfx of the arrows
			arrowsManager.SendMessage("OnHitBackPlane");
			
			// A backplane hit on an active target counts as a miss: it shows the outer effect and
			// the miss text and gives no score.
			if(lastTarget.IsActiveTarget)
			{
				AddBackExplosion(hit);
				interfaces.CreateBadFlyier("{ingame_miss}",(int)(Screen.width * 0.5f));
			}
			
			// A rebounded arrow never retargets the camera, and targets whose targetsNum is -1
			// never take the camera.
			if(arrowsManager.Rebounded == false)
			{
				// if is not already focused
				if(lastTarget.targetsNum > -1)
				{
					// Retargets when the camera is not on a target yet, or is on a target whose
					// root name differs from the one just hit; && binds tighter than ||.
					if(cameraManager.CamState != BM3_CameraManager.CamStates.target ||
						cameraManager.CamState == BM3_CameraManager.CamStates.target && cameraStates.FutureHit.hit.transform.root.name != hit.collider.transform.root.name)
					{
						// create a futurehit
						ArrowPhysics.FutureHit futureHit = new ArrowPhysics.FutureHit(hit, totalTime);						
						// switch to target camera
						cameraManager.SendMessage("OnTargetCamera", futureHit);	
					}
				}
			}		
			
			hasHit = true;				
		}
		else
		{
			if(arrowsManager.Rebounded == false)
			{
				// if is not already focused
				if(lastTarget.targetsNum > -1)
				{
					if(cameraManager.CamState != BM3_CameraManager.CamStates.target ||
						cameraManager.CamState == BM3_CameraManager.CamStates.target && cameraStates.FutureHit.hit.transform.root.name != hit.collider.transform.root.name)
					{
						// create a futurehit
						ArrowPhysics.FutureHit futureHit = new ArrowPhysics.FutureHit(hit, totalTime);						
						// switch to target camera
						cameraManager.SendMessage("OnTargetCamera", futureHit);	
					}
				}
			}
			
			// hasHit is set even for inactive targets, although those add no points.
			hitInvalidPart = false;
			hasHit = true;
						
			// check the intersected object name to find out which part of the target we hit
			// calculate the scoring				
			bool assignTargetScoreBonus = false;
			int arrowTargetScore = 0;			
			if(lastTarget.IsActiveTarget)
			{
				// The part that was hit is told apart by collider name; red is tested first, so a
				// name that contains both strings scores as red.
				if(hitName.Contains("center_red_target"))
				{
					targetsHit++;
					validShots++;
					
					arrowTargetScore = 500;
					// Only a red hit plays the fast-shot sound, although a white hit also receives
					// the bonus.
					assignTargetScoreBonus = true;
					
					interfaces.CreateTextFlyier(arrowTargetScore.ToString(), 240);

					// create explosion
					AddRedHitExplosion(hit);

					if(lastTarget.notifyRedWhiteHit == true)
						LevelRoot.Instance.BroadcastMessage("OnRedHit");
				}
				else if(hitName.Contains("white_part"))
				{	
					arrowTargetScore = 200;
					targetsHit++;
					validShots++;
							
					interfaces.CreateTextFlyier(arrowTargetScore.ToString(), 240);

					AddWhiteExplosion(hit);

					if(lastTarget.notifyRedWhiteHit == true)
						LevelRoot.Instance.BroadcastMessage("OnWhiteHit");
				}
				else
				{
					hitInvalidPart = true;					
				}
			}
						
			// fast shooting bonus score check		
			int fastShotBonus = 0;
			// Misses and invalid parts never earn the speed bonus.
			if(arrowTargetScore > 0)				
			{
				// calculate delta shoot time with the ready shot time
				float deltaShootTime = shootTime - chargeReadyTime;
				// Example: charge ready at 10.0 and released at 10.6 gives 0.6, which earns 200; a
				// delay of 1.4 s or more earns nothing.
				if(deltaShootTime < 0.4f )
					fastShotBonus = 500;
				else if(deltaShootTime < 0.9f)
					fastShotBonus = 200;
				else if(deltaShootTime < 1.4f)
					fastShotBonus = 100;				
				
				if(fastShotBonus > 0)				
				{
					interfaces.CreateFastShotFlyier("{ingame_fast_shot}" + "+" + fastShotBonus, 325);

					if(assignTargetScoreBonus == true)
						soundsManager.SendMessage("PlayFastShotSound");
				}				
			}
			
			// grand total of the two bonuses
			AddToScore(arrowTargetScore + fastShotBonus);							
			
			// tell the target it was hit
			hit.collider.gameObject.transform.root.BroadcastMessage("OnHit", hit);
			
			// tell the arrows manager the data about the target's arrow
			arrowsManager.SendMessage("OnHit", lastTarget.ArrowHitData);
											
			// HandleNextShot reads Finished and broadcasts OnFinished instead of starting a new
			// shot.
			if(targetsHit >= targetsManager.TotalTargetsCount)
			{
				gameOverType = GameOverTypes.Finished;				
			}
		}
	}
	
	/// <summary>
	/// A root name that contains "night" gets sparkles only; any other level gets the red circle
	/// plus leaves. Every effect is destroyed after 5.5 s.
	/// </summary>
	void AddRedHitExplosion(RaycastHit hit)
	{
		Transform fx;
		// night scene
		if(hit.transform.root.name.Contains("night"))
		{
			// create new animation effect
			fx = (Instantiate(fxHitSparkles) as GameObject).transform;
			// set new explosion position
			fx.position = hit.point;
			// destroy the effect sometime later
			GameObject.Destroy(fx.gameObject, 5.5f);
		}
		// normal level
		else
		{
			// create new animation effect
			fx = (Instantiate(fxHitCircle_red) as GameObject).transform;
			// set new explosion position
			fx.position = hit.point;
			// destroy the effect sometime later
			GameObject.Destroy(fx.gameObject, 5.5f);
			
			// create new animation effect
			Transform fx2 = (Instantiate(fxHitLeaves_red) as GameObject).transform;
			// set new explosion position
			fx2.position = hit.point;
			// destroy the effect sometime later
			GameObject.Destroy(fx2.gameObject, 5.5f);
		}
	}
	
	void AddWhiteExplosion(RaycastHit hit)
	{
		// create new animation effect
		Transform fx = (Instantiate(fxHitCircle_white) as GameObject).transform;
		// set new explosion position
		fx.position = hit.point;
		// destroy the effect sometime later
		GameObject.Destroy(fx.gameObject, 5.5f);
	}
	
	void AddBackExplosion(RaycastHit hit)
	{
		// create new animation effect
		Transform fx = (Instantiate(fxHitCircle_out) as GameObject).transform;
		// set new explosion position
		fx.position = hit.point;
		// destroy the effect sometime later
		GameObject.Destroy(fx.gameObject, 5.5f);
	}
	
	void NewSession()
	{
		// Resets the session counters and timer, starts the camera slideshow and hides the player.
		InitializeSession();
		cameraManager.SendMessage("OnStartSlideShow");
		HidePlayer();
	}
	
	void OnStartChargingInput()
	{
	}		
	
	void OnShotReadyInput()
	{
		// From this moment, Update feeds HandleBowNoise every frame, so the aim drifts more the
		// longer a full charge is held.
		chargeReadyTime = TimeManager.Instance.MasterSource.TotalTime;
		cameraStates.SendMessage("StartCameraNoise");
	}
	
	void OnReset()
	{
		// Returning to WaitStart stops the timer and the input; totArrowShot and validShots are
		// cleared only by InitializeSession.
		gameState = GameStates.WaitStart;
				
		targetsHit = 0;
		hitInvalidPart = false;
		playerHidden = false;
		hurryUpPlayed = false;
				
		// stop music
		SoundsManager.Instance.SendMessage("StopMusicSource");
		
		cameraManager.SendMessage("OnSlideShow");
	}
		
	void Freeze()
	{		
		// Freeze keeps the timer, score and counters; it only halts Update here and in BM3_Inputs.
		gameState = GameStates.WaitStart;
	}
	
	void NewShot()
	{		
		gameState = GameStates.PrepareShot;
		// Each new shot clears the end condition, which HandleNextShot reads before it calls this
		// method.
		gameOverType = GameOverTypes.None;

		cameraManager.SendMessage("OnIdleCamera");
		
		ShowPlayer();
			
		// ask the level data to execute operations about new shot
		LevelRoot.Instance.BroadcastMessage("PrepareNewShot");			
	}
		
	// Sent before a level load: the managers leave the old level's Root and survive the load.
	void OnLoadNewLevel()
	{
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}
		
	void OnLevelStarted_Managers(BM3_Interface.StartLevelMessage message)
	{		
		// Fills the references that most other handlers depend on, so it has to run before
		// gameplay messages arrive.
		LevelRoot.Instance.Initialize();
		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
		
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_CameraManager>();
		inputs = LevelRoot.Instance.GetComponent<BM3_Inputs>();
		cameraStates = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_CameraStates>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
		arrowsManager = LevelRoot.Instance.transform.GetComponent<ArrowsManager>();
		targetsManager = GameObject.FindGameObjectWithTag("TargetsManager").GetComponent<TargetsManager>();
		
		playerRef = GameObject.FindGameObjectWithTag("Player");								
		playerAnim = playerRef.GetComponentInChildren<PlayerAnimations>();
		
		HidePlayer();
	}
		
	void OnShootInput()
	{			
		LevelRoot.Instance.BroadcastMessage("OnShootStart");		
		
		// Counts an arrow only on leaving a non-Shot state, so a second release during flight is
		// not counted twice.
		if(gameState != GameStates.Shot)
		{
			totArrowShot ++;
		}
		gameState = GameStates.Shot;	
					
		cameraStates.SendMessage("StopCameraNoise");	
											
		// save shoot time
		shootTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// Per-shot flags are cleared on release, so OnHit sets them for this arrow only.
		hasHit = false;
		hitInvalidPart = false;								
	}	
	
	void OnShootAnim()
	{							
		LevelRoot.Instance.BroadcastMessage("OnShoot");
	}
				
	void OnShowRealArrow()
	{
		LevelRoot.Instance.BroadcastMessage("ShowArrowGfx");
	}
	
	void HandleBowNoise()
	{
		float shotTime = TimeManager.Instance.MasterSource.TotalTime;
		float delta = (shotTime - chargeReadyTime);
		// Noise starts at 0.55 and grows by 0.76 per second after full charge; for example, 2 s
		// gives 2.07. It caps at 7, reached after about 8.5 s.
		float noise = 0.55f + delta * 0.76f;
		noise = Mathf.Clamp(noise, 0.55f, 7.0f);
		cameraStates.SendMessage("OnChangeNoiseFactor", noise);
	}
	
	void OnArrowLost()
	{
		// Follows the same rule as a terrain hit: no new shot while the target camera is active.
		if(cameraManager.CamState != BM3_CameraManager.CamStates.target)
		{
			NewShot();
		}
	}
		
	void HandleNextShot()
	{	
		switch(gameOverType)
		{
		case GameOverTypes.Finished: LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished"); break;
		case GameOverTypes.Timeout: LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout"); break;
		case GameOverTypes.None: NewShot(); break;
		}		
	}
	
	// ---------- UNITY EVENTS ----------
	
	void Awake()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>();
	}
	
	void Start()
	{
		if(NorronorAPIManager.IsOnNorronor())
		{
			// While false, Update does nothing; the field is public, so other code can set it.
			canProcede = false;
		}
		else
		{
			canProcede = true;
		}
	}
	
	void Update()
	{		
		if(!canProcede) return;
		
	   	float totalTime = TimeManager.Instance.MasterSource.TotalTime;
			
		// on the first frame start the interface
		if(firstFrame)
		{
			GameObject.FindGameObjectWithTag("Interface").SendMessage("StartInterface");
			firstFrame = false;
		}

		// wait start
		if(gameState == GameStates.WaitStart)
			return;
				
		if(chargeReadyTime > 0.0f)
		{
			HandleBowNoise();
		}
		
		// update the level timer
		if(gameOverType == GameOverTypes.None && cameraManager.CamState != BM3_CameraManager.CamStates.target)
		{
			gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
			if(gameplayTime <= 0.0f)
				gameOverType = GameOverTypes.Timeout;
			
			// The hurry-up cue plays once per session at 16 seconds left; hurryUpPlayed is reset
			// in InitializeSession and OnReset.
			if(gameplayTime <= 16.0f && hurryUpPlayed == false)
			{
				soundsManager.SendMessage("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.Flute);
				interfaces.CreateHurryFlyier("{ingame_hurryup}", 50);
				hurryUpPlayed = true;
			}
		}
		
		// end of level
		if (gameOverType == GameOverTypes.Timeout &&  gameState == GameStates.PrepareShot)
		{
			LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			gameState = GameStates.HappySad;
		}
	}
}
