using System;
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the example's scenes, and reads what the tests look at.</summary>
static class Play {
	/// <summary>The clips started, by name.</summary>
	public static readonly List<string> Sounds = new List<string>();

	static Play() {
		AudioSource.Played += source => Sounds.Add(source.clip.name);
	}

	public static string Scene => SceneManager.GetActiveScene().name;
	public static string Selected => EventSystem.current.currentSelectedGameObject.name;
	public static T Find<T>() where T : Component => Object.FindObjectOfType<T>();
	public static Ship[] Ships => Find<GameplayManager>().ships;
	public static int Count(string tag) => Object.FindObjectsOfType<waveScript>().Count(w => w.CompareTag(tag));
	public static int Heard(string clip) => Sounds.Count(s => s == clip);
	public static int Lit(CthulhuController monster) => Array.FindIndex(monster.tentacleSkeleton, s => s.GetComponent<Outline>().enabled);

	public static MainMenuManager Menu() {
		Scenes.Boot();
		Scenes.Run(0.5f);
		return Find<MainMenuManager>();
	}

	/// <summary>Gameplay, as the menu leaves it with the monster on gamepad 1 and a ship pair on gamepad 2.</summary>
	public static CthulhuController Fight(float seconds = 3.1f) {
		Scenes.Boot();
		GameManager.Reset();
		GameManager.CthulhuDevice = InputManager.Devices[0];
		GameManager.ShipDevices.Add(InputManager.Devices[1]);
		GameManager.ShipDevices.Add(InputManager.Devices[1]);
		SceneManager.LoadScene("Gameplay");
		Scenes.Run(seconds);
		Sounds.Clear();
		return Find<CthulhuController>();
	}
}
