/*
 * Handles an arrow hitting a target and the physics and animation that follow. OnHit fills
 * ArrowOnHitData, plays a valid or invalid effect and sound, and then takes one of three paths: it
 * deactivates the hit part, detaches it as a falling rigidbody, or marks the whole target as hit.
 * Update then runs three timers in master time: a delayed push after a hit, rigidbody removal
 * after ground contact, and a slow sink into the floor. The target registers with TargetsManager
 * in Start, and OnReset restores the starting pose so the level can be replayed.
 */
using UnityEngine;

public class Target : MonoBehaviour 
{
	/// <summary>
	/// The data is filled before the validity check, so even an invalid hit leaves arrow direction
	/// and hit info in ArrowHitData.
	/// </summary>
	void OnHit(RaycastHit hit)
	{
		// Fill arrow data
		arrowOnHitData._arrowOnHit = arrowOnHit;
		arrowOnHitData.targetObject = hit.collider.gameObject;
		arrowOnHitData._rayCastHit = hit;
		arrowOnHitData.arrowDirection = arrowsManager.CurrentArrowGfx.transform.forward;
		arrowOnHitData.childWhenPlanting = childWhenPlanted;
		
		// Invalid hit
		if(gameManager.HitInvalidPart == true)
		{
			if(animObjectOnHit != null)
			{
				Animation anim = animObjectOnHit.GetComponent<Animation>();
								
				anim.Play();
			}

			soundsManager.SendMessage("PlayGameSound", invalidAudioClip);
			// The invalid effect is placed 0.1 back along the arrow direction from the hit point,
			// while the valid effect sits exactly on the hit point.
			fxToPlay = new BM3_FxManager.FxParams(invalidEffectToPlayWhenHit, hit.point - arrowOnHitData.arrowDirection * 0.1f);
			fxManager.SendMessage("PlayFx", fxToPlay);		
			return;
		}
		else
		{
			fxToPlay = new BM3_FxManager.FxParams(validEffectToPlayWhenHit, hit.point);
			fxManager.SendMessage("PlayFx", fxToPlay);
		}
			
		soundsManager.SendMessage("PlayGameSound", validAudioClip);
			
		// Once inactive, a target still plays effects and sounds on later hits but takes no
		// further action.
		if(activeTarget == false)
			return;
			
		if(destroyTarget == true)
		{
			// The hit collider's parent object is switched off, and OnReset switches it back on.
			destroyGO = hit.collider.transform.parent.gameObject;
			
			destroyGO.SetActiveRecursively(false);

			// The destroy path returns without clearing activeTarget, so this target can be hit
			// again.
			arrowOnHitData._arrowOnHit = Target.ArrowOnHit.destroy;
			
			if(isTrigger == true)
				LevelRoot.Instance.BroadcastMessage("OnTriggerHit", SendMessageOptions.DontRequireReceiver);

			if(cameraTransformOnHit != null)
				cameraManager.SendMessage("OnChangeTargetCamera", cameraTransformOnHit.transform);
			
			return;
		}
		else if(detachFromParent == true)
		{
			arrowOnHitData._arrowOnHit = Target.ArrowOnHit.plant;
			arrowOnHitData.childWhenPlanting = true;
			
			TargetsManager.DetachData detachData = new TargetsManager.DetachData();
			
			// The transform, its local pose and its old parent are stored so TargetsManager can
			// reattach it on reset.
			detachData.detachedTarget = hit.collider.transform.parent;
			detachData._localPosition = detachData.detachedTarget.localPosition;
			detachData._localRotation = detachData.detachedTarget.localRotation;
			detachData.hisParent = hit.collider.transform.parent.parent;
		
			hit.collider.transform.parent.parent = null;
		
			// The parent was just unparented, so root now refers to the detached piece, and the
			// rigidbody goes on that piece.
			_rigidbody = hit.collider.transform.root.gameObject.AddComponent<Rigidbody>();
			_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
			_rigidbody.useGravity = true;	
			// The explosion force is 55 from a point 1 unit behind the hit along the arrow, with
			// radius 2, and is followed by a 1.05 impulse along the arrow at the hit point.
			_rigidbody.AddExplosionForce(55.0f, arrowOnHitData._rayCastHit.point - arrowOnHitData.arrowDirection * 1.0f, 2.0f);	
			_rigidbody.AddForceAtPosition(arrowOnHitData.arrowDirection * 1.05f, arrowOnHitData._rayCastHit.point, ForceMode.Impulse);
		
			detachData.hisRigidbody = _rigidbody;

			// The hit is forwarded to scripts on the detached piece, and receivers there are
			// optional.
			hit.collider.transform.root.gameObject.SendMessage("OnHit", hit, SendMessageOptions.DontRequireReceiver);
		
			targetsManager.SendMessage("OnNotifyDetachTarget", detachData);

			if(isTrigger == true)
				LevelRoot.Instance.BroadcastMessage("OnTriggerHit", SendMessageOptions.DontRequireReceiver);

			if(cameraTransformOnHit != null)
				cameraManager.SendMessage("OnChangeTargetCamera", cameraTransformOnHit.transform);

			activeTarget = false;
		}
		else // destroyTarget == false && detachFromParent == false
		{
			// In the remaining path the forces are not applied yet; a gravity-free rigidbody is
			// added now, and Update pushes it shortly after hitTime.
			if(behaviourOnHit != Target.BehaviourOnHit.nothing)
			{
				// Add a rigbidbody that let us to affect this target with physics
				_rigidbody = gameObject.AddComponent<Rigidbody>();
				_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
				_rigidbody.useGravity = false;		
			}
		
			hitTime = TimeManager.Instance.MasterSource.TotalTime;
			
			if(animationComp != null && stopAnimOnHit == true)
				animationComp.Stop();
		
			if(animObjectOnHit != null)
			{
				Animation anim = animObjectOnHit.GetComponent<Animation>();
				
				anim.Play();
			}
		
			if(cameraTransformOnHit != null)
				cameraManager.SendMessage("OnChangeTargetCamera", cameraTransformOnHit.transform);
		
			if(isTrigger == true)
			{
				LevelRoot.Instance.BroadcastMessage("OnTriggerHit", SendMessageOptions.DontRequireReceiver);
				// A trigger here also reaches every registered target, including its children,
				// through TargetsManager.
				targetsManager.SendMessage("OnBroadCastMessageToTargets", "OnTriggerHit");
			}
		
			activeTarget = false;
		}
	}


