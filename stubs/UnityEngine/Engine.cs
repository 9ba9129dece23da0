// Engine stand-in: the scene and the frame loop that Unity's player runs. The host (the example)
// registers a builder for each scene, launches the first one, runs frames and quits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal const float frameTime = 0.02f;
		/// <summary>The builder of each scene, by name, as Application.LoadLevel finds it.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(Object target, int frame)> destroys = new List<(Object, int)>();
		static readonly List<(MonoBehaviour owner, IEnumerator routine, int frame)> routines = new List<(MonoBehaviour, IEnumerator, int)>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static bool building;
		internal static int frame;
		internal static string levelToLoad;

		/// <summary>The objects of the loaded scene, in the order they were made.</summary>
		public static IReadOnlyList<GameObject> sceneObjects => objects;

		/// <summary>Starts the program: reads the saved PlayerPrefs and loads the first scene.</summary>
		public static void Launch (string scene) {
			PlayerPrefs.Load();
			Load(scene);
		}

		/// <summary>Ends the program: OnApplicationQuit on every object, then PlayerPrefs are written.</summary>
		public static void Quit () {
			Broadcast("OnApplicationQuit", c => true);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Takes a built object and its children out of the scene, to be cloned by Instantiate.
		/// </summary>
		public static GameObject Prefab (GameObject root) {
			foreach (GameObject g in Tree(root)) {
				objects.Remove(g);
				g.inScene = false;
			}
			return root;
		}

		public static void Frame () {
			Broadcast("Start", c => {
				bool first = !c.started;
				c.started = true;
				return first;
			});
			Broadcast("FixedUpdate", c => c.started);
			Physics.Step();
			Broadcast("Update", c => c.started);
			foreach (var r in routines.Where(r => r.frame <= frame).ToList()) {
				routines.Remove(r);
				if (r.owner != null && r.owner.gameObject.activeInHierarchy)
					Resume(r.owner, r.routine);
			}
			DG.Tweening.DOTween.Step();
			Broadcast("LateUpdate", c => c.started);
			foreach (var d in destroys.Where(d => d.frame <= frame).ToList()) {
				destroys.Remove(d);
				DestroyNow(d.target);
			}
			frame++;
			Input.EndFrame();
			if (levelToLoad != null)
				Load(levelToLoad);
		}

		static void Load (string scene) {
			levelToLoad = null;
			foreach (GameObject g in objects)
				g.destroyed = true;
			objects.Clear();
			destroys.Clear();
			routines.Clear();
			DG.Tweening.DOTween.Clear();
			frame = 0;
			building = true;
			try {
				scenes[scene]();
			} finally {
				building = false;
			}
			foreach (GameObject g in objects.ToArray())
				Wake(g);
		}

		internal static void Add (GameObject g) {
			g.inScene = true;
			objects.Add(g);
		}

		internal static IEnumerable<GameObject> Tree (GameObject root) {
			return new[] { root }.Concat(root.transform.children.ToArray().SelectMany(c => Tree(c.gameObject)));
		}

		/// <summary>The awake components of root and its children that are active in the scene.</summary>
		internal static IEnumerable<Component> Live (GameObject root) {
			return Tree(root).Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.components.ToArray()).Where(c => c.awoken && !c.Dead);
		}

		/// <summary>Awake, once, on each component of root and its children that is active in the scene.</summary>
		internal static void Wake (GameObject root) {
			if (building || !root.inScene || !root.activeInHierarchy)
				return;
			foreach (GameObject g in Tree(root).Where(g => g.activeInHierarchy))
				foreach (Component c in g.components.ToArray().Where(c => !c.awoken && !c.Dead)) {
					c.awoken = true;
					Send(c, "Awake");
				}
		}

		static void Broadcast (string message, Func<Component, bool> when) {
			foreach (GameObject g in objects.ToArray())
				SendToObject(g, message, when);
		}

		/// <summary>Calls the named method, private or public, on the component; an error is logged, as Unity does.</summary>
		internal static void Send (Component c, string message, params object[] args) {
			Type type = c.GetType();
			if (!methods.TryGetValue((type, message), out MethodInfo m))
				methods[(type, message)] = m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try {
				m?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : args, null);
			} catch (Exception e) {
				Debug.LogError(e);
			}
		}

		internal static void SendToObject (GameObject g, string message, Func<Component, bool> when, params object[] args) {
			foreach (Component c in g.components.ToArray())
				if (!c.Dead && c.awoken && g.activeInHierarchy && when(c))
					Send(c, message, args);
		}

		/// <summary>Runs the coroutine to its next yield and, if it goes on, keeps it until its wait is over.</summary>
		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext())
				routines.Add((owner, routine, frame + (routine.Current is WaitForSeconds w ? Frames(w.seconds) : 1)));
		}

		static int Frames (float seconds) { return (int)Math.Ceiling(seconds / frameTime - 1e-3); }

		internal static void Destroy (Object target, float seconds) { destroys.Add((target, frame + Frames(seconds))); }

		internal static void DestroyNow (Object target) {
			if (target == null)
				return;
			if (target is GameObject g) {
				foreach (GameObject d in Tree(g).ToList()) {
					d.destroyed = true;
					objects.Remove(d);
				}
				g.transform.Link(null);
			} else if (target is Component c) {
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				target.destroyed = true;
			}
		}

		/// <summary>
		/// Copies original's object and its children as Unity serializes them: public fields, lists and
		/// [Serializable] classes deep, references inside the copied hierarchy pointed at their copies.
		/// </summary>
		internal static T Clone<T> (T original, Vector3? position, Quaternion rotation) where T : Object {
			GameObject root = original is Component oc ? oc.gameObject : original as GameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(root, null, map);
			foreach (var pair in map.Where(p => p.Key is Component))
				CopyFields(pair.Key, pair.Value, map);
			copy.name = root.name + "(Clone)";
			if (position != null) {
				copy.transform.position = position.Value;
				copy.transform.rotation = rotation;
			}
			Wake(copy);
			return (T)map[original];
		}

		static GameObject CopyTree (GameObject original, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
			map[original] = copy;
			foreach (Component c in original.components) {
				Component n = c.GetType() == typeof(Transform) ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
				if (!ReferenceEquals(n, copy.transform))
					copy.Attach(n);
				map[c] = n;
			}
			copy.transform.Link(parent);
			foreach (Transform child in original.transform.children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields (object from, object to, Dictionary<Object, Object> map) {
			foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => !f.IsInitOnly))
				f.SetValue(to, Copy(f.GetValue(from), map));
		}

		static object Copy (object value, Dictionary<Object, Object> map) {
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is IList list) {
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					l.Add(Copy(item, map));
				return l;
			}
			if (value == null || value is string || !value.GetType().IsClass || !value.GetType().IsDefined(typeof(SerializableAttribute), false))
				return value;
			object n = Activator.CreateInstance(value.GetType(), true);
			CopyFields(value, n, map);
			return n;
		}
	}

	public static class Time {
		public static float deltaTime => Engine.frameTime;
		public static float timeSinceLevelLoad => Engine.frame * Engine.frameTime;
	}

	public static class Application {
		public static void LoadLevel (string name) { Engine.levelToLoad = name; }
	}

	public class WaitForSeconds {
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
}
