using UnityEngine;

/// <summary>
/// State machine component. Subclasses add their states to fsmObject; a plain component gets one
/// state per entry of stateNames, whose enter, exec and exit send On[Name]Enter, On[Name]Exec and
/// On[Name]Exit (with the master time) to the object's components. Start enters startState and
/// Update runs the current state's exec.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public delegate void Function(FSMObject self, float time);

	public class FSMObject : DALTETEC.Core.FSM.Object<FSMObject, int>
	{
		public void AddState(int newState, FiniteStateMachine.Function enter, FiniteStateMachine.Function exec, FiniteStateMachine.Function exit)
		{
			base.AddState(newState, enter.Invoke, exec.Invoke, exit.Invoke);
		}
	}

	public int startState = 0;
	public string[] stateNames;

	protected FSMObject fsmObject;

	public int State
	{
		get { return fsmObject.State; }
		set { fsmObject.State = value; }
	}

	public int PrevState
	{
		get { return fsmObject.PrevState; }
	}

	protected void Awake()
	{
		fsmObject = new FSMObject();
		if(stateNames == null)
			return;
		for(int i = 0; i < stateNames.Length; i++)
		{
			string name = stateNames[i];
			fsmObject.AddState(i,
				delegate(FSMObject self, float time) { SendMessage("On" + name + "Enter", time); },
				delegate(FSMObject self, float time) { SendMessage("On" + name + "Exec", time); },
				delegate(FSMObject self, float time) { SendMessage("On" + name + "Exit", time); });
		}
	}

	protected void Start()
	{
		State = startState;
	}

	protected void Update()
	{
		fsmObject.Update();
	}
}
