// Stand-in for the Unity engine (legacy Unity 3/4 API): legacy Animation, audio, particles,
// renderer, material, camera. Nothing is drawn or heard: clips are a name and a length.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		// Stand-in only: a blank clip.
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }

		public float length
		{
			get { return clip.length; }
		}
		public float speed = 1.0f;
		public float time;
		// Playing.
		public bool enabled;

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 1.0f; }
			set { time = value * length; }
		}

		internal AnimationState Copy()
		{
			return (AnimationState)MemberwiseClone();
		}
	}

	// A state that reaches its end holds normalizedTime 1, still counts as playing for one more
	// frame, then stops; playing it again starts over.
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		bool touched;

		public bool playAutomatically = true;

		// Setting the default clip also adds its state when missing.
		public AnimationClip clip
		{
			get { return defaultClip; }
			set
			{
				defaultClip = value;
				if(value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(newName, clip));
		}

		// A part of the clip (a new clip of that name), frames at 30 per second.
		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AddClip(new AnimationClip(newName, (lastFrame - firstFrame) / 30.0f), newName);
		}

		public bool isPlaying
		{
			get { return states.Exists(s => s.enabled); }
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play()
		{
			return defaultClip != null && Play(defaultClip.name);
		}

		// Stops and rewinds the others; keeps this state's time unless it has run to its end.
		public bool Play(string animation)
		{
			touched = true;
			AnimationState state = this[animation];
			if(state == null)
				return false;
			foreach(AnimationState s in states)
				if(s != state && s.enabled)
				{
					s.enabled = false;
					s.time = 0;
				}
			if(!state.enabled && state.time >= state.length)
				state.time = 0;
			state.enabled = true;
			return true;
		}

		public void Stop()
		{
			touched = true;
			foreach(AnimationState s in states)
			{
				s.enabled = false;
				s.time = 0;
			}
		}

		// Nothing is posed here.
		public void Sample()
		{
		}

		internal override void EngineStart()
		{
			if(playAutomatically && !touched)
				Play();
		}

		internal override void Tick(float dt)
		{
			foreach(AnimationState s in states)
			{
				if(!s.enabled)
					continue;
				if(s.speed > 0 && s.time >= s.length)
					s.enabled = false;
				else
				{
					s.time = Mathf.Clamp(s.time + dt * s.speed, 0, s.length);
					if(s.time > s.length - 1e-4f)
						s.time = s.length;
				}
			}
		}

		internal override void OnCloned()
		{
			states = states.ConvertAll(s => s.Copy());
		}
	}

	public sealed class AudioClip : Object
	{
		// Stand-in only: a blank clip.
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	// Play prints "sound: <clip>"; playing lasts the clip's length, or until Stop when looping.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1.0f;
		public bool loop;
		public bool playOnAwake = true;
		public float minDistance = 1.0f;
		public float time;
		bool playing;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			if(clip == null)
				return;
			Engine.Print("sound: " + clip.name);
			if(playing)
				time = 0;
			playing = true;
		}

		public void Stop()
		{
			playing = false;
			time = 0;
		}

		internal override void Tick(float dt)
		{
			if(!playing)
				return;
			if(clip == null)
			{
				Stop();
				return;
			}
			time += dt;
			if(time > clip.length - 1e-4f)
			{
				if(!loop)
					Stop();
				else
					time = clip.length > 0 ? time % clip.length : 0;
			}
		}
	}

	public class ParticleSystem : Component
	{
		bool playing;

		public bool isPlaying
		{
			get { return playing; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}
	}

	public sealed class Material : Object
	{
		Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0, 0);
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			offsets[propertyName] = offset;
		}

		internal Material Copy()
		{
			Material m = new Material();
			m.name = name;
			m.offsets = new Dictionary<string, Vector2>(offsets);
			return m;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material mat;

		// This renderer's own material.
		public Material material
		{
			get
			{
				if(mat == null)
				{
					mat = new Material();
					mat.name = name + " (Instance)";
				}
				return mat;
			}
		}

		internal override void OnCloned()
		{
			if(mat != null)
				mat = mat.Copy();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60.0f;
	}
}
