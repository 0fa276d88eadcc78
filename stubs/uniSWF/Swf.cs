// Stand-in for the uniSWF plug-in (pumpkin.swf): the UI camera's behaviour that owns the stage and ticks it.
using pumpkin.display;
using UnityEngine;

namespace pumpkin.swf
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		public static string overlayCameraName = "";

		// The behaviour on the active object named overlayCameraName, or null.
		public static MovieClipOverlayCameraBehaviour instance
		{
			get
			{
				GameObject go = GameObject.Find(overlayCameraName);
				return go != null ? go.GetComponent<MovieClipOverlayCameraBehaviour>() : null;
			}
		}

		Stage stageObject;

		public Stage stage
		{
			get
			{
				if (stageObject == null)
				{
					stageObject = new Stage();
				}
				return stageObject;
			}
		}

		public void Update()
		{
			if (stageObject != null)
			{
				stageObject.Tick();
			}
		}
	}
}
