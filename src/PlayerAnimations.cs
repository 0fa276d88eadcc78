/*
 * Drives the player's bow animation through a small state machine with idle, charge and shoot
 * states. The component builds the machine in Start and advances it every Update, while OnSetup,
 * OnCharge, OnShootStart and OnReset messages pick the state. While charging, the input's charge
 * value scrubs the charge clip. Shooting plays its clip once, hides the fake arrow and tells the
 * game manager. Halfway through the shot the fake arrow is shown again, and at the end the
 * component sends itself OnCharge, so each shot returns to charging.
 */
using UnityEngine;
using DALTETEC.Core.FSM;

public class PlayerAnimations : MonoBehaviour 
{
	// Internals parameters
	protected BM3_SoundsManager soundsManager;

	public enum State : int
	{
		Void = -1,
		Idle,
		Charge,
		Shoot,
	};

	/// <summary>
	/// Each state gets three handlers, passed in the order of the matching Enter, Exec and Exit
	/// methods.
	/// </summary>
	protected class AnimationsFSM : Object<AnimationsFSM, State>
	{
		protected PlayerAnimations playerAnimComp;
		protected Animation playerAnim;
		protected float stateEnterTime;
		protected bool actionTaken;
		protected BM3_GameManager gameManager;
		
		protected BM3_SoundsManager soundsManager;
		protected BM3_Inputs inputs;
		protected bool bowSoundPlayed;
		
		public AnimationsFSM(PlayerAnimations _playerAnimComp, Animation _playerAnim)
		{
			playerAnimComp = _playerAnimComp;
			
			playerAnim = _playerAnim;
			
			// The charge speed set here is overwritten with 0 whenever Charge is entered, so only
			// the shoot speed of 1.25 lasts.
			playerAnim["charge"].speed = 1.0f;
			playerAnim["shoot"].speed = 1.25f;
			
			// A no-op handler fills all three slots of State.Void.
			Object<AnimationsFSM, State>.Function Void = (AnimationsFSM self, float time) => { };
			
			AddState(State.Void, Void, Void, Void);
			AddState(State.Idle, OnIdleEnter, OnIdleExec, OnIdleExit);
			AddState(State.Charge, OnChargeEnter, OnChargeExec, OnChargeExit);
			AddState(State.Shoot, OnShootEnter, OnShootExec, OnShootExit);
			
			// These lookups run inside the constructor, which Start calls, so the managers, the
			// main camera and the LevelRoot must already exist at that point.
			gameManager = GameObject.Find("Managers").GetComponentInChildren<BM3_GameManager>();
			
			soundsManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<BM3_SoundsManager>();
			inputs = LevelRoot.Instance.transform.GetComponent<BM3_Inputs>();
			
			// The machine starts in Charge, not Idle; an OnSetup message is what moves it to Idle.
			State = State.Charge;
		}
		
		public Animation PlayerAnim
		{
			get
			{
				return playerAnim;
			}
			
		}
		
		// Idle State
		void OnIdleEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("idle");
			// Normalized time 0 with speed 0 holds idle on its first frame.
			playerAnim["idle"].normalizedTime = 0;
			playerAnim["idle"].speed = 0;
		}
		
		void OnIdleExec(AnimationsFSM self, float time)
		{
		}
		
		void OnIdleExit(AnimationsFSM self, float time)
		{
		}
		
		// Charge State
		void OnChargeEnter(AnimationsFSM self, float time)
		{
			playerAnim.Play("charge");
			playerAnim["charge"].speed = 0;
			// Sample applies the frozen charge pose at once, before Exec starts scrubbing it.
			playerAnim.Sample();
			
			stateEnterTime = time;
			
			actionTaken = false;
			playerAnimComp.fakeArrow.active = true;
			bowSoundPlayed = false;
		}
		
		void OnChargeExec(AnimationsFSM self, float time)
		{		
			// The charge amount sets the clip position directly; for example, a ShootCharge of 0.5
			// shows the middle of the charge clip.
			playerAnim["charge"].normalizedTime = inputs.ShootCharge;
		}
		
		void OnChargeExit(AnimationsFSM self, float time)
		{
		}
		
		// Shoot State
		void OnShootEnter(AnimationsFSM self, float time)
		{
			// Clearing the flag lets the fake arrow reappear once for each shot.
			actionTaken = false;
			
			playerAnim.Play("shoot");
	
			playerAnimComp.fakeArrow.active = false;

			gameManager.SendMessage("OnShootAnim");
		}
		
		void OnShootExec(AnimationsFSM self, float time)
		{
			float procTime = 0.5f;
 
			// At the middle of anim show again the fake arrow
			if(playerAnim["shoot"].normalizedTime > procTime && actionTaken == false)
			{
				playerAnimComp.fakeArrow.active = true;
				
				actionTaken = true;
			}
 
			// Sending OnCharge to the owning component switches back to Charge, which closes the
			// charge, shoot, charge loop.
			if(playerAnim["shoot"].normalizedTime >= 1)
			{
				playerAnimComp.SendMessage("OnCharge");
			}
		}
 
		void OnShootExit(AnimationsFSM self, float time)
		{
		}
	}
	
	public State FSMState
	{
		get
		{
			return fsm.State;
		}
	}
	
	void OnSetup()
	{
		fsm.State = State.Idle;
	}

	void OnCharge()
	{
		fsm.State = State.Charge;
	}

	void OnShootStart()
	{
		fsm.State = State.Shoot;
	}

	/// <summary>
	/// Resetting puts the player straight back into charging.
	/// </summary>
	void OnReset()
	{
		OnCharge();
	}
	
	public GameObject fakeArrow;

	protected AnimationsFSM fsm;

	void Awake()
	{
	}

	void Start()
	{
		Animation anim = animation;
		
		fsm = new AnimationsFSM(this, anim);
	}


	void Update()
	{
		fsm.Update();
	}
	
}
