/*
 * When something enters this trigger, plays a big water effect 0.4 below the entering object and a
 * splash sound at that object. Repeats are limited to one per 1.0 of master time.
 */
using UnityEngine;

public class WaterManager : MonoBehaviour 
{
	protected float lastWaterTriggerTime;
	
	protected BM3_FxManager fxManager;
	protected BM3_SoundsManager soundsManager;
	protected WaterSplashEffects waterSplash;
	
	void Awake () 
	{
		fxManager = GameObject.FindGameObjectWithTag("EffectsManager").GetComponent<BM3_FxManager>();
	}
	
	// Use this for initialization
	void Start () 
	{
		waterSplash = GameObject.Find("ObjectFallenSoundEffect").GetComponent<WaterSplashEffects>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		float time = TimeManager.Instance.MasterSource.TotalTime;
		
		// For example, entries at 10.0 and 10.5 give one splash, and a third at 11.2 gives
		// another; because the last time starts at 0, nothing plays before time 1.0.
		if(time - lastWaterTriggerTime > 1.0f)
		{
			Debug.Log("WATER TRIGGER ENTER" + other.transform.root.name);
			
			BM3_FxManager.FxParams fxToPlay = new BM3_FxManager.FxParams();
		
			fxToPlay.type = BM3_FxManager.FxType.WaterBig;

			fxToPlay.position = other.transform.position - Vector3.up*0.4f;
		
			fxManager.SendMessage("PlayFx", fxToPlay);
			waterSplash.SendMessage("PlaySplashSoundEffect", other.transform.position);
			
			lastWaterTriggerTime = time;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
