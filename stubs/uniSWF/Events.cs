// Stand-in for the uniSWF plug-in (pumpkin.events): events and listeners of the Flash display list.
using System;
using System.Collections.Generic;

namespace pumpkin.events
{
	public class CEvent
	{
		public string type;
		public object target;
		public object currentTarget;

		public CEvent(string type)
		{
			this.type = type;
		}
	}

	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";
		public const string MOUSE_DOWN = "mouseDown";
		public const string MOUSE_UP = "mouseUp";
		public const string MOUSE_ENTER = "mouseEnter";
		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type)
		{
		}
	}

	public class EventDispatcher
	{
		Dictionary<string, List<Action<CEvent>>> listeners = new Dictionary<string, List<Action<CEvent>>>();

		// The same handler added twice is called twice.
		public void addEventListener(string type, Action<CEvent> handler)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(type, out list))
			{
				list = new List<Action<CEvent>>();
				listeners[type] = list;
			}
			list.Add(handler);
		}

		public void removeEventListener(string type, Action<CEvent> handler)
		{
			List<Action<CEvent>> list;
			if (listeners.TryGetValue(type, out list))
			{
				list.RemoveAll(h => h == handler);
			}
		}

		public void removeAllEventListeners(string type)
		{
			listeners.Remove(type);
		}

		public bool hasEventListener(string type)
		{
			List<Action<CEvent>> list;
			return listeners.TryGetValue(type, out list) && list.Count > 0;
		}

		// Calls the listeners of evt.type (as they were when it started) with currentTarget = this.
		public bool dispatchEvent(CEvent evt)
		{
			List<Action<CEvent>> list;
			if (!listeners.TryGetValue(evt.type, out list) || list.Count == 0)
			{
				return false;
			}
			if (evt.target == null)
			{
				evt.target = this;
			}
			evt.currentTarget = this;
			foreach (Action<CEvent> handler in list.ToArray())
			{
				handler(evt);
			}
			return true;
		}
	}
}
