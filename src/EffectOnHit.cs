/*
 * On a hit the game manager accepts, spawns an effect 0.8 units below the hit point and plays an
 * optional clip on a source set in the inspector.
 */
using UnityEngine;
using System;

public class EffectOnHit : MonoBehaviour 
{
	protected BM3_GameManager gameManager;
	
	protected Vector3 offsetY = new Vector3(0,-0.8f,0);
	
	public GameObject effectToPlayOnHit;
	
	public AudioSource source;
	public AudioClip clip;

	void Start () 
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<BM3_GameManager>();
		source.volume = 1;
		source.loop = false;
	}
	
	#region callbacks
	void OnHit( RaycastHit hit)
	{
		if(gameManager.HitInvalidPart)
			return;
		
		Transform behindTr = (Instantiate(effectToPlayOnHit) as GameObject).transform;
		behindTr.position = hit.point + offsetY;
		// The spawned effect is destroyed 5 seconds later, so repeated hits do not leave copies
		// behind.
		UnityEngine.Object.Destroy(behindTr.gameObject, 5f);
		
		if(clip != null)
		{
			source.clip = clip;
			SoundsManager.Instance.PlaySource(source);
		}
	}	
	#endregion
}
