using UnityEngine;

/// <summary>
/// Sits on the level's root object. Level-wide messages are broadcast from here.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public static LevelRoot Instance { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Joins the persistent managers to this level, so that broadcasts from here reach them too.
	/// They leave again on OnLoadNewLevel, before the next load.
	/// </summary>
	public void Initialize()
	{
		GameObject.FindGameObjectWithTag("GameManagers").transform.parent = transform;
	}
}
