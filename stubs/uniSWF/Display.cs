// Stand-in for the uniSWF plug-in (pumpkin.display): blank SWF clips on a display list; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;
using pumpkin.events;
using pumpkin.text;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name = "";
		public bool visible = true;
		public float x;
		public float y;

		public DisplayObjectContainer parent { get; internal set; }
	}

	public class DisplayObjectContainer : DisplayObject
	{
		internal List<DisplayObject> children = new List<DisplayObject>();

		public DisplayObject addChild(DisplayObject child)
		{
			return addChildAt(child, children.Count);
		}

		// Any index is accepted: it is clamped to the list.
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child.parent != null)
			{
				child.parent.removeChild(child);
			}
			children.Insert(Math.Max(0, Math.Min(index, children.Count)), child);
			child.parent = this;
			return child;
		}

		// A child that is not here (or null) is ignored.
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child != null && children.Remove(child))
			{
				child.parent = null;
			}
			return child;
		}
	}

	public class MovieClip : DisplayObjectContainer
	{
		// "Flash/x.swf:Symbol" -> "Symbol"; shown for a clip made by code, which has no instance name.
		internal string symbol = "";
		Dictionary<string, int> labelFrames = new Dictionary<string, int>();
		Dictionary<string, Action<CEvent>> frameScripts = new Dictionary<string, Action<CEvent>>();
		int lastFrame = 1;

		public int currentFrame { get; private set; } = 1;
		public string currentLabel { get; private set; } = "";
		public bool isPlaying { get; private set; }
		// The engine frame in which the clip was set playing: it shows that frame before it advances.
		internal int playFrame = -1;
		public bool mouseChildrenEnabled;

		public MovieClip()
		{
		}

		public MovieClip(string swfSymbol)
		{
			symbol = swfSymbol.Substring(swfSymbol.LastIndexOf(':') + 1);
		}

		// The SWF's own child of that name: a blank placeholder made on the first lookup, the same one after.
		public T getChildByName<T>(string childName) where T : DisplayObject, new()
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == childName && child is T)
				{
					return (T)child;
				}
			}
			T made = new T();
			made.name = childName;
			addChild(made);
			return made;
		}

		public void gotoAndStop(string label)
		{
			GoTo(label);
			isPlaying = false;
		}

		public void gotoAndStop(int frame)
		{
			GoTo(frame);
			isPlaying = false;
		}

		public void gotoAndPlay(string label)
		{
			GoTo(label);
			isPlaying = true;
			playFrame = UnityEngine.Time.frameCount;
		}

		public void gotoAndPlay(int frame)
		{
			GoTo(frame);
			isPlaying = true;
			playFrame = UnityEngine.Time.frameCount;
		}

		public void play()
		{
			isPlaying = true;
			playFrame = UnityEngine.Time.frameCount;
		}

		public void stop()
		{
			isPlaying = false;
		}

		// One script per label; a later one replaces it.
		public void addFrameScript(string label, Action<CEvent> handler)
		{
			FrameOf(label);
			frameScripts[label] = handler;
		}

		// A label unseen so far gets the frame after the last known one.
		int FrameOf(string label)
		{
			int frame;
			if (!labelFrames.TryGetValue(label, out frame))
			{
				frame = ++lastFrame;
				labelFrames[label] = frame;
			}
			return frame;
		}

		void GoTo(string label)
		{
			currentFrame = FrameOf(label);
			currentLabel = label;
		}

		void GoTo(int frame)
		{
			currentFrame = frame;
			lastFrame = Math.Max(lastFrame, frame);
			currentLabel = "";
			foreach (KeyValuePair<string, int> pair in labelFrames)
			{
				if (pair.Value == frame)
				{
					currentLabel = pair.Key;
				}
			}
		}

		// One stage tick of a playing clip: it reaches, in frame order, each scripted label after its
		// current frame and runs that script, until a script stops it or sends it elsewhere.
		internal void Advance()
		{
			List<string> ahead = new List<string>();
			foreach (string label in frameScripts.Keys)
			{
				if (labelFrames[label] > currentFrame)
				{
					ahead.Add(label);
				}
			}
			ahead.Sort((a, b) => labelFrames[a].CompareTo(labelFrames[b]));
			foreach (string label in ahead)
			{
				Action<CEvent> script;
				if (!isPlaying || !frameScripts.TryGetValue(label, out script))
				{
					return;
				}
				int frame = labelFrames[label];
				currentFrame = frame;
				currentLabel = label;
				CEvent evt = new CEvent("enterFrame");
				evt.target = this;
				evt.currentTarget = this;
				script(evt);
				if (currentFrame != frame)
				{
					return;
				}
			}
		}
	}

	public class Stage : DisplayObjectContainer
	{
		// Runs the frame scripts of the playing clips on the display list (see MovieClip.Advance).
		internal void Tick()
		{
			List<DisplayObject> all = new List<DisplayObject>();
			Collect(this, all, false);
			foreach (DisplayObject obj in all)
			{
				MovieClip mc = obj as MovieClip;
				if (mc != null && mc.isPlaying && mc.playFrame != UnityEngine.Time.frameCount && IsOnStage(mc))
				{
					mc.Advance();
				}
			}
		}

		// The screen as text, one line per shown object, indented two spaces per depth:
		// clip `name [label]` (`[frame N]` when no label and N != 1) with ` *` when it takes
		// MOUSE_DOWN or CLICK; text field `name: "text"` (then ` (red)` when red). Hidden: invisible
		// subtrees, empty texts, clips below the stage's own children with no label, listener or shown child.
		public string Dump()
		{
			List<string> lines = new List<string>();
			foreach (DisplayObject child in children)
			{
				DumpObject(child, 0, true, lines);
			}
			return string.Join("\n", lines);
		}

		// Finds the first visible clip shown under that name, depth first, and presses it:
		// MOUSE_DOWN, then CLICK if it is still visible on the stage. False when there is none.
		public bool Click(string clipName)
		{
			List<DisplayObject> shown = new List<DisplayObject>();
			Collect(this, shown, true);
			foreach (DisplayObject obj in shown)
			{
				MovieClip mc = obj as MovieClip;
				if (mc != null && ShownName(mc) == clipName)
				{
					mc.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
					if (IsOnStage(mc) && IsShown(mc))
					{
						mc.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
					}
					return true;
				}
			}
			return false;
		}

		static void Collect(DisplayObjectContainer container, List<DisplayObject> all, bool visibleOnly)
		{
			foreach (DisplayObject child in container.children.ToArray())
			{
				if (visibleOnly && !child.visible)
				{
					continue;
				}
				all.Add(child);
				DisplayObjectContainer inner = child as DisplayObjectContainer;
				if (inner != null)
				{
					Collect(inner, all, visibleOnly);
				}
			}
		}

		bool IsOnStage(DisplayObject obj)
		{
			while (obj.parent != null)
			{
				obj = obj.parent;
			}
			return obj == this;
		}

		static bool IsShown(DisplayObject obj)
		{
			for (; obj != null; obj = obj.parent)
			{
				if (!obj.visible)
				{
					return false;
				}
			}
			return true;
		}

		static string ShownName(MovieClip mc)
		{
			return mc.name != "" ? mc.name : mc.symbol;
		}

		static bool DumpObject(DisplayObject obj, int depth, bool top, List<string> lines)
		{
			if (!obj.visible)
			{
				return false;
			}
			string indent = new string(' ', depth * 2);
			TextField tf = obj as TextField;
			if (tf != null)
			{
				if (string.IsNullOrEmpty(tf.text))
				{
					return false;
				}
				lines.Add(indent + tf.name + ": \"" + tf.text + "\"" + (tf.textFormat.color.Equals(UnityEngine.Color.red) ? " (red)" : ""));
				return true;
			}
			MovieClip mc = obj as MovieClip;
			if (mc == null)
			{
				return false;
			}
			StringBuilder line = new StringBuilder(indent + ShownName(mc));
			if (mc.currentLabel != "")
			{
				line.Append(" [" + mc.currentLabel + "]");
			}
			else if (mc.currentFrame != 1)
			{
				line.Append(" [frame " + mc.currentFrame + "]");
			}
			bool button = mc.hasEventListener(MouseEvent.MOUSE_DOWN) || mc.hasEventListener(MouseEvent.CLICK);
			if (button)
			{
				line.Append(" *");
			}
			int at = lines.Count;
			lines.Add(line.ToString());
			bool shownChild = false;
			foreach (DisplayObject child in mc.children)
			{
				shownChild |= DumpObject(child, depth + 1, false, lines);
			}
			if (!top && !button && !shownChild && mc.currentLabel == "" && mc.currentFrame == 1)
			{
				lines.RemoveAt(at);
				return false;
			}
			return true;
		}
	}
}
