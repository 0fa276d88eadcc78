/*
 * Drives the camera's FiniteStateMachine through the CamStates values in response to game-flow
 * messages, and tells targets and the game manager when it switches. A predicted hit moves it to
 * the target camera unless the arrow has rebounded. From the target camera it can blend to a
 * second transform through the CameraInterpolator.
 */
using UnityEngine;

public class BM3_CameraManager : MonoBehaviour {

	public enum CamStates {
		slideshow,
		idle,
		target,
		happy,
		secondTargetCamera
	};

	protected FiniteStateMachine camFsm;
	protected CameraInterpolator cameraInterpolator;
	protected BM3_CameraStates cameraStates;
	protected BM3_GameManager gameManager;
	protected TargetsManager targetsManager;
    protected ArrowsManager arrowsManager;

	public CamStates CamState {
		// The machine stores an int that is cast back to CamStates, so the enum order must match
		// the ints written with (int) casts here.
		get{return (CamStates)camFsm.State; }
	}

	private void Awake() {
		camFsm = gameObject.GetComponent<FiniteStateMachine>();
		cameraInterpolator = gameObject.GetComponent<CameraInterpolator>();
		cameraStates = gameObject.GetComponent<BM3_CameraStates>();
		targetsManager = GameObject.FindGameObjectWithTag("TargetsManager").GetComponent<TargetsManager>();
	}

	private void Start() {
        arrowsManager = LevelRoot.Instance.transform.GetComponent<ArrowsManager>(); 
	}

	private void OnLevelStarted() {
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
	}
	
	private void Update() {

	}

	private void OnIdleCamera() {
		camFsm.State = (int)CamStates.idle;
		targetsManager.SendMessage("OnSendMessageToTargets", "OnIdleCamera");
	}

	private void OnSlideShow() {
		camFsm.State = (int)CamStates.slideshow;
	}

	private void OnTimeout() {
		camFsm.State = (int)CamStates.happy;
	}

	private void OnFinished() {
		camFsm.State = (int)CamStates.happy;
	}

	private void OnStartSlideShow() {
		camFsm.State = (int)CamStates.slideshow;
		cameraStates.SendMessage("StartSlideShow");
	}

	private void OnTargetCamera(ArrowPhysics.FutureHit futureHit) {
        if(arrowsManager.Rebounded)
            return;
		// While already in the target view, a new prediction is ignored if it hits the same root
		// object as the current one, or if the last target's targetsNum is above zero.
		if(CamState == CamStates.target) {
			if(futureHit.hit.transform.root.name == cameraStates.FutureHit.hit.transform.root.name ||
                cameraStates.LastTarget.targetsNum > 0) {
				// We stay in the same camera state
                Debug.Log("SAME NAME" + futureHit.hit.transform.root.name + "other " + 
                    cameraStates.FutureHit.hit.transform.root.name + "old" + cameraStates.LastTarget.name);
				return;
			}
		}
		cameraStates.SendMessage("SetFutureHit", futureHit);
		camFsm.State = (int)CamStates.target;
		targetsManager.SendMessage("OnBroadCastMessageToTargets", "OnTargetCameraEnter");
		gameManager.SendMessage("HidePlayer");
	}

	private void OnChangeTargetCamera(Transform secondCameraTransform) {
		if(CamState != CamStates.target)
			return;
		cameraStates.SendMessage ("SetSecondCameraTransform", secondCameraTransform);
		StartInterpolation (CamStates.secondTargetCamera, 0.75f);
	}

	private void OnStartCamera() {
		if(camFsm.State != camFsm.startState) {
			camFsm.State = camFsm.startState;
		}
    }
	

	/// <summary>
	/// Position and rotation are captured before the state changes, so the interpolator blends from
	/// where the camera was over interTime seconds, 0.75 when called from OnChangeTargetCamera.
	/// </summary>
	public void StartInterpolation(CamStates camState, float interTime) {
		Vector3 pos = gameObject.transform.position;
		Quaternion rot = gameObject.transform.rotation;
		camFsm.State = (int)camState;
		cameraInterpolator.StartInterpolation(pos, rot, interTime);
	}
}
