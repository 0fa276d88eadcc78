using System.Collections.Generic;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// A state machine whose states are enter, exec and exit functions. Each function gets the
	/// machine itself (as T) and the master time. Setting State to the state it already has does
	/// nothing; an exit runs only for a state that was entered with functions.
	/// </summary>
	public class Object<T, TState> where T : Object<T, TState>
	{
		public delegate void Function(T self, float time);

		private Dictionary<TState, Function[]> states = new Dictionary<TState, Function[]>();
		private Function[] current;
		private TState state;
		private TState prevState;
		private bool hasState = false;

		public TState State
		{
			get { return state; }
			set
			{
				if(hasState && EqualityComparer<TState>.Default.Equals(state, value))
					return;
				
				if(current != null)
					current[2]((T)this, Now);
				
				prevState = state;
				state = value;
				hasState = true;
				states.TryGetValue(value, out current);
				
				if(current != null)
					current[0]((T)this, Now);
			}
		}

		public TState PrevState
		{
			get { return prevState; }
		}

		public void AddState(TState newState, Function enter, Function exec, Function exit)
		{
			states[newState] = new Function[] { enter, exec, exit };
		}

		public void Update()
		{
			if(current != null)
				current[1]((T)this, Now);
		}

		private static float Now
		{
			get { return TimeManager.Instance.MasterSource.TotalTime; }
		}
	}
}
