/*
 * Turns the left mouse button into bow charging and release while the game manager is in
 * PrepareShot. A recent press starts charging, the charge grows each frame until full, and then
 * OnShotReadyInput is sent; releasing the button sends OnShootInput only if the charge was full.
 * Sounds follow each stage, and OnShoot and OnReset clear the charge.
 */
using UnityEngine;

public class BM3_Inputs : MonoBehaviour 
{
	protected float shootCharge;
	public bool IsCharging { get { return charging; } }
	public float ShootCharge { get { return shootCharge; } }
	protected bool charging;
	protected bool chargingSoundPlayed = false;
	protected GameObject managers;
	protected BM3_GameManager gameManager;
	protected BM3_SoundsManager soundsManager;
	protected BM3_Interface interfaces;
	/// <summary>
	/// Charge gained per second: going from empty to full takes about 1 / 1.36 ≈ 0.74 s.
	/// </summary>
	protected float shootChargeSpeed = 1.36f;
	/// <summary>
	/// Time of the last press; set back to -1 on release, so a stale press cannot restart charging.
	/// </summary>
	protected float lastMouseRequestTime = -1.0f;
	protected bool shotReady = false;	
		
	void OnReset()
	{
		lastMouseRequestTime = -1.0f;
		charging = false;
		shotReady = false;
		shootCharge = 0.0f;
	}
	
	void Awake()
	{
	}
	
	void Start()
	{
		managers = GameObject.Find("Managers");
		gameManager = managers.GetComponentInChildren<BM3_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
		interfaces = managers.GetComponentInChildren<BM3_Interface>();				
	}
	
	void OnShoot()
	{
		// Empties the charge and allows the draw sound to play again on the next draw.
		shootCharge = 0.0f;		
		chargingSoundPlayed = false;
	}
	
	void Update()
	{	
     	float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		
		// While paused, nothing updates, not even the clamp.
		if(TimeManager.Instance.MasterSource.IsPaused)
			return;
		
		if(gameManager.GameState == BM3_GameManager.GameStates.WaitStart)
			return;				
		
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

		// get mouse input				
		if(Input.GetMouseButtonDown(0))	
		{						
			lastMouseRequestTime = totalTime;
		}		
										
		if(gameManager.GameState == BM3_GameManager.GameStates.PrepareShot) 
		{		
			// suppose charging only on mouse down
			if(totalTime - lastMouseRequestTime < 0.24f &&
				totalTime > interfaces.LastClickPressTime + 0.1f &&				
				totalTime - gameManager.StartGameplayTime > 0.1f)
			{				
				if(charging == false)
				{
					charging = true;
					gameManager.SendMessage("OnStartChargingInput");
				}																					
				
				if(chargingSoundPlayed == false)
				{
					chargingSoundPlayed = true;
					soundsManager.SendMessage("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.DrawnBow);
				}												
			}
			
			if(charging)
			{
				shootCharge += shootChargeSpeed * deltaTime;
				// shotReady makes the ready message fire once per draw.
				if(shootCharge >= 1.0f && shotReady == false)
				{				
					shootCharge = 1.0f; 
														
					// start loop nock
					shotReady = true;
					soundsManager.SendMessage("StopDrawnBow");
					gameManager.SendMessage("OnShotReadyInput");
					soundsManager.SendMessage("PlayLoopBow");
				}
			}
			else
			{
				// Without charging, the charge drains at 1 per second; the clamp below keeps it at
				// zero or above.
				shootCharge -= deltaTime; 	
				soundsManager.SendMessage("StopDrawnBow");
			}
			
			if(Input.GetMouseButtonUp(0))
			{								
				if(chargingSoundPlayed)
				{
					chargingSoundPlayed = false;								
					soundsManager.SendMessage("StopLoopBow");
				}	
				
				lastMouseRequestTime = -1;
				
				// Releasing before full charge cancels the draw without a shot.
				if(shotReady)
				{
					gameManager.SendMessage("OnShootInput");
				}	
				shotReady = false;								
				charging = false;
			}
		}
		
		// keep the charge between 0 and 1
		shootCharge = Mathf.Clamp01(shootCharge);		
	}
}