	protected Target.ArrowOnHitData arrowOnHitData;

	protected Rigidbody _rigidbody;
	
	/// <summary>
	/// Every timer uses -1 as "not pending", and Update acts only on positive values.
	/// </summary>
	protected float hitTime = -1.0f;
	protected float groundCollisionTime = -1.0f;
	
	protected bool activeTarget = true;
	protected float blendStartTime = -1.0f;
	
	protected GameObject player;
	
	protected ArrowsManager arrowsManager;
	protected BM3_GameManager gameManager;
	protected TargetsManager targetsManager;
	protected BM3_CameraManager cameraManager;
	protected BM3_SoundsManager soundsManager;
	protected BM3_FxManager fxManager;
		
	public Target.ArrowOnHit arrowOnHit;
	public int targetsNum = 1;

	protected Vector3 startPosition;
	protected Quaternion startRotation;
	void Awake()
	{
		// Fill this target with invalid arrow on hit data
		arrowOnHitData = new Target.ArrowOnHitData();
		
		// Save start position and rotation
		startPosition = gameObject.transform.position;	
		startRotation = gameObject.transform.rotation;
		
		animationComp = transform.GetComponentInChildren<Animation>();
		
		// Get Targets manager
		targetsManager = GameObject.FindGameObjectWithTag("TargetsManager").GetComponent<TargetsManager>();
		
		// Make all target mesh visible. This is done for enabling meshes to OnBecameVisible message
		Renderer[] childRenderers = gameObject.GetComponentsInChildren<Renderer>();
		// Every child renderer is enabled so each one can receive OnBecameVisible.
		foreach(Renderer childRend in gameObject.GetComponentsInChildren<Renderer>())
		{
			childRend.enabled = true;
		}
	}
		
	// after object deployment
	void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		arrowsManager = LevelRoot.Instance.transform.GetComponent<ArrowsManager>();
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_CameraManager>();
		soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
		fxManager = GameObject.FindGameObjectWithTag("EffectsManager").GetComponent<BM3_FxManager>();
		
		// Registration uses targetsManager from Awake, so the TargetsManager tag must exist before
		// any target wakes.
		targetsManager.SendMessage("OnRegisterTarget", this);
	}
	
	public Target.ArrowOnHitData ArrowHitData
	{
		get
		{
			return arrowOnHitData;
		}
	}
	
	public bool IsActiveTarget
	{
		get
		{
			return activeTarget;
		}
	}
