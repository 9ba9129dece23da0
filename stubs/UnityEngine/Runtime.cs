// Engine stand-in: Input as the host sets it, PlayerPrefs kept in a plain text file, Debug, Screen,
// attributes, and the plain components the scripts use (Camera, Animator, ParticleSystem,
// AudioSource) with blank placeholders for art (Material, Sprite).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public struct Touch {
		public Vector2 position;
	}

	/// <summary>
	/// Holds what the host sets: axes, mouse, touches and tilt. A button "down" or "up" lasts one frame.
	/// </summary>
	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static bool held, down, up;
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static readonly List<Touch> touches = new List<Touch>();

		public static float GetAxis (string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static void SetAxis (string axisName, float value) { axes[axisName] = value; }
		public static bool GetMouseButton (int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown (int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp (int button) { return button == 0 && up; }
		public static void SetMouseButton (bool pressed) {
			down = pressed && !held;
			up = !pressed && held;
			held = pressed;
		}
		internal static void EndFrame () { down = up = false; }
		public static int touchCount => touches.Count;
		public static Touch GetTouch (int index) { return touches[index]; }
	}

	/// <summary>
	/// Values kept across launches in a plain text file, read at launch and written at quit.
	/// </summary>
	public static class PlayerPrefs {
		public static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
		static readonly SortedDictionary<string, object> values = new SortedDictionary<string, object>();
		public static IEnumerable<KeyValuePair<string, object>> all => values;

		public static int GetInt (string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt (string key, int value) { values[key] = value; }
		public static string GetString (string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString (string key, string value) { values[key] = value; }

		internal static void Load () {
			values.Clear();
			if (File.Exists(file))
				foreach (string[] line in File.ReadAllLines(file).Select(l => l.Split('\t')))
					values[line[0]] = line[1] == "int" ? int.Parse(line[2]) : line[2];
		}
		internal static void Save () {
			File.WriteAllLines(file, values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));
		}
	}

	public static class Debug {
		public static void Log (object message) { Console.Error.WriteLine(message); }
		public static void LogError (object message) { Console.Error.WriteLine("Error: " + message); }
		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Gizmos {
		public static Color color;
	}

	public static class Screen {
		public static int width => 1280;
		public static int height => 720;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute {
		public RangeAttribute (float min, float max) { }
	}

	/// <summary>Marks a method that the inspector's menu runs on the component.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenuAttribute : Attribute {
		public ContextMenuAttribute (string itemName) { }
	}

	public class MissingReferenceException : Exception { }

	public class Material : Object { }

	public class Sprite : Object { }

	/// <summary>
	/// A perspective camera with a 60 degree vertical field of view; Camera.main is the first active one
	/// tagged "MainCamera".
	/// </summary>
	public class Camera : Behaviour {
		public float farClipPlane = 1000;
		public static Camera main => Engine.objects.Where(g => g.tag == "MainCamera" && g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		public Ray ScreenPointToRay (Vector3 pos) {
			float tan = (float)Math.Tan(Math.PI / 6);
			Vector3 dir = new Vector3((2 * pos.x / Screen.width - 1) * tan * Screen.width / Screen.height, (2 * pos.y / Screen.height - 1) * tan, 1);
			return new Ray(transform.position, transform.rotation * dir);
		}
	}

	/// <summary>
	/// Plays no animation: it keeps the state played and the float parameters. The controller's root
	/// motion is stood in for by moving the object forward at the value of motionParameter, in units a
	/// second.
	/// </summary>
	public class Animator : Behaviour {
		public string motionParameter;
		public string state;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public void Play (string stateName) { state = stateName; }
		public void SetFloat (string name, float value) { floats[name] = value; }
		float GetFloat (string name) { return floats.TryGetValue(name, out float v) ? v : 0; }

		void Update () {
			if (motionParameter != null)
				transform.position = transform.position + transform.forward * GetFloat(motionParameter) * Time.deltaTime;
		}
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	/// <summary>Plays nothing; it only keeps its pitch and whether it was started.</summary>
	public class AudioSource : Behaviour {
		public float pitch = 1;
		public bool isPlaying;
		public void Play () { isPlaying = true; }
	}
}
