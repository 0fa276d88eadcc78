/*
 * Holds the visible model of one pooled arrow and moves it through free, used, flying and planted
 * as messages arrive. Shoot and plant times come from the TimeManager master clock. PlantTime lets
 * the pool choose the oldest arrow to reuse.
 */
using UnityEngine;

public class ArrowGraphics : MonoBehaviour {
	public enum ArrowGfxStates {
		free, used,  flying, planted
	};

	protected ArrowGfxStates arrowGfxState;
	protected GameObject gfxMdl;
	protected GameObject playerRef;
	protected float shootTime = -1.0f;
	/// <summary>
	/// -1 means not yet planted, so a graphic that has never planted counts as older than any
	/// planted one when the pool compares PlantTime.
	/// </summary>
	protected float plantTime = -1.0f;

	public ArrowGfxStates ArrowGfxState {
		get{return arrowGfxState; }
	}

	public float PlantTime {
		get{return plantTime; }
	}

	public GameObject GfxMdl {
		get{return gfxMdl;}
	}

	private void OnReset() {
		arrowGfxState = ArrowGfxStates.free;
		gfxMdl.transform.localPosition = Vector3.zero;
		gfxMdl.transform.localRotation = Quaternion.identity;
		gfxMdl.SetActiveRecursively(false);
	}

	/// <summary>
	/// Only a flying arrow can become planted. A repeated plant message, or one sent before
	/// shooting, changes neither the state nor plantTime.
	/// </summary>
	private void OnPlanted() {
		if(arrowGfxState == ArrowGfxStates.flying) {
			arrowGfxState = ArrowGfxStates.planted;
			plantTime = TimeManager.Instance.MasterSource.TotalTime;
		}
	}

	private void OnArrowLost() {
		arrowGfxState = ArrowGfxStates.free;
	}

	private void ActivateArrow(GameObject _realArrow) {
		arrowGfxState = ArrowGfxStates.used;
		gfxMdl.transform.localPosition = Vector3.zero;
		gfxMdl.transform.localRotation = Quaternion.identity;
		// Unparents the graphic; the arrow manager reparents it to the physics arrow right after
		// sending this message.
		transform.parent = null;
		HideArrowGfx();
	}

	private void ShowArrowGfx() {
		gfxMdl.SetActiveRecursively(true);
	}

	private void HideArrowGfx() {
		gfxMdl.SetActiveRecursively(false);
	}

	private void OnShoot() {
		if(arrowGfxState == ArrowGfxStates.used) {
			ShowArrowGfx();
			arrowGfxState = ArrowGfxStates.flying;
			shootTime = TimeManager.Instance.MasterSource.TotalTime;
		}
	}

	private void Awake() {
		gfxMdl = transform.FindChild("ArrowMdl").gameObject;
		arrowGfxState = ArrowGfxStates.free;
	}
	
	private void Start() {

	}
	
	private void FixedUpdate() {
	}
	
	private void Update() {
	}
}
