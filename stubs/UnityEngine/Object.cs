// Engine stand-in: Unity's object model (Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform). A destroyed object equals null; the scene itself is in Engine.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Object {
		string objectName;
		internal bool destroyed;
		internal virtual bool Dead => destroyed;
		internal virtual Object Owner => this;

		public string name { get { return Owner.objectName; } set { Owner.objectName = value; } }

		public static implicit operator bool (Object o) { return o != null; }
		public static bool operator == (Object a, Object b) {
			bool aNull = a is null || a.Dead, bNull = b is null || b.Dead;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Plain reference equality in this stub, so a destroyed object's Equals(null) is false
		/// here; Unity's Equals compares as == does and treats a destroyed object as null.
		/// </summary>
		public override bool Equals (object o) { return base.Equals(o); }
		public override int GetHashCode () { return base.GetHashCode(); }
		/// <summary>
		/// Gives the bare name in this stub; Unity adds the type in parentheses after it.
		/// </summary>
		public override string ToString () { return name; }

		public static T Instantiate<T> (T original) where T : Object { return Engine.Clone(original, null, Quaternion.identity); }
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object { return Engine.Clone(original, position, rotation); }
		public static void Destroy (Object obj, float t = 0) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate (Object obj) { Engine.DestroyNow(obj); }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject => this;
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject () : this("New Game Object") { }
		public GameObject (string name) {
			this.name = name;
			Attach(new Transform());
			Engine.Add(this);
		}

		/// <summary>
		/// A RectTransform added to a new object takes the place of its Transform. A second
		/// Rigidbody is not added: null is returned, as Unity does.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() {
			if (typeof(T) == typeof(Rigidbody) && GetComponent<Rigidbody>() != null)
				return null;
			T c = new T();
			Attach(c);
			Engine.Wake(this);
			return c;
		}
		internal void Attach (Component c) {
			c.gameObject = this;
			if (c is Transform t) {
				components.Remove(transform);
				components.Insert(0, transform = t);
			} else {
				components.Add(c);
			}
		}

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T> () { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T> () {
			return Engine.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public void SetActive (bool value) {
			if (activeSelf == value)
				return;
			List<Component> wasLive = Engine.Live(this).ToList();
			activeSelf = value;
			if (value)
				Engine.Wake(this);
			else
				foreach (Component c in wasLive)
					Engine.Send(c, "OnDisable");
		}

		/// <summary>
		/// Matches only a whole name in this stub; Unity's Find also takes a slash-separated path
		/// through the hierarchy.
		/// </summary>
		public static GameObject Find (string name) { return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
	}

	public class Component : Object {
		internal bool awoken, started;
		internal override bool Dead => destroyed || gameObject.destroyed;
		internal override Object Owner => gameObject;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T> () { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field in this stub, so setting it sends neither OnEnable nor OnDisable, as
		/// Unity's enabled property does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		/// <summary>
		/// Returns nothing in this stub; Unity's StartCoroutine returns a Coroutine.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) { Engine.Resume(this, routine); }
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position {
			get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
			set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		/// <summary>
		/// Setting the parent keeps the world position and rotation.
		/// </summary>
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				Link(value);
				position = p;
				rotation = r;
			}
		}
		internal void Link (Transform newParent) {
			parentTransform?.children.Remove(this);
			parentTransform = newParent;
			newParent?.children.Add(this);
		}
		public int childCount => children.Count;
		public Transform GetChild (int index) { return children[index]; }

		public void LookAt (Transform target) { LookAt(target.position); }
		public void LookAt (Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
		public void Rotate (Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
		public Vector3 TransformDirection (Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection (Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
		internal Vector3 TransformPoint (Vector3 point) {
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parent == null ? p : parent.TransformPoint(p);
		}
		internal Vector3 InverseTransformPoint (Vector3 point) {
			Vector3 p = Quaternion.Inverse(localRotation) * ((parent == null ? point : parent.InverseTransformPoint(point)) - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}
		public Vector3 InverseTransformPoint (float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}
}
