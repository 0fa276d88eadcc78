/*
 * Moves this particle object under the main camera in Start, at cameraOffset in camera space and
 * pitched 90 degrees about X, so it follows the view.
 */
using UnityEngine;

public class Rain : MonoBehaviour
{
	protected ParticleSystem particleSystem;
	public Vector3 cameraOffset;
	
	void SimulateWorld()
	{
	}
	
	void SimulateLocal()
	{
	}

	void Awake () 
	{
	}
	
    // Use this for initialization
    void Start () 
	{
		particleSystem = gameObject.GetComponent<ParticleSystem>();
		
		transform.parent = GameObject.FindGameObjectWithTag("MainCamera").transform;
		transform.localPosition = cameraOffset;
		transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
	}
	
	void Update () 
	{
	}
}
