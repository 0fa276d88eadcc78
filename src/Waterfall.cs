/*
 * Scrolls the waterfall texture each frame by shifting its main texture's vertical offset at
 * shiftingSpeed, wrapped by Frac.
 */
using UnityEngine;
using DALTETEC.Math;

public class Waterfall : MonoBehaviour 
{
	// Inspector parameters
	public Transform waterfallTransform;
	public float shiftingSpeed = 0.22f;

	void Start () 
	{	
	}
	
	void Update () 
	{
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		
		// Subtracting this negative offset adds speed times delta, so at 0.22 and a delta of 0.5
		// the offset grows by 0.11.
		Vector2 shiftingOffset = new Vector2(0.0f, -shiftingSpeed * deltaTime);
		
		shiftingOffset.y = DALTETECMath.Frac(waterfallTransform.renderer.material.GetTextureOffset("_MainTex").y - shiftingOffset.y);
		
		waterfallTransform.renderer.material.SetTextureOffset("_MainTex", shiftingOffset);
	}
}
