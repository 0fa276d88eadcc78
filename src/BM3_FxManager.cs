/*
 * Spawns a visual effect at a position: PlayFx takes an FxParams, resolves its prefab through
 * GetEffect, instantiates it there and destroys it after 5 seconds. None, or an empty prefab
 * field, shows nothing.
 */
using UnityEngine;

public class BM3_FxManager : MonoBehaviour {

	/// <summary>
	/// Bundles type and position into one value so PlayFx can take a single argument.
	/// </summary>
	public struct FxParams
	{
		public FxType type;
		public Vector3 position;
		
		public FxParams(FxType t, Vector3 p) 
		{
			type = t;
			position = p;
		}
	}
	
	public enum FxType
	{
		None             = 0,
		Grass			 = 1,
		GrassPuff        = 2,
		BrownPuff		 = 3,
		PetalFlow		 = 4,
		WaterBig		 = 5,
		WaterDrops		 = 6
	}

	public GameObject grassFx;
	public GameObject grassPuff;
	public GameObject brownPuff;
	public GameObject waterBigFx;
	public GameObject waterDrops;
	public GameObject petalFlow;

	/// <summary>
	/// Maps an effect type to its prefab. Any unknown value falls back to grassFx,
	/// while None gives null.
	/// </summary>
	public GameObject GetEffect(FxType type)
	{
	
		
		GameObject prefab;
		
		switch(type)
		{
		case FxType.Grass:			prefab = grassFx; 	break;
		case FxType.GrassPuff:		prefab = grassPuff; 	break;
		case FxType.BrownPuff:		prefab = brownPuff; 	break;
		case FxType.WaterBig:			prefab = waterBigFx; 	break;
		case FxType.WaterDrops:		prefab = waterDrops;	break;
		case FxType.PetalFlow:		prefab = petalFlow;	break;
		case FxType.None: 			prefab = null; 	break;
		default:					prefab = grassFx; 	break;
		}

		return prefab;
	}
	
	void PlayFx(FxParams parameters)
	{
		GameObject prefab = GetEffect(parameters.type);
		
		if(null == prefab) // no fx
			return;
		
		GameObject temp = Instantiate(prefab) as GameObject;
		Transform t = temp.transform;
		t.position = parameters.position;
		
		// Removed after 5 seconds however long the effect is.
		Destroy(t.gameObject, 5.0f);
	}
}
