// Stand-in for the Unity engine (legacy Unity 3/4 API): Transform and a plain physics
// (rigidbodies, box colliders, raycasts, trigger and collision messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;
		Transform parentTr;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition
		{
			get { return localPos; }
			set { localPos = value; }
		}

		public Quaternion localRotation
		{
			get { return localRot; }
			set { localRot = value.Normalized(); }
		}

		public Vector3 localScale
		{
			get { return localScl; }
			set { localScl = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRot.eulerAngles; }
		}

		// Setting the parent keeps the world pose.
		public Transform parent
		{
			get { return parentTr; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentRaw(value);
				position = p;
				rotation = r;
				localScl = value == null ? s : Divide(s, value.lossyScale);
				Engine.AwakeTree(gameObject);
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if(parentTr != null)
				parentTr.children.Remove(this);
			parentTr = value;
			if(value != null)
				value.children.Add(this);
		}

		public Transform root
		{
			get { return parentTr == null ? this : parentTr.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Transform FindChild(string name)
		{
			foreach(Transform c in children)
				if(c.name == name)
					return c;
			return null;
		}

		public Vector3 position
		{
			get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
			set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
			set { localRot = parentTr == null ? value.Normalized() : (Quaternion.Inverse(parentTr.rotation) * value.Normalized()).Normalized(); }
		}

		public Vector3 lossyScale
		{
			get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value, Vector3.up); }
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 d = worldPosition - position;
			if(d.sqrMagnitude > 1e-12f)
				rotation = Quaternion.LookRotation(d, Vector3.up);
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTr == null ? v : parentTr.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if(parentTr != null)
				p = parentTr.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (p - localPos), localScl);
		}

		internal Vector3 InverseTransformVector(Vector3 v)
		{
			if(parentTr != null)
				v = parentTr.InverseTransformVector(v);
			return Divide(Quaternion.Inverse(localRot) * v, localScl);
		}

		internal bool IsUnder(Transform t)
		{
			return this == t || (parentTr != null && parentTr.IsUnder(t));
		}

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public enum RigidbodyInterpolation
	{
		None,
		Interpolate,
		Extrapolate
	}

	// Mass 1. Forces are gathered and applied at the next physics step.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>
		/// Stored only: Step never turns the body by it, whereas Unity rotates a rigidbody
		/// according to its angular velocity.
		/// </summary>
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public RigidbodyInterpolation interpolation;
		internal Vector3 gathered;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			gathered += mode == ForceMode.Force || mode == ForceMode.Acceleration ? force * Time.fixedDeltaTime : force;
		}

		// Away from the explosion, falling off linearly to nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 d = position - explosionPosition;
			float distance = d.magnitude;
			if(distance > explosionRadius)
				return;
			// The push goes along the line from the centre to the body: at the centre there is none.
			if(distance < 1e-5f)
				return;
			Vector3 direction = d / distance;
			AddForce(direction * explosionForce * (1.0f - distance / explosionRadius), ForceMode.Force);
		}

		// No torque here: the push moves the body only.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// Only BoxCollider overrides these three, so any other collider kind never overlaps and is
		/// never hit by a ray here, unlike Unity's colliders.
		/// </summary>
		internal virtual bool Contains(Vector3 point)
		{
			return false;
		}

		internal virtual Vector3[] Points()
		{
			return new Vector3[0];
		}

		internal virtual bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			return false;
		}
	}

	// An oriented box: center and size in the local space of its transform.
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		Vector3 Half
		{
			get { return new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f; }
		}

		internal override bool Contains(Vector3 point)
		{
			Vector3 p = transform.InverseTransformPoint(point) - center;
			Vector3 h = Half;
			return Math.Abs(p.x) <= h.x && Math.Abs(p.y) <= h.y && Math.Abs(p.z) <= h.z;
		}

		// Center and corners in world space.
		internal override Vector3[] Points()
		{
			Vector3 h = Half;
			Vector3[] points = new Vector3[9];
			points[8] = transform.TransformPoint(center);
			for(int i = 0; i < 8; i++)
				points[i] = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
			return points;
		}

		// Slab test in local space; a ray starting inside the box does not hit it.
		internal override bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformVector(ray.direction);
			Vector3 h = Half;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0;
			int axis = -1;
			for(int i = 0; i < 3; i++)
			{
				if(Math.Abs(d[i]) < 1e-9f)
				{
					if(o[i] < -h[i] || o[i] > h[i])
						return false;
					continue;
				}
				float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i], s = -1;
				if(t1 > t2)
				{
					float swap = t1;
					t1 = t2;
					t2 = swap;
					s = 1;
				}
				if(t1 > tmin)
				{
					tmin = t1;
					axis = i;
					sign = s;
				}
				tmax = Math.Min(tmax, t2);
				if(tmin > tmax)
					return false;
			}
			if(axis < 0 || tmin < 0 || tmin > maxDistance)
				return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			hit.point = ray.origin + ray.direction * tmin;
			hit.distance = tmin;
			hit.normal = (transform.rotation * n).normalized;
			hit.collider = this;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Transform transform
		{
			get { return collider == null ? null : collider.transform; }
		}
	}

	public class Collision
	{
		internal Collision(Collider other)
		{
			collider = other;
		}

		// The other object's collider.
		public Collider collider { get; private set; }

		public GameObject gameObject
		{
			get { return collider.gameObject; }
		}
	}

	public static class Physics
	{
		internal static readonly HashSet<KeyValuePair<Rigidbody, Collider>> contacts = new HashSet<KeyValuePair<Rigidbody, Collider>>();

		static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach(GameObject go in Engine.objects)
				if(go.Running)
					foreach(Component c in go.components)
					{
						T t = c as T;
						Collider col = c as Collider;
						if(t != null && (col == null || col.enabled))
							list.Add(t);
					}
			return list;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach(Collider c in Live<Collider>())
			{
				RaycastHit hit;
				if(c.Raycast(ray, distance, out hit))
					hits.Add(hit);
			}
			return hits.ToArray();
		}

		// Integrates the bodies (gathered forces, gravity, velocity), then sends OnTriggerEnter to
		// both sides of a new overlap with a trigger, and OnCollisionEnter to a body newly meeting a
		// solid collider. A body without colliders meets colliders with its position (no triggers).
		internal static void Step(float dt)
		{
			List<Rigidbody> bodies = Live<Rigidbody>();
			foreach(Rigidbody b in bodies)
			{
				b.velocity += b.gathered;
				b.gathered = Vector3.zero;
				if(b.useGravity)
					b.velocity += new Vector3(0, -9.81f, 0) * dt;
				// Bodies move straight through solid colliders in this stub; Unity would push them
				// apart and change their velocity.
				if(b.velocity != Vector3.zero)
					b.position += b.velocity * dt;
			}
			List<Collider> colliders = Live<Collider>();
			List<KeyValuePair<Rigidbody, Collider>> touching = new List<KeyValuePair<Rigidbody, Collider>>();
			List<Collider> mine = new List<Collider>();
			foreach(Rigidbody b in bodies)
			{
				Collider[] own = b.GetComponentsInChildren<Collider>();
				foreach(Collider c in colliders)
				{
					if(c.transform.IsUnder(b.transform))
						continue;
					Collider met = null;
					bool touch = false;
					foreach(Collider o in own)
						if(o.enabled && Overlap(o, c))
						{
							met = o;
							touch = true;
							break;
						}
					if(own.Length == 0)
						touch = c.Contains(b.position);
					if(touch)
					{
						touching.Add(new KeyValuePair<Rigidbody, Collider>(b, c));
						mine.Add(met);
					}
				}
			}
			HashSet<KeyValuePair<Rigidbody, Collider>> old = new HashSet<KeyValuePair<Rigidbody, Collider>>(contacts);
			contacts.Clear();
			for(int i = 0; i < touching.Count; i++)
			{
				Rigidbody b = touching[i].Key;
				Collider c = touching[i].Value, met = mine[i];
				contacts.Add(touching[i]);
				if(old.Contains(touching[i]) || b.destroyed || c.destroyed)
					continue;
				// Only the body's object gets OnCollisionEnter here, whereas Unity sends it to the
				// other collider's object as well; no stay or exit message is ever sent, unlike
				// Unity.
				if(c.isTrigger || (met != null && met.isTrigger))
				{
					if(met != null)
					{
						c.gameObject.SendMessage("OnTriggerEnter", met, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
					}
				}
				else
					b.gameObject.SendMessage("OnCollisionEnter", new Collision(c), SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Boxes overlap here only when a corner or centre of one lies inside the other, so two
		/// boxes crossing like a plus sign are missed, unlike Unity, which detects any overlap.
		/// </summary>
		static bool Overlap(Collider a, Collider b)
		{
			foreach(Vector3 p in a.Points())
				if(b.Contains(p))
					return true;
			foreach(Vector3 p in b.Points())
				if(a.Contains(p))
					return true;
			return false;
		}
	}
}
