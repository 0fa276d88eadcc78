/*
 * Blends the transform from a stored pose into whatever pose it already holds each frame, running
 * in LateUpdate so that it works on the pose set during Update. A lerpTime of -1 means idle, and
 * StartInterpolation arms the blend by setting it to 0.
 */
using UnityEngine;

public class CameraInterpolator : MonoBehaviour 
{
	private Vector3 startPosition;
	private Quaternion startRotation;
	
	float interpSpeed;
	private float lerpTime = -1;

	
	
	#region methods
	
	public void StartInterpolation(Vector3 _startPosition, Quaternion _startRotation, float _interpSpeed)
	{
		this.startPosition = _startPosition;
		this.startRotation = _startRotation;
		
		lerpTime = 0;
		
		interpSpeed = _interpSpeed;
	}
	
	#endregion
	
	#region callbacks
	void ResetRace()
	{
		lerpTime = -1;
	}
	
	void OnReset()
	{
		lerpTime = -1;
	}
	#endregion
	
	#region unity
	void LateUpdate()
	{
		if(lerpTime < 0)
			return;
		
		float dTime = TimeManager.Instance.MasterSource.DeltaTime;	
		
		// Progress grows by interpSpeed per second of master delta time, so a speed of 2 finishes
		// in about half a second. At progress 1 the lerp yields the transform's own pose, and the
		// blend turns itself off.
		lerpTime += dTime*interpSpeed;
		lerpTime = Mathf.Clamp(lerpTime, 0, 1);
		
		transform.rotation = Quaternion.Lerp(startRotation, transform.rotation, lerpTime);
		
		transform.position = Vector3.Lerp(startPosition, transform.position, lerpTime);
		
		if(lerpTime >= 1)
			lerpTime = -1;
	}
	#endregion
}
