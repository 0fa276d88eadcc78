// Stand-in for the Unity engine (legacy Unity 3/4 API): objects, game objects, components, messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditModeAttribute : Attribute
	{
	}

	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// Destroyed objects compare equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public override bool Equals(object o)
		{
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			// Only GameObjects can be copied here. Unity's Instantiate also accepts a component or
			// another object, and for a component it copies the component's game object and
			// returns the copy's component.
			if(ReferenceEquals(go, null))
				throw new NotSupportedException("stand-in Instantiate copies GameObjects only");
			return GameObject.Clone(go);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0.0f);
		}

		// Deferred to the end of the frame in which t seconds have passed.
		public static void Destroy(Object obj, float t)
		{
			if(obj == null)
				return;
			Engine.destroys.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			Component c = obj as Component;
			GameObject go = ReferenceEquals(c, null) ? obj as GameObject : c.gameObject;
			if(!ReferenceEquals(go, null))
				go.keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool isTemplate;
		internal bool keepOnLoad;
		readonly Transform tr;

		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			Attach(tr);
			Engine.objects.Add(this);
		}

		// Stand-in only: a prefab the host makes. It and its children are not in the scene: no
		// callbacks, no Awake, not found by Find; Instantiate makes live copies.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.isTemplate = true;
			return go;
		}

		public Transform transform
		{
			get { return tr; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		// Legacy flag of this object alone.
		public bool active
		{
			get { return activeSelf; }
			set
			{
				activeSelf = value;
				Engine.AwakeTree(this);
			}
		}

		internal bool ActiveInHierarchy
		{
			get { return activeSelf && (tr.parent == null || tr.parent.gameObject.ActiveInHierarchy); }
		}

		// Live in the scene and active: gets callbacks and messages.
		internal bool Running
		{
			get { return !destroyed && ActiveInHierarchy && !tr.root.gameObject.isTemplate; }
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlags(tr, state);
			Engine.AwakeTree(this);
		}

		static void SetFlags(Transform t, bool state)
		{
			t.gameObject.activeSelf = state;
			foreach(Transform c in t.children)
				SetFlags(c, state);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			Component c = (Component)Activator.CreateInstance(typeof(T), true);
			Attach(c);
			if(Running && Engine.building == 0)
				Engine.AwakeComponent(c);
			return (T)c;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
				if(type.IsInstanceOfType(c))
					return c;
			return null;
		}

		// Self first, then the children depth first; active objects only.
		public T GetComponentInChildren<T>() where T : Component
		{
			if(!ActiveInHierarchy)
				return null;
			T found = GetComponent<T>();
			for(int i = 0; found == null && i < tr.children.Count; i++)
				found = tr.children[i].gameObject.GetComponentInChildren<T>();
			return found;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}

		void Collect<T>(List<T> list) where T : Component
		{
			if(!ActiveInHierarchy)
				return;
			foreach(Component c in components)
				if(c is T)
					list.Add((T)c);
			foreach(Transform child in tr.children)
				child.gameObject.Collect(list);
		}

		public void SendMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage(string methodName, object value)
		{
			Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options, false);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Messages.Send(this, methodName, value, true, options, false);
		}

		public void BroadcastMessage(string methodName)
		{
			Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			Messages.Send(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, true);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Messages.Send(this, methodName, null, false, options, true);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Messages.Send(this, methodName, parameter, true, options, true);
		}

		public static GameObject Find(string name)
		{
			// Only the whole name is matched. A name containing '/' is not followed as a path
			// through the hierarchy, unlike Unity, which does follow it.
			foreach(GameObject go in Engine.objects)
				if(go.name == name && go.Running)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined finds nothing and gives null in this stub, unlike Unity,
			// which throws for an undefined tag.
			foreach(GameObject go in Engine.objects)
				if(go.tag == tag && go.Running)
					return go;
			return null;
		}

		// Deep copy of the hierarchy; public fields of scripts (all fields of engine components)
		// are copied, references into the copied hierarchy point to the copies; then Awake.
		internal static GameObject Clone(GameObject src)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			GameObject root = CloneTree(src, null, map, pairs);
			root.name = src.name + "(Clone)";
			for(int i = 0; i < pairs.Count; i += 2)
				CopyFields(pairs[i], pairs[i + 1], map);
			Engine.AwakeTree(root);
			return root;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.activeSelf = src.activeSelf;
			map[src] = go;
			map[src.tr] = go.tr;
			go.tr.localPosition = src.tr.localPosition;
			go.tr.localRotation = src.tr.localRotation;
			go.tr.localScale = src.tr.localScale;
			go.tr.SetParentRaw(parent);
			foreach(Component c in src.components)
			{
				if(c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(c);
				pairs.Add(copy);
			}
			foreach(Transform child in src.tr.children)
				CloneTree(child.gameObject, go.tr, map, pairs);
			return go;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			for(Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Component).Assembly;
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(engine || f.IsPublic)
						f.SetValue(dst, Remap(f.GetValue(src), map));
			}
			dst.OnCloned();
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object copy;
			if(!ReferenceEquals(o, null) && map.TryGetValue(o, out copy))
				return copy;
			Array array = value as Array;
			if(array != null)
			{
				Array a = (Array)array.Clone();
				for(int i = 0; i < a.Length; i++)
					a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			IList list = value as IList;
			if(list != null && value.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach(object item in list)
					l.Add(Remap(item, map));
				return l;
			}
			return value;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;
		internal bool started;

		public GameObject gameObject
		{
			get { return go; }
		}

		public Transform transform
		{
			get { return go.transform; }
		}

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Animation animation
		{
			get { return GetComponent<Animation>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public T GetComponent<T>() where T : Component
		{
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return go.GetComponent(type);
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return go.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return go.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName)
		{
			go.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			go.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			go.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			go.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			go.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			go.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			go.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			go.BroadcastMessage(methodName, parameter, options);
		}

		// Hooks of the engine's own components.
		internal virtual void EngineStart()
		{
		}

		internal virtual void Tick(float dt)
		{
		}

		internal virtual void OnCloned()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator body;
		internal bool done;
		internal int frame;
		internal object wait;
	}

	// Calls methods by name on the scripts of an object, as SendMessage and the engine callbacks do.
	internal static class Messages
	{
		static readonly Dictionary<KeyValuePair<Type, string>, KeyValuePair<MethodInfo, Type>[]> cache = new Dictionary<KeyValuePair<Type, string>, KeyValuePair<MethodInfo, Type>[]>();

		// Methods of that name with no parameter or one (value = its type), most derived first.
		static KeyValuePair<MethodInfo, Type>[] Find(Type type, string name)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
			KeyValuePair<MethodInfo, Type>[] found;
			if(cache.TryGetValue(key, out found))
				return found;
			List<KeyValuePair<MethodInfo, Type>> list = new List<KeyValuePair<MethodInfo, Type>>();
			for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if(m.Name == name && ps.Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(new KeyValuePair<MethodInfo, Type>(m, ps.Length == 0 ? null : ps[0].ParameterType));
				}
			found = list.ToArray();
			cache[key] = found;
			return found;
		}

		internal static bool Call(MonoBehaviour target, string name, object arg, bool hasArg)
		{
			MethodInfo noParam = null;
			foreach(KeyValuePair<MethodInfo, Type> m in Find(target.GetType(), name))
			{
				if(m.Value == null)
				{
					if(noParam == null)
						noParam = m.Key;
				}
				else if(hasArg && (arg == null ? !m.Value.IsValueType : m.Value.IsInstanceOfType(arg)))
				{
					m.Key.Invoke(target, BindingFlags.DoNotWrapExceptions, null, new object[] { arg }, null);
					return true;
				}
			}
			if(noParam == null)
				return false;
			noParam.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
			return true;
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			if(!SendTo(go, name, arg, hasArg, broadcast) && options == SendMessageOptions.RequireReceiver)
				Engine.Print("error: SendMessage " + name + " has no receiver!");
		}

		static bool SendTo(GameObject go, string name, object arg, bool hasArg, bool broadcast)
		{
			if(!go.Running)
				return false;
			bool received = false;
			foreach(Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if(!ReferenceEquals(mb, null) && !mb.destroyed && Call(mb, name, arg, hasArg))
					received = true;
			}
			if(broadcast)
				foreach(Transform child in go.transform.children.ToArray())
					received |= SendTo(child.gameObject, name, arg, hasArg, true);
			return received;
		}
	}
}
