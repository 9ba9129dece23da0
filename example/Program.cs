// The start: Unity would load the scenes and run the scripts; here this program does the host's
// part. It builds the "Menu" scene, then runs the commands read from standard input, one a line.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program {
	public static void Main () {
		Scenes.Register();
		Engine.Launch("Menu");
		string line;
		// Input stops at its end or at a line that trims to quit; Engine.Quit still runs either
		// way, so OnApplicationQuit handlers fire and PlayerPrefs are saved.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Commands.Run(line, Console.Out);
		Engine.Quit();
	}
}

public static class Commands {
	public static void Run (string line, TextWriter output) {
		// Empty entries are dropped, so extra spaces are harmless, and a blank line yields no
		// words and takes the empty case.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try {
			switch (w.Length == 0 ? "" : w[0]) {
				case "": break;
				// A missing or unparsable word, here as in every case, throws and is caught below,
				// so the bad command prints a message and reading goes on.
				case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Engine.Frame(); break;
				case "call": Call(Find(w[1]), w[2], w.Length > 3 ? w[3] : null); break;
				case "set": Find(w[1]).GetComponent<Slider>().value = Number(w[2]); break;
				case "axis": Input.SetAxis(w[1], Number(w[2])); break;
				case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0); break;
				case "press": Input.SetMouseButton(true); break;
				case "release": Input.SetMouseButton(false); break;
				case "touch": Input.touches.Clear(); Input.touches.Add(new Touch { position = new Vector2(Number(w[1]), Number(w[2])) }); break;
				case "untouch": Input.touches.Clear(); break;
				case "tilt": Input.acceleration = new Vector3(Number(w[1]), 0, 0); break;
				case "list":
					// Prefabs are absent from sceneObjects because Engine.Prefab removes them, and
					// inactive objects are filtered out.
					foreach (GameObject g in Engine.sceneObjects.Where(g => g.activeInHierarchy))
						output.WriteLine(g.name + " " + g.transform.position);
					break;
				case "print": Print(Find(w[1]), output); break;
				case "prefs":
					foreach (var p in PlayerPrefs.all)
						output.WriteLine(p.Key + " = " + p.Value);
					break;
				default: output.WriteLine("unknown command: " + w[0]); break;
			}
		} catch (Exception e) {
			// Invoke in Call wraps the called method's exception in a TargetInvocationException,
			// so the inner one is printed to show the method's own message.
			output.WriteLine((e.InnerException ?? e).Message);
		}
	}

	/// <summary>
	/// Invariant culture parses 0.5 the same way under any locale.
	/// </summary>
	static float Number (string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static GameObject Find (string name) {
		// Inactive objects are searched too, in creation order, so among duplicate names the first
		// one made wins.
		return Engine.sceneObjects.FirstOrDefault(g => g.name == name) ?? throw new ArgumentException("unknown object: " + name);
	}

	/// <summary>
	/// Calls the method as a UI event or the inspector's menu would: a public method, or one marked
	/// [ContextMenu], on the first component that has it.
	/// </summary>
	static void Call (GameObject g, string method, string arg) {
		foreach (Component c in g.GetComponents<Component>()) {
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// The first component, in attach order, that has a public or ContextMenu method of
			// that name is the only one called.
			if (m == null || !m.IsPublic && !m.IsDefined(typeof(ContextMenuAttribute)))
				continue;
			Type type = m.GetParameters().FirstOrDefault()?.ParameterType;
			// Only the first parameter gets a value: a GameObject or Text parameter is looked up
			// by the object's name, and anything else is converted, so "2" for an int gives 2.
			object value = type == null ? null : type == typeof(GameObject) ? Find(arg) : type == typeof(Text) ? Find(arg).GetComponent<Text>() : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
			// A method with two or more parameters gets a one-element array here, so Invoke throws
			// and Run prints the message.
			m.Invoke(c, type == null ? null : new[] { value });
			return;
		}
		throw new ArgumentException("no method " + method + " on " + g.name);
	}

	static void Print (GameObject g, TextWriter output) {
		output.WriteLine(g.name + " active " + g.activeSelf + " position " + g.transform.position + " euler " + g.transform.eulerAngles);
		foreach (Component c in g.GetComponents<Component>()) {
			output.WriteLine("  " + c.GetType().Name);
			foreach (MemberInfo m in c.GetType().GetMembers(BindingFlags.Instance | BindingFlags.Public)) {
				// Members declared on these base classes are skipped, so the listing shows the
				// component's own state.
				if (m.DeclaringType == typeof(UnityEngine.Object) || m.DeclaringType == typeof(Component) || m.DeclaringType == typeof(MonoBehaviour))
					continue;
				// Indexed properties are left out because GetValue without index arguments throws.
				if (m is FieldInfo f)
					output.WriteLine("    " + f.Name + " = " + Show(f.GetValue(c)));
				else if (m is PropertyInfo p && p.GetIndexParameters().Length == 0)
					output.WriteLine("    " + p.Name + " = " + Show(p.GetValue(c)));
			}
		}
	}

	static string Show (object value) {
		if (value is UnityEngine.Object o)
			return o == null ? "null" : o.name;
		// Strings are excluded because they enumerate as chars; lists are printed item by item,
		// recursively.
		if (value is IEnumerable items && !(value is string))
			return "[" + string.Join(", ", items.Cast<object>().Select(Show)) + "]";
		// Newlines are escaped to keep each member on one output line.
		return Convert.ToString(value, CultureInfo.InvariantCulture)?.Replace("\n", "\\n") ?? "null";
	}
}
