// Test helpers: the engine's state is static, so tests run one at a time, each on a fresh launch
// of the example's scenes driven by its own command runner.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Run {
	/// <summary>A first launch: no saved PlayerPrefs, the Menu scene built.</summary>
	public static void Launch () {
		File.Delete(PlayerPrefs.file);
		UnityEngine.Advertisements.Advertisement.SetReady(false);
		Input.SetAxis("Vertical", 0);
		Input.SetAxis("Horizontal", 0);
		Input.touches.Clear();
		Input.SetMouseButton(false);
		Scenes.Register();
		Engine.Launch("Menu");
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

	public static T Get<T> (string name) { return Engine.sceneObjects.First(g => g.name == name).GetComponent<T>(); }
}
