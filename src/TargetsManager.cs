/*
 * Keeps the list of registered targets and the parts detached on hit, and relays game messages to
 * them. Targets register themselves in Start. Each registration adds its targetsNum to
 * TotalTargetsCount. OnReset resets every target and then puts each detached part back under its
 * old parent with its saved local pose.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetsManager : MonoBehaviour 
{
	/// <summary>
	/// Holds what is needed to undo a detach: the part, its former parent, the added rigidbody and
	/// its local pose.
	/// </summary>
	public struct DetachData
	{
		public Transform detachedTarget;
		public Transform hisParent;
		public Rigidbody hisRigidbody;
		
		public Vector3 _localPosition;
		public Quaternion _localRotation;
	};
	
	protected int targetsCount;
	public List<Target> targetsList = new List<Target>();
	public List<DetachData> detachedList = new List<DetachData>();

	public int TotalTargetsCount
	{
		get
		{
			return targetsCount;
		}
	}
	
	void OnRegisterTarget(Target target)
	{
		// targetsCount adds targetsNum for each registered target. A target with targetsNum 0 is
		// listed only when forceRegister is set. When both apply, it is listed once.
		if(target.targetsNum > 0)
		{
			targetsList.Add(target);
			targetsCount += target.targetsNum;
		}
		else if(target.forceRegister == true)
		{
			targetsList.Add(target);
		}
	}
	
	void OnRedHit()
	{
		OnSendMessageToTargets("OnRedHit");
	}
	
	void OnWhiteHit()
	{
		OnSendMessageToTargets("OnWhiteHit");
	}
	
	void OnStartGameplay()
	{
		OnSendMessageToTargets("OnStartGameplay");
	}
	
	void OnNotifyDetachTarget(DetachData _detachData)
	{
		detachedList.Add(_detachData);
	}
	
	/// <summary>
	/// Each target resets first. Then each detached part loses its rigidbody and gets its parent
	/// and local pose back, and the list is cleared so no part is restored twice.
	/// </summary>
	void OnReset()
	{
		foreach(Target target in targetsList)
		{
			target.gameObject.BroadcastMessage("OnReset");
		}
		
		foreach(DetachData data in detachedList)
		{
			if(data.hisRigidbody != null)
				Destroy(data.hisRigidbody);
			
			data.detachedTarget.parent = data.hisParent;
			data.detachedTarget.localPosition = data._localPosition;
			data.detachedTarget.localRotation = data._localRotation;
		}
		detachedList.Clear();
	}
	
	void OnInitSession()
	{
		foreach(Target target in targetsList)
		{
			target.BroadcastMessage("OnInitSession");
		}
	}
	
	/// <summary>
	/// SendMessage reaches only components on each target's own object, while
	/// OnBroadCastMessageToTargets also reaches its children.
	/// </summary>
	void OnSendMessageToTargets(string message)
	{
		foreach(Target target in targetsList)
		{
			target.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnBroadCastMessageToTargets(string message)
	{
		foreach(Target target in targetsList)
		{
			target.gameObject.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void Awake () 
	{
	}

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
