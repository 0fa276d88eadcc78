/*
 * Drives the game camera through five states (slideshow, idle aiming, target close-up, second
 * target and end screen), each a trio of Enter, Exec and Exit methods taking a time. Every Enter
 * stores stateEnterTime from TimeManager's master clock, and the Exec methods measure elapsed time
 * against it to send HandleNextShot, StartGameplay or GoToReward onward. Idle aiming turns the
 * mouse position into yaw and pitch around the angles read in Awake, with optional cubic noise and
 * a field of view that narrows while charging. Its pose is saved in OnIdleCameraExit and restored
 * by Idle and Happy entry. Target entry reads the hit given to SetFutureHit, so that must arrive
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BM3_CameraStates : MonoBehaviour
{
	protected BM3_Inputs inputs;
	protected BM3_GameManager gameManager;
	protected BM3_Interface interfaces;

	protected Target lastTarget;
	protected Camera cameraRef;

	/// <summary>
	/// Clip numbers of camera_anim_ animations for the current level, chosen in
	/// OnSlideshowCameraEnter; slideShowIdx walks through them and wraps to 0.
	/// </summary>
	protected int[]			slideShowCameras;
	protected int 			slideShowIdx;

	protected BM3_SoundsManager soundsManager;
	protected GameObject player;
	public Vector3 IdleSourceOffset = new Vector3( 0.0f,0.0f,0.0f);
	public Vector3 IdleTargetOffset = new Vector3( 0.0f,0.0f,0.0f);
	public Vector3 IdlePivot = new Vector3( 0.0f,0.0f,0.0f);

	protected bool canStart; 
	protected bool interfacePlayPressed;

	/// <summary>
	/// -1 marks no state entered since reset; OnHappyCameraExec requires a positive value before
	/// broadcasting GoToReward.
	/// </summary>
	protected float stateEnterTime = -1.0f;

	//misc members
	protected float startRotationX;
	protected float startRotationY;

	protected bool cameraLocked;
	protected bool noiseActive;
	/// <summary>
	/// Scales the noise offsets added to the mouse position in idle aiming; StartCameraNoise resets
	/// it to 0.35, so a value from OnChangeNoiseFactor only lasts if it comes after.
	/// </summary>
	protected float noiseFactor = 0.35f;
	/// <summary>
	/// Control points for the noise curve, built by StartCameraNoise and read four at a time by
	/// OnIdleCameraExec.
	/// </summary>
	protected List<Vector3> zoomNoiseMap;
	protected float zoomNoiseTime;
	protected int zoomNoiseIndex;

	/// <summary>
	/// Idle entry opens to maxFov; charging narrows towards minFov and every idle frame clamps to
	/// this range.
	/// </summary>
	protected float maxFov = 47.0f;
	protected float minFov = 44.5f;

	protected ArrowPhysics.FutureHit futureHit;
	public ArrowPhysics.FutureHit FutureHit
	{
		get{ return futureHit; }
	}

	public Target LastTarget
	{
		get{ return lastTarget; }
	}

	protected bool actionTaken;

	protected Transform prevTransform;
	protected Transform startTransform;

	protected Vector3 prevIdlePosition;
	protected Quaternion prevIdleRotation;

	protected Transform secondCameraTransform;
	protected Quaternion prevTargetRotation;
	protected float slideShowEnterTime = -1.0f;



	//utilities
	void OnChangeNoiseFactor(float newNoiseFactor)
	{
		noiseFactor = newNoiseFactor;
	}
	void StartCameraNoise()
	{
		noiseActive = true;

		//default noise factor
		noiseFactor = 0.35f;

		//Prepare noise
		zoomNoiseMap.Clear();

		// Builds blocks of three random offsets, each followed by the negation of their sum, so
		// every block of four sums to zero; 30 offsets give 10 such blocks, 40 entries in all.
		int numChanges = 30;

		Vector3 prevValue = new Vector3(0.0f, 0.0f, 0.0f);
		for(int changeIndex = 0; changeIndex < numChanges; changeIndex++)
		{
			if(changeIndex > 0 && changeIndex % 3 == 0)
			{
				zoomNoiseMap.Add(-prevValue);

				//clear prev value
				prevValue = new Vector3(0.0f, 0.0f, 0.0f);
			}

			// Zeroing z and normalizing leaves a random direction in the screen plane, then scaled
			// by a random length from 0 to 1.
			Vector3 zoomOffset = UnityEngine.Random.onUnitSphere;
			zoomOffset.z = 0.0f;

			zoomOffset.Normalize();
			zoomOffset = zoomOffset * UnityEngine.Random.Range(0.0f, 100.0f) * 0.01f;//offset from -1 to 1

			zoomNoiseMap.Add(zoomOffset);
			prevValue += zoomOffset;
		}

		// Closes the last block, which the loop leaves open after indices 27 to 29.
		zoomNoiseMap.Add(-prevValue);

		zoomNoiseTime = 0.0f;
		zoomNoiseIndex = 0;
	}
	void StopCameraNoise()
	{
		noiseActive = false;
	}

	void OnReset()
	{
		animation.Stop();

		stateEnterTime = -1.0f;

		prevTransform = startTransform;

		Screen.showCursor = true;
	}
	void SetSecondCameraTransform(Transform newTransform)
	{
		secondCameraTransform = newTransform;
	}

	void OnInterfacePlayPressed()
	{
		interfacePlayPressed = true;
	}

	void LockCamera()
	{
		cameraLocked = true;
	}
	void UnlockCamera()
	{
		cameraLocked = false;
	}

	float MyCube(float num)
	{
		return( num * num * num);
	}

	/// <summary>
	/// Cubic Bezier with a and d as endpoints and b, c as pulls: t = 0 gives a, t = 1 gives d, and
	/// t = 0.5 weights them 0.125, 0.375, 0.375, 0.125.
	/// </summary>
	Vector3 CubicInt(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
	{
		float k = 1f - t;
		
		return ( (a*MyCube(k)) + (b*(3*k*k*t)) + (c*(3*t*t*k)) + (d*MyCube(t)));
	}

	void SetFutureHit(ArrowPhysics.FutureHit _futureHit)
	{
		futureHit = _futureHit;
	}
	/// <summary>
	/// Gives all 30 clips speed 0.6 and sets canStart, which lets OnSlideshowCameraExec begin
	/// advancing clips; until then Enter leaves the first clip frozen.
	/// </summary>
	void StartSlideShow()
	{
		for(int i = 0; i <= 29; ++i)
			animation["camera_anim_" + (i+1)].speed = 0.6f;

		animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);

		canStart = true;
	}


	//States
	public void OnSlideshowCameraEnter(float time)
	{
		Debug.Log("SlideShowCamera enter");

		animation.Stop();

		canStart = false;

		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;

		// An unlisted level keeps whatever array was set before.
		switch(Application.loadedLevelName)
		{
			case "level_1":			slideShowCameras = new int[]{ 1,2 }; //1,2
				break;
			case "level_2":			slideShowCameras = new int[]{ 3,4 }; //3,4
				break;
			case "level_3":			slideShowCameras = new int[]{ 5,6 }; //5,6
				break;
			case "level_4":			slideShowCameras = new int[]{ 7,8 }; //7,8
				break;
			case "level_5":			slideShowCameras = new int[]{ 9,10 }; //9,10
				break;
			case "level_6":			slideShowCameras = new int[]{ 11,12 }; //11,12
				break;
			case "level_7":			slideShowCameras = new int[]{ 13,14 }; //13,14
				break;
			case "level_8":			slideShowCameras = new int[]{ 15,16 }; //15,16
				break;
			case "level_9":			slideShowCameras = new int[]{ 17,18 }; //17,18
				break;
			case "level_10":			slideShowCameras = new int[]{ 19,20 }; //19,20
				break;
			case "level_11":			slideShowCameras = new int[]{ 3,4 };
				break;
			case "level_12":			slideShowCameras = new int[]{ 23,24 }; //23,24
				break;
			case "level_13":			slideShowCameras = new int[]{ 25,26 }; //25,26
				break;
			case "level_14":			slideShowCameras = new int[]{ 27,28 }; //27,28
				break;
			case "level_15":		slideShowCameras = new int[]{ 29,30 }; //29,30
				break;
			case "level_16":		slideShowCameras = new int[]{ 21,22 }; //21,22
				break;

		}

		slideShowIdx = 0;

		//speed 0
		for(int i = 0;i <= 29; ++i)
			animation["camera_anim_"+(i+1)].speed = 0.0f;

		animation.Play("camera_anim_"+slideShowCameras[slideShowIdx]);

		animation.Sample();

		interfacePlayPressed = false;
		Screen.showCursor = true;

		slideShowEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	public void OnSlideshowCameraExec(float time)
	{
		if(!canStart || TimeManager.Instance.MasterSource.IsPaused)
			return;

		// A clip counts as finished at 99.5 percent; the index then wraps so the level's clips
		// loop.
		if(animation["camera_anim_" + slideShowCameras[slideShowIdx]].normalizedTime >= 0.995f)
		{
			slideShowIdx++;

			if(slideShowIdx >= slideShowCameras.Length)
				slideShowIdx = 0;

			animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
		}

		// Clicks in the bottom-left 149 by 36 pixel corner do not start play.
		bool arrowIconPressed = Input.mousePosition.y < 36 && Input.mousePosition.x < 149;

		// A click starts play only after 0.2 s in this state and not on level_1 or level_9, while
		// Space or the interface Play button work at any time.
		bool clickTest = (TimeManager.Instance.MasterSource.TotalTime - slideShowEnterTime > 0.2f) &&
						Application.loadedLevelName != "level_1" &&
						Application.loadedLevelName != "level_9" &&
						Input.GetMouseButtonDown(0) &&
						!arrowIconPressed;
		
		if(Input.GetKeyDown(KeyCode.Space) || interfacePlayPressed || clickTest)
		{
			
			animation.Stop();
			gameManager.SendMessage("StartGameplay");
			interfaces.SendMessage("RemovePopup");
			
		}
		
	}

	public void OnSlideshowCameraExit(float time)
	{
	}

	//States
	public void OnIdleCameraEnter(float time)
	{
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;

		// Returns to the pose saved by OnIdleCameraExit, or by Awake on first entry.
		transform.position = prevIdlePosition;
		transform.rotation = prevIdleRotation;

		cameraRef.fieldOfView = maxFov;

		// Running Exec at once aims the camera at the mouse in the entry frame.
		OnIdleCameraExec(time);
	}
	
	public void OnIdleCameraExec(float time)
	{
		// While locked or paused the camera stays still and the cursor is shown.
		if(cameraLocked || TimeManager.Instance.MasterSource.IsPaused)
		{
			Screen.showCursor = true;

			return;
		}

		float screenCenterX = Screen.width * 0.50f;
		float screenCenterY = Screen.height * 0.50f;

		// Keeps a 12 percent margin on each side horizontally and 14 percent vertically; with
		// width 1000, limitMaxX is 880 and limitMinX 120.
		float limitMaxX = Screen.width * 0.88f;
		float limitMinX = Screen.width - limitMaxX;

		float limitMaxY = Screen.height * (1.0f - 0.14f);
		float limitMinY = Screen.height - limitMaxY;

		float mousePosX = Input.mousePosition.x;
		float mousePosY = Input.mousePosition.y;


		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

		//Noise map
		if(noiseActive)
		{
			// The 1.666 factor makes each curve segment last about 0.6 s.
			zoomNoiseTime += deltaTime * 1.666f;
			
			Vector3 offsetZoom = CubicInt(	zoomNoiseMap[zoomNoiseIndex],
			                              	zoomNoiseMap[(zoomNoiseIndex + 1)%zoomNoiseMap.Count],
			                              	zoomNoiseMap[(zoomNoiseIndex + 2)%zoomNoiseMap.Count],
			                              	zoomNoiseMap[(zoomNoiseIndex + 3)%zoomNoiseMap.Count],
			                              	Mathf.Clamp(zoomNoiseTime, 0.0f, 1.0f) );

			mousePosX += offsetZoom.x * noiseFactor;
			mousePosY += offsetZoom.y * noiseFactor;
		}

		// Stepping by 3 starts the next segment on the last point of the one just used, so the
		// curve has no jumps; 40 points with step 3 wrap through shifted positions.
		if(zoomNoiseTime >= 1.0f)
		{
			zoomNoiseTime = 0.0f;
			zoomNoiseIndex = (zoomNoiseIndex+3)%zoomNoiseMap.Count;
		}

		//we do not allow the player to go beyond his screen
		if(mousePosX <= limitMaxX && mousePosX >= limitMinX &&
		   mousePosY <= limitMaxY && mousePosY >= limitMinY)
		{
			Screen.showCursor = false;
		}	
		else
		{	
			Screen.showCursor = true;
		}

		// With width 1000 a mouse at x 880 gives (880 - 500) / 380 = 1, yawing 30 degrees right; x
		// 120 gives -1, 30 degrees left; beyond the margins the clamp holds it.
		float whereOnScreenX = mousePosX - screenCenterX;
		float lerpX 		 = whereOnScreenX / (limitMaxX - screenCenterX);
		lerpX = Mathf.Clamp(lerpX, -1.0f, 1.0f);

		float rotationY = startRotationY + (lerpX * 30.0f);

		// Screen y grows upward, so a mouse above center gives a negative value and lowers
		// rotationX, pitching the view up by at most 15 degrees.
		float whereOnScreenY = screenCenterY - mousePosY;
		float lerpY 		 = whereOnScreenY / (limitMaxY - screenCenterY);
		lerpY = Mathf.Clamp(lerpY, -1.0f, 1.0f);

		float rotationX = startRotationX + (lerpY * 15.0f);

		transform.rotation = Quaternion.Euler(rotationX, rotationY, 0.0f);


		float fieldOfView;

		// While charging, FOV narrows only for charge between 0.45 and 1: charge 0.9 gives 47 -
		// 0.45 * 4.5 = 44.975; outside that range it keeps its last value.
		if(inputs.IsCharging)
		{
			float charge = inputs.ShootCharge;
			
			float minChargeFOV = 0.45f;
			
			if(charge > minChargeFOV && charge < 1.0f)
			{
				float lerpFOV = (charge - minChargeFOV) * 4.5f;
				
				fieldOfView = maxFov - lerpFOV;
				
				cameraRef.fieldOfView = fieldOfView;
			}
		}
		else
		{
			// Not charging, FOV widens by 16 degrees per second back to maxFov.
			fieldOfView = cameraRef.fieldOfView;
			
			fieldOfView += deltaTime * 16.0f;
			
			cameraRef.fieldOfView = fieldOfView;
		}

		
		cameraRef.fieldOfView = Mathf.Clamp(cameraRef.fieldOfView, minFov, maxFov);
		
	}

	public void OnIdleCameraExit(float time)
	{
		prevIdlePosition = transform.position;
		prevIdleRotation = transform.rotation;
	}

	//States
	public void OnTargetCameraEnter(float time)
	{
		// The Target is taken from the root of the hit collider, so futureHit must hold a hit on a
		// target.
		lastTarget = futureHit.hit.collider.transform.root.gameObject.GetComponent<Target>();

		Debug.Log("OnTargetCameraEnter " + lastTarget.name);

		if(lastTarget.targetType == Target.TargetTypes.bamboo)
		{
			// The bamboo root's rotation is stored here and restored in OnTargetCameraExit.
			prevTargetRotation = futureHit.hit.collider.transform.root.rotation;
			futureHit.hit.collider.transform.root.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 0.0f);
		}

		//Place camera
		Vector3 towardsTarget = futureHit.hit.point - prevIdlePosition;
		
		towardsTarget.y = 0.0f;
		
		towardsTarget.Normalize();

		Vector3 forward = Vector3.Cross(Vector3.up, towardsTarget);
		
		Vector3 plane2_point = futureHit.hit.collider.gameObject.transform.root.position;
		
		Vector3 plane0_point = plane2_point;
		Vector3 plane1_point = plane2_point + (towardsTarget * 1.0f);
		Vector3 plane3_point = plane2_point + (Vector3.up * 1.0f);
		
		// This plane holds the target root, towardsTarget and up, so its normal points sideways
		// and planeDistance is the hit's signed side offset from the target center.
		Vector3 plane_normal = Vector3.Cross((plane1_point - plane0_point), (plane3_point - 	plane0_point));
		
		Plane plane0 = new Plane(plane_normal, plane2_point);

		float multiplier = 1.0f;

		float planeDistance = plane0.GetDistanceToPoint(futureHit.hit.point);

		// Hits on a backplane collider or more than 0.3 from center put the camera on the side of
		// the hit; near-center hits pick a side at random.
		if(futureHit.hit.collider.name.Contains("backplane") || Mathf.Abs(planeDistance) > 0.3f)
		{
			multiplier = Mathf.Sign( planeDistance );
		}
		else if(UnityEngine.Random.Range(0, 10000) % 2 == 0)
		{
			multiplier = -1.0f;
		}

		Vector3 pointOnPlane = futureHit.hit.point;
		if(lastTarget.camUseCenter)
			pointOnPlane = plane2_point;

		// Steps back camDistance along the approach, up camUpOffset and 0.5 to one side, then
		// height is clamped to 0.55 to 10.
		Vector3 cameraPosition = pointOnPlane - towardsTarget * lastTarget.camDistance + Vector3.up * (lastTarget.camUpOffset) + forward * -0.5f * multiplier;

		cameraPosition.y = Mathf.Clamp(cameraPosition.y, 0.55f, 10f);
		
		transform.position = cameraPosition;

		transform.LookAt(futureHit.hit.point + Vector3.up*(lastTarget.camUpOffset));

		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	public void OnTargetCameraExec(float time)
	{
		float masterTime = TimeManager.Instance.MasterSource.TotalTime;

		//HandleNextShot
		Screen.showCursor = TimeManager.Instance.MasterSource.IsPaused;

		// HandleNextShot goes to the game manager on each Exec once 1.15 s have passed, or 0.95 s
		// for dragon targets.
		float handleTime = 1.15f;

		if(lastTarget.targetType == Target.TargetTypes.dragon)
			handleTime = 0.95f;
		
		if(masterTime - stateEnterTime > handleTime)
			gameManager.SendMessage("HandleNextShot");
	}

	public void OnTargetCameraExit(float time)
	{
		if(lastTarget.targetType == Target.TargetTypes.bamboo )
		{
			// Detaches the first child named ArrowGfx found under the bamboo's first child's first
			// child, then restores the rotation saved on entry.
			Transform rootRenderer = lastTarget.transform.GetChild(0).GetChild(0);
		
			for(var a = 0; a < rootRenderer.childCount; a++)
			{
				Transform child = rootRenderer.GetChild(a);
				if(child.name.Contains("ArrowGfx"))
				{
					child.parent = null;
					break;
				}
			}

			futureHit.hit.collider.transform.root.rotation = prevTargetRotation;
		}
	}

	//States
	public void OnSecondTargetCameraEnter(float time)
	{		
		// Copies the transform given by SetSecondCameraTransform; Exec repeats this every frame so
		// the camera follows it.
		transform.position = secondCameraTransform.position;
		transform.rotation = secondCameraTransform.rotation;
		
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	public void OnSecondTargetCameraExec(float time)
	{		
		//Position

		transform.position = secondCameraTransform.position;
		transform.rotation = secondCameraTransform.rotation;

		//HandleNextShot
		float masterTime = TimeManager.Instance.MasterSource.TotalTime;

		// Waits 3.1 s, or 2.4 s on level_12, before HandleNextShot.
		float handleTime = 3.1f;

		if(Application.loadedLevelName == "level_12")
			handleTime = 2.4f;
		
		if(masterTime - stateEnterTime > handleTime)
			gameManager.SendMessage("HandleNextShot");

	}
	
	public void OnSecondTargetCameraExit(float time)
	{
	}

	//States
	public void OnHappyCameraEnter(float time)
    {
        Debug.Log("Happy enter");

		// Shows the end flyer for a finished level, with its own text on level_10, or the time-up
		// flyer on timeout.
		if(gameManager.GameOverType == BM3_GameManager.GameOverTypes.Finished)
		{

			if(Application.loadedLevelName == "level_10")
				interfaces.CreateEndFlyier("{all_levels_completed}", 300, true);
			else
				interfaces.CreateEndFlyier("{ingame_level_completed}", 300, true);
			
			
		}
		else if(gameManager.GameOverType == BM3_GameManager.GameOverTypes.Timeout)
		{
			Debug.Log("MANDO IL FLYIER DI TIMEOUT E VADO AL REWARD NEGATIVO!");

			interfaces.CreateEndFlyier("{time_s_up}", 267, false);
		}

		transform.position = prevIdlePosition;
		transform.rotation = prevIdleRotation;

		cameraRef.fieldOfView = maxFov;

		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;

		Screen.showCursor = true;

		// Finishing level_10 moves the camera to the object named FinalCameraTransform; Exec then
		// drifts it along -x at 0.2 units per second.
		if(Application.loadedLevelName == "level_10" && gameManager.GameOverType == BM3_GameManager.GameOverTypes.Finished)
		{
			transform.position = GameObject.Find("FinalCameraTransform").transform.position;
			transform.rotation = GameObject.Find("FinalCameraTransform").transform.rotation;
		}
	}
	
	public void OnHappyCameraExec(float time)
	{
		//Go to reward
		float masterTime = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;

		// GoToReward waits 4.35 s, or 6 s after finishing level_10.
		float clearLevelTime = 4.35f;

		if(Application.loadedLevelName == "level_10" && gameManager.GameOverType == BM3_GameManager.GameOverTypes.Finished)
		{
			transform.position -= Vector3.right * deltaTime * 0.2f;
			clearLevelTime = 6.0f;
		}

		if(masterTime - stateEnterTime > clearLevelTime)
		{
			// actionTaken makes the broadcast happen once per entry; a stateEnterTime of -1 from
			// OnReset blocks it.
			if(!actionTaken && stateEnterTime > 0.0f)
			{
				actionTaken = true;
				Debug.Log("GO TO REWARD");
				LevelRoot.Instance.BroadcastMessage("GoToReward");
				
			}
		}

	}
	
	public void OnHappyCameraExit(float time)
	{
	}


	//MonoBehaviour's methods
	void Awake()
	{
		// Needs a parent holding BM3_Inputs; the local angles read here are the centre of idle
		// aiming.
		inputs = gameObject.transform.parent.GetComponent<BM3_Inputs>();

		cameraRef = gameObject.GetComponent<Camera>();

		startRotationX = transform.localEulerAngles.x;
		startRotationY = transform.localEulerAngles.y;


		zoomNoiseMap = new List<Vector3>();

		prevIdlePosition = transform.position;
		prevIdleRotation = transform.rotation;
	}

	void Start () 
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<BM3_Interface>();
		player = GameObject.FindGameObjectWithTag("Player");
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
	}

	void OnLevelStarted()
	{
		// gameManager is only set here, so states that use it must run after OnLevelStarted.
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();


	}
	
}
