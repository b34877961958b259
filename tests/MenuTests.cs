/*
 * Drives the main menu, player joining, the loading scene and the gamepad action sets with
 * simulated pads and time. Menu tests start from Play.Menu, which boots and lets half a second
 * pass. The selection is read by the name of the selected object, and the entries run Play, How
 * To, Options, Credits and Exit going down.
 */
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static InControl.InputControlType;
using static Scenes;

public class MenuTests {
	[Fact]
	public void ActionSetsReadTheirGamepad() {
		Boot();
		var monster = new CthulhuInput(InputManager.Devices[0]);
		var menu = new MenuInput();
		Pad(1, RightStickLeft).Value = 1;
		Pad(2, DPadUp).Value = 1;
		// The monster's set is bound to pad 1, while the menu set also reacts to pad 2's D-pad.
		// Pushing the stick left gives a negative tentacle move.
		Assert.True(monster.MoveTentacle.Value < 0);
		Assert.True(menu.move.Value.y > 0);
	}

	[Fact]
	public void StickAndDPadMoveTheSelectionAndSubmitPressesIt() {
		var menu = Play.Menu();
		Tap(1, DPadDown);
		Assert.Equal("How To", Play.Selected);
		// A D-pad tap moves the selection at once, while the stick is held 0.3 s to move it back
		// up.
		Hold(1, LeftStickUp, 0.3f);
		Assert.Equal("Play", Play.Selected);
		Tap(1, Action1);
		Run(1);
		Assert.Equal(1, menu.playerSelectionCanvas.alpha);
		Assert.Equal(0, menu.mainMenuCanvas.alpha);
	}

	[Fact]
	public void HowToOptionsAndCreditsOpenAndCancelComesBack() {
		var menu = Play.Menu();
		var canvases = new[] { menu.howToCanvas, menu.optionsCanvas, menu.creditsCanvas };
		var selected = new[] { "How To", "Resolution", "Credits" };
		var back = new[] { "How To", "Options", "Credits" };
		// Cancel returns the selection to the button that opened each page, so the next D-pad tap
		// reaches the following entry.
		for (int i = 0; i < 3; i++) {
			Tap(1, DPadDown);
			Run(0.3f);
			Tap(1, Action1);
			Run(1);
			Assert.Equal((1f, 0f), (canvases[i].alpha, menu.mainMenuCanvas.alpha));
			Assert.Equal(selected[i], Play.Selected);
			Tap(1, Action2);
			Run(1);
			Assert.Equal((0f, 1f), (canvases[i].alpha, menu.mainMenuCanvas.alpha));
			Assert.Equal(back[i], Play.Selected);
		}
	}

	[Fact]
	public void OptionsToggleFullScreenAndWrapTheResolution() {
		var menu = Play.Menu();
		// Each press on Resolution steps through 1920*1080, 2560*1440 and 1280*720, then wraps.
		// Resolution(-1) steps back from 1280*720 to 2560*1440, and one D-pad step down reaches
		// the full-screen toggle.
		menu.ChangeMenu(3);
		foreach (var size in new[] { "1920*1080", "2560*1440", "1280*720" }) {
			Run(0.1f);
			Tap(1, Action1);
			Assert.Equal(size, menu.resolutionString.text);
		}
		Assert.Equal(1280, Screen.width);
		menu.Resolution(-1);
		Assert.Equal(("2560*1440", 1440), (menu.resolutionString.text, Screen.height));
		Tap(1, DPadDown);
		Run(0.3f);
		Tap(1, Action1);
		Assert.Equal(("off", false), (menu.fullScreen.text, Screen.fullScreen));
		Run(0.1f);
		Tap(1, Action1);
		Assert.Equal(("on", true), (menu.fullScreen.text, Screen.fullScreen));
	}

	[Fact]
	public void ExitQuits() {
		Play.Menu();
		// Four steps down from Play reach Exit.
		for (int i = 0; i < 4; i++) {
			Tap(1, DPadDown);
			Run(0.3f);
		}
		Tap(1, Action1);
		Assert.True(Application.hasQuit);
	}

	[Fact]
	public void JoiningAndStartLeadThroughLoadingIntoTheCountdown() {
		Play.Menu();
		Tap(1, Action1);
		Run(1);
		// The second Action1 on pad 1 makes that pad the monster. Each bumper on pad 2 claims one
		// ship slot, so one pad fills a pair.
		Tap(1, Action1);
		Run(1);
		Tap(2, LeftBumper);
		Tap(2, RightBumper);
		Run(1);
		Assert.Same(InputManager.Devices[0], GameManager.CthulhuDevice);
		Assert.Equal(new[] { InputManager.Devices[1], InputManager.Devices[1] }, GameManager.ShipDevices);
		Tap(2, Start);
		Run(1);
		Assert.Equal("Loading", Play.Scene);
		Run(3.5f);
		Assert.Equal("Gameplay", Play.Scene);
		Assert.False(Play.Find<GameplayManager>().IsGameStarted);
		Assert.NotEqual("", Play.Find<IngameUIManager>().countDownText.text);
		Assert.Equal(2000, Play.Find<CthulhuController>().healthBar.maxValue);
	}

	[Fact]
	public void JoinsStopAtFourShipsCancelGoesBackAndAHalfPairIsPadded() {
		var menu = Play.Menu();
		Tap(1, Action1);
		Run(1);
		Tap(1, Action1);
		Run(1);
		for (int player = 2; player <= 4; player++) {
			Tap(player, LeftBumper);
			Tap(player, RightBumper);
			Run(1);
		}
		Assert.Equal(4, GameManager.ShipDevices.Count);
		// Pads 2 and 3 fill all four slots, so pad 4's joins are refused.
		Assert.DoesNotContain(InputManager.Devices[3], GameManager.ShipDevices);
		Tap(2, Action2);
		Run(1);
		Assert.Equal(1, menu.mainMenuCanvas.alpha);

		// A new round starts empty.
		Tap(1, Action1);
		Run(1);
		Tap(1, Action1);
		Run(1);
		Tap(2, RightBumper);
		Run(0.1f);
		Tap(2, Start);
		// Only the right slot was claimed, so the left is padded with null, and the earlier
		// round's joins are gone.
		Assert.Equal(new[] { null, InputManager.Devices[1] }, GameManager.ShipDevices);
	}

	[Fact]
	public void LoadingFadesInThenLoadsTheNextScene() {
		Boot();
		GameManager.NextScene = "Gameplay";
		SceneManager.LoadScene("Loading");
		Run(1);
		// After 1 s the overlay is fully transparent. The next scene loads between 2.4 s and 3.6
		// s.
		Assert.Equal(0, Play.Find<Image>().color.a);
		Run(1.4f);
		Assert.Equal("Loading", Play.Scene);
		Run(1.2f);
		Assert.Equal("Gameplay", Play.Scene);
	}
}