#region Messages

	/// <summary>
	/// Restores position, rotation, active state and timers for a new attempt; detached pieces are
	/// reattached separately by TargetsManager.
	/// </summary>
	void OnReset()
	{
		hitTime = -1.0f;
		activeTarget = true;
		
		gameObject.transform.position = startPosition;
	 	gameObject.transform.rotation = startRotation;
		
		Debug.Log("ON RESET DI" + gameObject.name + "anim" + animationComp);
		
		if(destroyTarget == true && destroyGO != null)
			destroyGO.SetActiveRecursively(true);
		
		if(animationComp != null)
			animationComp.Stop();
		
		Destroy(rigidbody);
		
		blendStartTime = -1.0f;
		groundCollisionTime = -1.0f;
	}

	void OnInitSession()
	{
		// Only clips that play automatically are restarted, using animSpeed and animNormalizedTime
		// on the default clip.
		if(animationComp != null && animationComp.playAutomatically == true)
		{
			animationComp[animationComp.clip.name].speed = animSpeed;
			animationComp[animationComp.clip.name].normalizedTime = animNormalizedTime;
			animationComp.Play();
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		// Only the first contact with a collider whose name contains GroundPlane or Terrain is
		// recorded, until Update clears the timer.
		if(groundCollisionTime > 0.0f)
			return;
		
		string collider = collision.collider.name;
		
		if(collider.Contains("GroundPlane") == true || collider.Contains("Terrain") == true)
		{
			groundCollisionTime = TimeManager.Instance.MasterSource.TotalTime;
		}
	}
	
	#endregion Messages
	
	// Internal Use
	public enum BehaviourOnHit
	{
		flyAway,
		explode,
		animate,
		nothing,
	}
		
	void Update () 
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		// HIT ON THIS TARGET
		if(hitTime > 0.0f)
		{
			// More than 0.06 after the hit, the same push used by the detach path is applied, and
			// gravity is turned on.
			if(time - hitTime > 0.06f)
			{
				Vector3 dir = arrowOnHitData.arrowDirection;
				
				hitTime = -1.0f;
				
				// HitInvalidPart is read here rather than at hit time, and _rigidbody exists only
				// when behaviourOnHit was not nothing.
				if(behaviourOnHit != Target.BehaviourOnHit.nothing && gameManager.HitInvalidPart == false)
				{
					// Add explosion force from the arrow to the object
					_rigidbody.AddExplosionForce(55.0f, arrowOnHitData._rayCastHit.point - dir * 1.0f, 2.0f);	
					_rigidbody.AddForceAtPosition(dir * 1.05f, arrowOnHitData._rayCastHit.point, ForceMode.Impulse);
					// Make it affect the physics
					_rigidbody.useGravity = true;
				}
			}
		}
	
	
		// COLLISION WITH GROUND
		if(groundCollisionTime > 0.0f)
		{
			// Wait for arrow to fly away 
			if(time - groundCollisionTime > 1.3f)
			{
				
				Destroy(rigidbody);
				
				groundCollisionTime = -1.0f;
				
				if(goDownOnGround == true)
					blendStartTime = time;
			}		
		}
	
	
		// SINK INTO THE FLOOR
		if(blendStartTime > 0.0f && time - blendStartTime > 1.0f)
		{
			float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
			gameObject.transform.position -= Vector3.up * deltaTime * 0.1f;
			
			return;
		}
	
	}
	
	// Internal Use
	public enum TargetTypes	
	{
	  lantern_small,	  
	  lantern_big,	  
	  lantern_boat_small,	  
	  lantern_boat_big,	  
 	  dragon,	  
	  fan,
	  bamboo,
	  kite,
	  rock,
	  wood,
	  umbrella,
	  carp,
	};

	public Target.TargetTypes targetType;
	public enum ArrowOnHit
	{
		nothing,
		plant,
		rebounce,
		destroy	
	};
        
	/// <summary>
	/// Because this is a struct, ArrowHitData returns a copy, so changing it does not touch the
	/// target's data.
	/// </summary>
	public struct ArrowOnHitData
	{
		public Target.ArrowOnHit _arrowOnHit;
		public GameObject targetObject;
		public RaycastHit _rayCastHit;
		public Vector3 arrowDirection;
		public bool childWhenPlanting;
	};
	
	public Target.BehaviourOnHit behaviourOnHit;
	
	public bool notifyRedWhiteHit = true;
	
	public GameObject animObjectOnHit;
	
	protected GameObject destroyGO;
	
	public GameObject cameraTransformOnHit;
	
	public bool isTrigger;
	
	public bool detachFromParent;
	public bool destroyTarget;
	public bool forceRegister;

	/// <summary>
	/// Copied into the hit data on each hit; the detach path always overrides it with true.
	/// </summary>
	public bool childWhenPlanted = true;

	public float camDistance = 2.0f;
	public float camUpOffset;
	
	public bool camUseCenter = true;

	public bool stopAnimOnHit = true;

	public float animSpeed = 1.0f;
	public float animNormalizedTime;
	
	/// <summary>
	/// When false, a grounded target keeps its pose after its rigidbody is removed and never sinks.
	/// </summary>
	public bool goDownOnGround = true;
	
	protected Color colorStart, colorEnd;
	
	public AudioClip validAudioClip;
	
	public AudioClip invalidAudioClip;

	public BM3_FxManager.FxType validEffectToPlayWhenHit;
	public BM3_FxManager.FxType invalidEffectToPlayWhenHit;
	
	protected BM3_FxManager.FxParams fxToPlay;

	protected Animation animationComp;
}
