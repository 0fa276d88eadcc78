/*
 * A shootable trigger that opens a linked fan and closes it again 2.72 seconds of master time
 * later. Awake splits the default clip into frames 0 to 35 for opening and 35 to 70 for closing.
 */
using UnityEngine;

public class FanTrigger : MonoBehaviour 
{
	public GameObject fan;
	
	protected float openFanTime = -1;
	#region callbacks
	void OnHit()
	{
		UnityEngine.Debug.Log("ON HIT DI FAN TRIGGER");
		animation.Play("openFanTrigger");
		// The root GameObject is passed so that the fan can broadcast DestroyFanTrigger back
		// through the whole trigger hierarchy.
		fan.gameObject.SendMessage("OpenFan", transform.root.gameObject);
		openFanTime = TimeManager.Instance.MasterSource.TotalTime;
	}
	
	void OnReset()
	{
		UnityEngine.Debug.Log("ON RESET DI FAN TRIGGER");
		animation.Play("closeFanTrigger");
		openFanTime = -1;
	}
	
	void DestroyFanTrigger() // destroy the fan trigger when someone shots the fan
	{
		UnityEngine.Debug.Log("DESTROY FAN TRIGGER");
		animation.Stop();
		// The whole root is moved to (0,-10,0) instead of being destroyed.
		gameObject.transform.root.position = new Vector3(0, -10, 0);
	}
	#endregion
	
	#region unity
	void Awake()
	{
		animation.AddClip(animation.clip, "openFanTrigger", 0, 35);
		animation.AddClip(animation.clip, "closeFanTrigger", 35, 70);
	}
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		float dTime = TimeManager.Instance.MasterSource.TotalTime;
		// For example, after a hit at TotalTime 40.0, the trigger and fan close once TotalTime
		// passes 42.72, and the timer is then cleared.
		if(openFanTime > 0 && dTime > openFanTime + 2.72f)
		{
			animation.Play("closeFanTrigger");
			fan.gameObject.SendMessage("CloseFan");
			openFanTime = -1;
		}
	}
	#endregion
}
