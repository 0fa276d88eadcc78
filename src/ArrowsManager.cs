/*
 * Pools ten arrow graphics and two trail objects and links them to the single physics arrow tagged
 * "Arrow". Each new shot takes a free graphic, or else the one planted longest ago, and parents it
 * and the next trail to the physics arrow. The physics arrow is then placed at a fixed offset
 * under the player's parent. Hit results from Target decide whether the graphic plants, the
 * physics continues, rebounds or stops. Ground, water and flights too far away are handled
 * separately. Other components are reached through SendMessage. The game and sound managers are
 * looked up only in OnLevelStarted, so hits and shots that notify them need that message first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArrowsManager : MonoBehaviour {

	protected GameObject playerRef;
	protected GameObject arrowsContainer;
	protected GameObject arrow;
	public GameObject ArrowPrefab;
	public GameObject trailRenderPrefab;

	// List of Arrow Gfx
	protected List<ArrowGraphics> arrowGraphicsList;
	protected ArrowGraphics currentArrowGfx;
	protected ArrowPhysics arrowPhysics;
	// Game Manager
	protected BM3_GameManager gameManager;
	// Camera Manager
	protected BM3_CameraManager cameraManager;

	#region TRAILS
	protected GameObject[] trails;
	protected int currentTrailIdx; 	
	protected GameObject currentTrail;
	#endregion

	// Sounds manager
	protected BM3_SoundsManager soundsManager;
	// FX Manager
	protected BM3_FxManager fxManager;

	public ArrowGraphics CurrentArrowGfx {
		get{ return currentArrowGfx; }
	}

	public bool Rebounded {
		get{ return arrowPhysics.Rebounded; }
	}

	/// <summary>
	/// With no free graphic, the one with the smallest PlantTime is reused. Arrows planted at 12.0
	/// and 30.5 give back the 12.0 one. Awake fills the list with ten, so index 0 exists.
	/// </summary>
	private ArrowGraphics GetFreeArrowGfx() {
		// Find a free arrow
		foreach(ArrowGraphics arrowGfx in arrowGraphicsList) {
			if(arrowGfx.ArrowGfxState == ArrowGraphics.ArrowGfxStates.free) {
				return arrowGfx;
			}
		}
		// Find the oldest arrow
		float oldestTime = float.MaxValue;
		ArrowGraphics oldestArrowGfx = arrowGraphicsList[0];
		foreach(ArrowGraphics arrowGfx in arrowGraphicsList) {
			if(arrowGfx.PlantTime < oldestTime) {
				oldestTime = arrowGfx.PlantTime;
				oldestArrowGfx = arrowGfx;
			}
		}
		return oldestArrowGfx;
	}

	private void PrepareNewShot() {
		// A previous graphic that never planted (still used, flying, or lost and free) goes back
		// to the container and is reset. A planted one stays where it landed.
		if(currentArrowGfx != null && currentArrowGfx.ArrowGfxState != ArrowGraphics.ArrowGfxStates.planted) {
			currentArrowGfx.transform.parent = arrowsContainer.transform;
			currentArrowGfx.SendMessage("OnReset");
		}
		currentArrowGfx = GetFreeArrowGfx();
		currentArrowGfx.SendMessage("ActivateArrow", arrow);
		// The two trails alternate, so the trail taken next is the one used two shots ago. The
		// current trail is first detached from its old graphic.
		if(currentTrail != null) {
			currentTrail.transform.parent = null;
		}
		currentArrowGfx.transform.parent = arrow.transform;
		currentArrowGfx.transform.localPosition = new Vector3(0, 0, 0);
		currentArrowGfx.transform.localRotation = Quaternion.identity;

		currentTrail = trails[currentTrailIdx];
		currentTrail.transform.parent = currentArrowGfx.transform;
		currentTrail.transform.localPosition = new Vector3(0.0f, 0.0f, -0.3f);
		currentTrail.transform.localRotation = Quaternion.identity;
		// Kept inactive until OnShoot turns it on, so it draws nothing while the arrow sits on the
		// bow.
		currentTrail.active = false;
		currentTrailIdx++;
		if(currentTrailIdx >= trails.Length)
			currentTrailIdx = 0;

		// Puts the physics arrow under the player's parent at a fixed bow pose. The second
		// rotation assignment overrides the first.
		arrow.transform.parent = playerRef.transform.parent;
		arrow.transform.localPosition = new Vector3(0.0049f, -0.03644f, 0.43285f);
		arrow.transform.localRotation = Quaternion.Euler(359.000f, 0.1757f, 358.990f);
		arrow.transform.localRotation = Quaternion.Euler(359.400f, 0.178f, 359.020f);
		arrow.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	private void OnShoot() {
		currentTrail.active = true;
		soundsManager.SendMessage ("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.LaunchArrow);
	}

	private void OnHit(Target.ArrowOnHitData arrowOnHitData) {
		switch(arrowOnHitData._arrowOnHit) {
			case Target.ArrowOnHit.plant: {
				// The subtracted offset is scaled by zero, so the graphic sits exactly on the
				// raycast hit point.
				currentArrowGfx.transform.position = arrowOnHitData._rayCastHit.point - arrowPhysics.rigidbody.velocity.normalized * 0.00f;
			
				if(arrowOnHitData.childWhenPlanting) {
					currentArrowGfx.transform.parent = arrowOnHitData.targetObject.transform;
					// Setting the local scale to the reciprocal of the parent's world scale
					// cancels it. A parent scaled (2, 1, 0.5) gives (0.5, 1, 2), so the arrow
					// keeps its own size under the target.
					Vector3 parentScale = currentArrowGfx.transform.parent.lossyScale;
					parentScale.x = 1 / parentScale.x;
					parentScale.y = 1 / parentScale.y;
					parentScale.z = 1 / parentScale.z;
					currentArrowGfx.transform.localScale = parentScale;
				} else {
					currentArrowGfx.transform.parent = null;				
				}

				// In both branches the graphic is then enlarged by 20 percent.
				currentArrowGfx.transform.localScale = new Vector3(
					currentArrowGfx.transform.localScale.x * 1.2f,
            		currentArrowGfx.transform.localScale.y * 1.2f,
            		currentArrowGfx.transform.localScale.z * 1.2f
					);	

				currentArrowGfx.SendMessage("OnPlanted");
				
				break;
			}
			case Target.ArrowOnHit.nothing: {
				arrowPhysics.SendMessage("ContinueAfterHit");
				break;
			}
			case Target.ArrowOnHit.rebounce: {
				arrowPhysics.SendMessage("OnRebounce");
				break;
			}
			// The graphic returns to the container and the physics stops, but unlike OnArrowLost
			// the game manager is not told.
			case Target.ArrowOnHit.destroy: {
				// Gfx
				currentArrowGfx.transform.parent = arrowsContainer.transform;
				// Physics
				arrowPhysics.SendMessage("StopPhysicsArrow");
				// Gfx
				currentArrowGfx.SendMessage("OnArrowLost");
				break;
			}
		}
	}
	/// <summary>
	/// A back-plane hit plays the miss sound but lets the arrow keep flying with its saved
	/// velocity.
	/// </summary>
	private void OnHitBackPlane() {
		soundsManager.SendMessage("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.Miss);
		arrowPhysics.SendMessage("ContinueAfterHit");
	}

	private void OnHitTerrain() {
		// Create the Fx
		BM3_FxManager.FxParams fxParams = new BM3_FxManager.FxParams(BM3_FxManager.FxType.GrassPuff, currentArrowGfx.transform.position);
		fxManager.SendMessage("PlayFx", fxParams);
		// Sound
		soundsManager.SendMessage("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.ArrowGround);
		// Place the arrow
		currentArrowGfx.transform.position -= arrowPhysics.rigidbody.velocity.normalized * 0.35f;
		currentArrowGfx.transform.parent = arrowsContainer.transform;
		currentArrowGfx.SendMessage("OnPlanted");
	}

	private void OnHitWater() {
		// Create the Fx
		BM3_FxManager.FxParams fxParams = new BM3_FxManager.FxParams(BM3_FxManager.FxType.WaterDrops, 
			currentArrowGfx.transform.position + new Vector3(0.0f, 0.1f, 0.0f) - currentArrowGfx.transform.forward * 0.4f);
		fxManager.SendMessage("PlayFx", fxParams);
		// Sound
		soundsManager.SendMessage("PlayGeneralGameSound", BM3_SoundsManager.GeneralGameSounds.ArrowWater);
		// Water counts as a lost arrow once the splash effect and sound have started.
		OnArrowLost();
	}
	
	private void OnArrowLost() {
		currentArrowGfx.transform.parent = arrowsContainer.transform;
		arrowPhysics.SendMessage("StopPhysicsArrow");
		currentArrowGfx.SendMessage("OnArrowLost");
		gameManager.SendMessage("OnArrowLost");
	}

	private void Awake() {
		// Every graphic starts reset, so all ten are free and hidden before the first shot.
		int arrowNb = 10;
		arrowGraphicsList = new List<ArrowGraphics>();
		// References to scene objects
		playerRef = GameObject.FindGameObjectWithTag("Player");
		arrowsContainer = GameObject.FindGameObjectWithTag("ArrowsContainer");
		arrow = GameObject.FindGameObjectWithTag("Arrow");
		arrowPhysics = arrow.GetComponent<ArrowPhysics>();
		for(int i = 0; i < arrowNb; i++) {
			GameObject arrowGo = Instantiate(ArrowPrefab) as GameObject;
			arrowGo.transform.parent = arrowsContainer.transform;
			ArrowGraphics arrowGfx = arrowGo.GetComponent<ArrowGraphics>();
			arrowGfx.SendMessage("OnReset");
			arrowGraphicsList.Add(arrowGfx);
		}
		// trails
		trails = new GameObject[2];
		trails[0] = Instantiate(trailRenderPrefab) as GameObject;
		trails[1] = Instantiate(trailRenderPrefab) as GameObject;
		currentTrailIdx = 0;
	}

	private void OnReset() {
		currentTrailIdx = 0;	// on reset we set the tail index to the first item
		foreach(ArrowGraphics arrowGfx in arrowGraphicsList) {
			arrowGfx.SendMessage("OnReset");
		}
	}
	
	private void Start() {
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_CameraManager>();
		fxManager = GameObject.FindGameObjectWithTag("EffectsManager").GetComponent<BM3_FxManager>();
	}

	private void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
	}
	
	/// <summary>
	/// While the graphic flies, its model turns to face along the physics velocity. More than 35
	/// units from the player it is declared lost, unless the camera is in the target state.
	/// </summary>
	private void FixedUpdate() {
		if(currentArrowGfx == null)
			return;
		if(currentArrowGfx.ArrowGfxState == ArrowGraphics.ArrowGfxStates.flying) {
			currentArrowGfx.GfxMdl.transform.LookAt(currentArrowGfx.GfxMdl.transform.position + arrowPhysics.rigidbody.velocity);
			bool tooFar = (currentArrowGfx.GfxMdl.transform.position - playerRef.transform.position).magnitude > 35;
			if(tooFar && cameraManager.CamState != BM3_CameraManager.CamStates.target) {
				OnArrowLost();
			}
		}
	}
	
	private void Update() {
	}

}
