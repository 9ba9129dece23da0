// Test helpers: the engine's state is static, so tests run one at a time, each on a fresh launch
// of the example's scenes driven by its own command runner.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Run {
	/// <summary>A first launch: no saved PlayerPrefs, no input, the scene (the Menu unless named) built.</summary>
	public static void Launch (string scene = "Menu") {
		File.Delete(PlayerPrefs.file);
		UnityEngine.Advertisements.Advertisement.SetReady(false);
		Commands("axis Vertical 0", "axis Horizontal 0", "untouch", "release", "tilt 0");
		Scenes.Register();
		Engine.Launch(scene);
	}

	/// <summary>A first launch, then Start_Game from the menu.</summary>
	public static void Game () {
		Launch();
		Commands("call Camera Start_Game", "frames 1");
	}

	public static string Commands (params string[] lines) {
		StringWriter output = new StringWriter();
		foreach (string line in lines)
			global::Commands.Run(line, output);
		return output.ToString();
	}

	/// <summary>Runs frames until the condition holds, at most max of them.</summary>
	public static bool Until (Func<bool> condition, int max) {
		for (int i = 0; i < max && !condition(); i++)
			Engine.Frame();
		return condition();
	}

	public static GameObject Find (string name) { return Engine.sceneObjects.FirstOrDefault(g => g.name == name); }
	public static T Get<T> (string name) { return Find(name).GetComponent<T>(); }
	public static string Text (string name) { return Get<Text>(name).text; }
	public static MainScript Main => Camera.main.GetComponent<MainScript>();
	public static GameObject Taxi => Main.car;
}
