// The engine's part: builds what the Unity scenes hold, with the inspector values the scripts expect.
// Art and sound are blank placeholders: silent clips and plain components.
using System;
using System.Linq;
using DG.Tweening;
using InControl;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {
	const int MonsterLayer = 8, AttackLayer = 9, ShipLayer = 10, HarpoonLayer = 11;

	/// <summary>Attaches 4 fresh gamepads, registers the scenes and loads MainMenu.</summary>
	public static void Boot() {
		// Clearing first gives each Boot exactly four devices, which Pad numbers 1 to 4.
		InputManager.Devices.Clear();
		InputManager.ActiveDevice = InputDevice.Null;
		for (int i = 0; i < 4; i++) {
			InputManager.AttachDevice(new InputDevice());
		}
		Application.hasQuit = false;
		Time.timeScale = 1;
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Loading", Loading);
		Engine.RegisterScene("Gameplay", Gameplay);
		SceneManager.LoadScene("MainMenu");
		// LoadScene only queues the load; this zero-length frame builds MainMenu at its end and
		// wakes it, and Start runs on the next frame.
		Engine.Frame(0);
	}

	/// <summary>Runs frames at 60 a second, until the game quits.</summary>
	public static void Run(float seconds) {
		// Runs Math.Round(seconds * 60) frames, rounding halves to even: wait 0.5 gives 30 frames,
		// 0.025 gives 2 (1.5 rounds to 2), 1/120 gives none.
		for (int i = 0; i < Math.Round(seconds * 60) && !Application.hasQuit; i++) {
			Engine.Frame(1 / 60f);
		}
	}

	public static InputControl Pad(int player, InputControlType control) => InputManager.Devices[player - 1].GetControl(control);

	/// <summary>Holds the control for that long, then lets it go.</summary>
	public static void Hold(int player, InputControlType control, float seconds) {
		// The value is set before the frames run and cleared after them, so the control reads 1
		// during them and 0 from the next frame.
		Pad(player, control).Value = 1;
		Run(seconds);
		Pad(player, control).Value = 0;
	}

	/// <summary>Holds the control for one frame.</summary>
	public static void Tap(int player, InputControlType control) => Hold(player, control, 1 / 60f);

	/// <summary>
	/// Builders run while Engine.building is set, so AddComponent defers Awake; every field
	/// assigned here is in place before any Awake runs after the build.
	/// </summary>
	static void MainMenu() {
		Make<EventSystem>("EventSystem", null);
		var canvas = Node("Canvas", null);
		var menu = Make<MainMenuManager>("MainMenuManager", null);
		menu.fade = Make<Image>("Fade", canvas);

		menu.mainMenuCanvas = Make<CanvasGroup>("Main Menu", canvas);
		var main = menu.mainMenuCanvas.transform;
		var play = Button("Play", main, () => menu.ChangeMenu(1));
		Link(play, Button("How To", main, () => menu.ChangeMenu(2)), Button("Options", main, () => menu.ChangeMenu(3)),
			Button("Credits", main, () => menu.ChangeMenu(4)), Button("Exit", main, menu.ExitButton));
		menu.playButton = play.gameObject;

		menu.playerSelectionCanvas = Make<CanvasGroup>("Player Selection", canvas);
		var selection = menu.playerSelectionCanvas.transform;
		menu.startGameText = Make<CanvasGroup>("Start Game", selection);
		Text("Start Text", menu.startGameText.transform, "Press Start to play");
		// Five slots: going by the prompts, slot 0 is the sea monster and 1 to 4 are ship pairs.
		menu.playerStatusText = new TextMeshProUGUI[5];
		menu.selectCanvas = new CanvasGroup[5];
		for (int i = 0; i < 5; i++) {
			menu.selectCanvas[i] = Make<CanvasGroup>("Select " + i, selection);
			menu.selectCanvas[i].alpha = 0;
			Text("Prompt " + i, menu.selectCanvas[i].transform, i == 0 ? "Sea monster: press A" : "Ship pair: press LB and RB");
			menu.playerStatusText[i] = Text("Status " + i, selection, "");
		}

		menu.howToCanvas = Make<CanvasGroup>("How To", canvas);
		Text("How To Text", menu.howToCanvas.transform, "Monster: bumpers pick a tentacle, right stick turns it, triggers attack. Ships: stick steers, bumper fires.");
		menu.creditsCanvas = Make<CanvasGroup>("Credits", canvas);
		Text("Credits Text", menu.creditsCanvas.transform, "Made by the team");

		menu.optionsCanvas = Make<CanvasGroup>("Options", canvas);
		var options = menu.optionsCanvas.transform;
		menu.resolutionButton = Button("Resolution", options, () => menu.Resolution(1));
		menu.fullScreenButton = Button("Full Screen", options, menu.FullScreen);
		Link(menu.resolutionButton, menu.fullScreenButton);
		menu.resolutionString = Text("Resolution Value", options, "1280*720");
		menu.fullScreen = Text("Full Screen Value", options, "on");
	}

	static void Loading() {
		var screen = Make<LoadingScreen>("LoadingScreen", null);
		screen.fadeImage = Make<Image>("Fade", screen.transform);
		// Loading opens on black: the host reports a faded screen while this Image keeps full
		// alpha.
		screen.fadeImage.color = Color.black;
		Text("Loading Text", screen.transform, "Loading...");
	}

	static void Gameplay() {
		Make<Camera>("Main Camera", null);
		// Waves, whirlpools and wrath waves pass through the monster and each other, and harpoons
		// pass through ships; every other pair of layers can trigger.
		Physics2D.IgnoreLayerCollision(AttackLayer, MonsterLayer, true);
		Physics2D.IgnoreLayerCollision(AttackLayer, AttackLayer, true);
		Physics2D.IgnoreLayerCollision(HarpoonLayer, ShipLayer, true);

		var audio = Make<AudioManager>("AudioManager", null);
		audio.cthulhuWaveSpawnSounds = Clips("wave spawn");
		audio.harpoonFlightSounds = Clips("harpoon flight");
		audio.harpoonHitSounds = Clips("harpoon hit");
		audio.harpoonSplashSounds = Clips("harpoon splash");
		audio.shipHitSounds = Clips("ship hit");
		audio.waveHitSounds = Clips("wave hit");
		audio.cthulhuRoarSounds = Clips("roar");

		var monster = Make<CthulhuController>("Monster", null);
		monster.gameObject.layer = MonsterLayer;
		// The monster's trigger has radius 1, so a harpoon of radius 0.1 hits when their centres
		// come closer than 1.1.
		monster.gameObject.AddComponent<Collider2D>().radius = 1;
		monster.tentacles = new GameObject[8];
		monster.attackSpawnPoints = new GameObject[8];
		monster.tentacleSkeleton = new SkeletonAnimation[8];
		for (int i = 0; i < 8; i++) {
			var pivot = Node("Pivot " + i, monster.transform);
			// Pivot i turns by i * 45 and the tentacle by 90 more, so tip 0 sits at (0, 1.5) from
			// the monster and tip 2 at (-1.5, 0).
			pivot.localEulerAngles = new Vector3(0, 0, i * 45);
			var tentacle = Node("Tentacle " + i, pivot);
			tentacle.localEulerAngles = new Vector3(0, 0, 90);
			monster.tentacles[i] = tentacle.gameObject;
			monster.attackSpawnPoints[i] = Node("Tip " + i, tentacle).gameObject;
			monster.attackSpawnPoints[i].transform.localPosition = new Vector3(1.5f, 0);
			// Each tentacle gets three one-second attack clips, each firing its event at 0.5 s.
			monster.tentacleSkeleton[i] = Skeleton("Tentacle Skeleton " + i, tentacle, Clip("tentacle_wave", "attack_wave"),
				Clip("tentacle_whirpool", "attack_whirlpool"), Clip("tentacle_wrath", "attack_wrath"));
			// Outline is what the host reads to tell which tentacle is highlighted.
			monster.tentacleSkeleton[i].gameObject.AddComponent<Outline>();
		}
		monster.headSkeleton = Skeleton("Head", monster.transform, new Spine.Animation("blink", 0.3f), new Spine.Animation("ears_shake", 0.6f));
		monster.wrathEmitter = Make<ParticleSystem>("Wrath Particles", monster.transform);
		monster.wrathEmitter2 = Make<ParticleSystem>("Wrath Particles 2", monster.transform);
		monster.healthBar = Make<Slider>("Health Bar", Node("Health Bar Holder", monster.transform));
		monster.wave = Attack("Wave");
		monster.whirlpool = Attack("Whirlpool");
		monster.wrathWave = Attack("Wrath");

		var manager = Make<GameplayManager>("GameplayManager", null);
		manager.cthulhu = monster;
		// All ships are given this one stats value; health 100 against wave damage 20 means five
		// wave hits sink a ship.
		var stats = new ShipStats {
			health = 100, waveDamage = 20, whirlpoolDamage = 10, wrathDamage = 10, movementForce = 10, rotationSpeed = 90,
			mass = 1, linearDrag = 2, angularDrag = 1, harpoonForce = 300, harpoonMaxDistance = 8
		};
		manager.ships = new Ship[4];
		for (int i = 0; i < 4; i++) {
			// Round the monster, 6 away, facing it.
			float angle = 90 + i * 90;
			var ship = manager.ships[i] = Make<Ship>("Ship " + i, null);
			// Ship 0 sits at (0, 6) turned 180, so its up (0, -1) points at the monster; ship 1
			// sits at (-6, 0) turned 270, with up (1, 0).
			ship.transform.position = new Vector3(6 * Mathf.Cos(Mathf.Deg2Rad * angle), 6 * Mathf.Sin(Mathf.Deg2Rad * angle));
			ship.transform.eulerAngles = new Vector3(0, 0, angle + 90);
			ship.gameObject.layer = ShipLayer;
			// Ship.Awake reads stats and the Rigidbody2D, which works because Awake waits until
			// the builder has finished.
			ship.gameObject.AddComponent<Rigidbody2D>();
			ship.gameObject.AddComponent<Collider2D>();
			ship.stats = stats;
			// Each ship gets its own harpoon prefab; the GameObject constructor makes it live and
			// Engine.Prefab takes it out again, so it never updates or collides.
			var harpoon = new GameObject("Harpoon") { tag = "Harpoon", layer = HarpoonLayer };
			harpoon.AddComponent<Harpoon>();
			harpoon.AddComponent<Rigidbody2D>();
			harpoon.AddComponent<Collider2D>().radius = 0.1f;
			ship.harpoon = Engine.Prefab(harpoon);
		}

		// The IngameUIManager sits on the Canvas object, so ui.transform parents the fade, the
		// texts and the buttons.
		var ui = Make<Canvas>("Canvas", null).gameObject.AddComponent<IngameUIManager>();
		ui.fadeImage = Make<Image>("Fade", ui.transform);
		ui.countDownText = Text("Countdown", ui.transform, "");
		ui.playerWinsText = Text("Winner", ui.transform, "");
		ui.retry = Button("Retry", ui.transform, () => ui.ChangeScene(true));
		ui.mainMenu = Button("Main Menu", ui.transform, () => ui.ChangeScene(false));
		// Both end-of-game buttons start at scale zero, which keeps their labels out of the host's
		// listing.
		ui.retry.transform.localScale = ui.mainMenu.transform.localScale = Vector3.zero;
		Link(ui.retry, ui.mainMenu);
		Make<EventSystem>("EventSystem", null);
	}

	static Transform Node(string name, Transform parent) {
		var node = new GameObject(name).transform;
		// SetParent keeps the world pose, so a fresh node under a turned parent gets the opposite
		// local angle; callers set local values afterwards.
		node.SetParent(parent);
		return node;
	}

	static T Make<T>(string name, Transform parent) where T : Component, new() => Node(name, parent).gameObject.AddComponent<T>();

	static TextMeshProUGUI Text(string name, Transform parent, string text) {
		var label = Make<TextMeshProUGUI>(name, parent);
		label.text = text;
		return label;
	}

	static Button Button(string label, Transform parent, Action onClick) {
		var button = Make<Button>(label, parent);
		// The label is a text on the button's own object, so the host lists each button's name
		// among the texts.
		button.gameObject.AddComponent<TextMeshProUGUI>().text = label;
		button.onClick.AddListener(onClick);
		return button;
	}

	/// <summary>Makes the buttons a column: up and down go to the neighbours.</summary>
	static void Link(params Selectable[] column) {
		// Each neighbouring pair is linked both ways: five buttons make four links, and the outer
		// ends of the column are left as they were.
		for (int i = 0; i + 1 < column.Length; i++) {
			column[i].selectOnDown = column[i + 1];
			column[i + 1].selectOnUp = column[i];
		}
	}

	/// <summary>
	/// One silent clip per sound set; its 0.5 s length is how long AudioSource.isPlaying stays true
	/// after Play.
	/// </summary>
	static AudioClip[] Clips(string name) => new[] { new AudioClip { name = name, length = 0.5f } };

	/// <summary>A one-second attack clip with its event midway.</summary>
	static Spine.Animation Clip(string name, string attackEvent) => new Spine.Animation(name, 1, new Spine.Event(0.5f, new EventData(attackEvent)));

	static SkeletonAnimation Skeleton(string name, Transform parent, params Spine.Animation[] clips) {
		var skeleton = Make<SkeletonAnimation>(name, parent);
		skeleton.animations = clips.Prepend(new Spine.Animation("idle", 2)).ToArray();
		skeleton.startingAnimation = "idle";
		skeleton.startingLoop = true;
		return skeleton;
	}

	/// <summary>A wave, whirlpool or wrath wave prefab, tagged with its kind.</summary>
	static GameObject Attack(string tag) {
		// Ship picks its damage by this tag and the host counts attacks by it, while the layer
		// keeps attacks off the monster.
		var attack = new GameObject(tag) { tag = tag, layer = AttackLayer };
		var script = attack.AddComponent<waveScript>();
		script.spriteAnimator = attack.AddComponent<SpriteAnimator>();
		attack.AddComponent<SpriteRenderer>();
		attack.AddComponent<Rigidbody2D>().mass = 0.1f;
		attack.AddComponent<Collider2D>().radius = 0.15f;
		// Taken out of the scene: only copies made by Instantiate go live.
		return Engine.Prefab(attack);
	}
}
