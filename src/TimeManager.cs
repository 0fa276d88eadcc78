using UnityEngine;

/// <summary>
/// Game time. The master source follows the engine's frame time, scaled by TimeMultiplier, and
/// stands still while paused.
/// </summary>
public class TimeManager
{
	private static TimeManager instance;
	public static TimeManager Instance
	{
		get
		{
			if(instance == null)
				instance = new TimeManager();
			return instance;
		}
	}

	private TimeSource masterSource = new TimeSource();
	public TimeSource MasterSource
	{
		get { return masterSource; }
	}

	/// <summary>
	/// Advanced once a frame, on the first use in that frame, so no component order matters.
	/// </summary>
	public class TimeSource
	{
		private float totalTime = 0.0f;
		private float deltaTime = 0.0f;
		private float timeMultiplier = 1.0f;
		private bool paused = false;
		private int lastFrame = -1;

		public float TotalTime
		{
			get { Advance(); return totalTime; }
		}

		public float DeltaTime
		{
			get { Advance(); return paused ? 0.0f : deltaTime; }
		}

		public bool IsPaused
		{
			get { return paused; }
		}

		public float TimeMultiplier
		{
			get { return timeMultiplier; }
			set { Advance(); timeMultiplier = value; }
		}

		public void Pause()
		{
			Advance();
			if(!paused)
			{
				paused = true;
				Notify("OnPause");
			}
		}

		public void Resume()
		{
			Advance();
			if(paused)
			{
				paused = false;
				Notify("OnResume");
			}
		}

		// The managers (the interface among them) hear when the game pauses and resumes.
		private void Notify(string message)
		{
			GameObject managers = GameObject.FindGameObjectWithTag("GameManagers");
			if(managers != null)
				managers.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
		}

		private void Advance()
		{
			if(Time.frameCount == lastFrame)
				return;
			lastFrame = Time.frameCount;
			deltaTime = paused ? 0.0f : Time.deltaTime * timeMultiplier;
			totalTime += deltaTime;
		}
	}
}
