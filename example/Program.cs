// The start: attaches 4 gamepads, loads MainMenu and runs frames at 60 a second, taking one command a
// line from standard input (press, release, tap, wait) and printing what the screen shows after each wait.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InControl;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
	/// <summary>
	/// Names of clips started since the last report, filled by the Played hook and emptied each
	/// time Show prints them.
	/// </summary>
	static readonly List<string> sounds = new List<string>();

	public static void Main() {
		AudioSource.Played += source => sounds.Add(source.clip.name);
		Scenes.Boot();
		string line;
		// Input ends at the end of the stream or once Application.Quit has set hasQuit, so
		// commands after a quit are never read.
		while (!Application.hasQuit && (line = Console.ReadLine()) != null) {
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and lines starting with # are skipped silently; anything Execute rejects
			// is echoed back.
			if (words.Length > 0 && !words[0].StartsWith("#") && !Execute(words)) {
				Console.WriteLine("Cannot read this line: " + line);
			}
		}
		if (Application.hasQuit) {
			Console.WriteLine("The game quit.");
		}
	}

	static bool Execute(string[] words) {
		// The invariant culture makes "wait 0.5" read the same under any locale.
		if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) {
			Scenes.Run(seconds);
			Show();
			return true;
		}
		// Pads are numbered 1 to 4, and the control must name an InputControlType member exactly,
		// e.g. "tap 2 Action1".
		if (words.Length != 3 || !int.TryParse(words[1], out int pad) || pad < 1 || pad > 4 || !Enum.IsDefined(typeof(InputControlType), words[2])) {
			return false;
		}
		var control = Enum.Parse<InputControlType>(words[2]);
		switch (words[0]) {
			// press and release only set the value; nothing runs until the next wait or tap.
			case "press": Scenes.Pad(pad, control).Value = 1; return true;
			case "release": Scenes.Pad(pad, control).Value = 0; return true;
			case "tap": Scenes.Tap(pad, control); return true;
		}
		return false;
	}

	static void Show() {
		Console.WriteLine($"== {Time.unscaledTime:0.00} s: {SceneManager.GetActiveScene().name}");
		// Any Image at full alpha counts as a black screen, and the texts are then not listed.
		if (Object.FindObjectsOfType<Image>().Any(image => image.color.a >= 1)) {
			Console.WriteLine("screen: faded to black");
		} else {
			// A text is shown only if it is non-empty, not scaled to zero (as the hidden Retry and
			// Main Menu buttons are) and the product of its CanvasGroups' alphas is above 0.
			var texts = Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.text != "" && t.transform.lossyScale.x > 0 && Alpha(t.transform) > 0);
			Console.WriteLine("texts: " + (texts.Any() ? string.Join(" | ", texts.Select(t => t.text)) : "none"));
		}
		var selected = Object.FindObjectOfType<EventSystem>()?.currentSelectedGameObject;
		if (selected != null) {
			Console.WriteLine("selected: " + selected.name);
		}
		Console.WriteLine($"display: {Screen.width}x{Screen.height}, full screen {(Screen.fullScreen ? "on" : "off")}");

		var monster = Object.FindObjectOfType<CthulhuController>();
		if (monster != null) {
			// The first tentacle skeleton with its Outline enabled is the highlighted one; -1
			// means none.
			int lit = Array.FindIndex(monster.tentacleSkeleton, s => s.GetComponent<Outline>().enabled);
			string tentacle = lit < 0 ? "no tentacle highlighted" : $"tentacle {lit} highlighted at {monster.tentacles[lit].transform.localEulerAngles.z:0.0}";
			Console.WriteLine($"monster: health bar {monster.healthBar.value:0}/{monster.healthBar.maxValue:0}, {tentacle}, wrath {(monster.wrathEmitter.isPlaying ? "glowing" : "off")}");
			var ships = Object.FindObjectOfType<GameplayManager>().ships;
			for (int i = 0; i < ships.Length; i++) {
				if (ships[i].gameObject.activeSelf) {
					Console.WriteLine($"ship {i}: at {ships[i].transform.position}, health {ships[i].health}");
				}
			}
			var attacks = Object.FindObjectsOfType<waveScript>();
			Console.WriteLine($"out: {attacks.Count(a => a.CompareTag("Wave"))} waves, {attacks.Count(a => a.CompareTag("Whirlpool"))} whirlpools, " +
				$"{attacks.Count(a => a.CompareTag("Wrath"))} wrath waves, {Object.FindObjectsOfType<Harpoon>().Length} harpoons");
		}
		if (sounds.Count > 0) {
			Console.WriteLine("sounds: " + string.Join(", ", sounds));
			sounds.Clear();
		}
	}

	/// <summary>
	/// Multiplies the CanvasGroup alphas up to the root, taking 1 where a node has none: a label
	/// under a group at 0 gives 0.
	/// </summary>
	static float Alpha(Transform t) => t == null ? 1 : (t.GetComponent<CanvasGroup>()?.alpha ?? 1) * Alpha(t.parent);
}
