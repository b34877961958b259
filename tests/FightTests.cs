/*
 * Drives the Gameplay scene through simulated gamepads and simulated time. It checks the
 * countdown, tentacle choice and turning, wave and whirlpool attacks, harpoons, the wrath, ship
 * damage and sinking, both endings with their menus, and the audio pool. Each test starts from
 * Play.Fight, which puts the monster on pad 1 and both ships on pad 2, so Tap(1, …) drives the
 * monster and Tap(2, …) the ships.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static InControl.InputControlType;
using static Scenes;

public class FightTests {
	[Fact]
	public void CountdownRunsFourToOneThenTheMonsterAnswersItsGamepad() {
		var monster = Play.Fight(0.1f);
		var countDown = Play.Find<IngameUIManager>().countDownText;
		// With Fight's 0.1 s, these steps add up to 3.1 s. That is Fight's default length, so the
		// other tests begin just after the countdown ends.
		foreach (var (text, seconds) in new[] { ("4", 1f), ("3", 1f), ("2", 0.8f), ("1", 0.2f) }) {
			Assert.Equal(text, countDown.text);
			Assert.False(Play.Find<GameplayManager>().IsGameStarted);
			Run(seconds);
		}
		Assert.True(Play.Find<GameplayManager>().IsGameStarted);
		Tap(1, LeftBumper);
		Run(0.1f);
		Assert.Equal(1, Play.Lit(monster));
	}

	[Fact]
	public void BumpersWrapTheTentaclesAndTheStickTurnsOneWithinItsRange() {
		var monster = Play.Fight();
		// From tentacle 0 the right bumper wraps back to index 7, and the left bumper wraps
		// forward again to 0. The countdown test shows the left bumper going from 0 to 1.
		Tap(1, RightBumper);
		Run(0.1f);
		Assert.Equal(7, Play.Lit(monster));
		Tap(1, LeftBumper);
		Run(0.1f);
		Assert.Equal(0, Play.Lit(monster));

		var tentacle = monster.tentacles[0].transform;
		// The tentacle rests at 90 degrees. Holding the stick either way for a long time only
		// reaches 90 ± 22.5, and 6.5 s with no input brings it back to 90.
		Hold(1, RightStickLeft, 6);
		Assert.Equal(112.5f, tentacle.localEulerAngles.z, 3);
		Hold(1, RightStickRight, 10);
		Assert.Equal(67.5f, tentacle.localEulerAngles.z, 3);
		Run(6.5f);
		Assert.Equal(90, tentacle.localEulerAngles.z, 3);
	}

	[Fact]
	public void TriggersAttackFromTheTipAtTheEventAndLockInputTillTheEnd() {
		var monster = Play.Fight();
		Tap(1, RightTrigger);
		// A bumper pressed 0.3 s after the trigger is ignored. The wave is not out yet at 0.4 s
		// but is by 0.6 s, near x 0 and y 2, at the end of the upright tentacle 0.
		Run(0.3f);
		Tap(1, LeftBumper);
		Run(0.1f);
		Assert.Equal(0, Play.Count("Wave"));
		Run(0.2f);
		var wave = Play.Find<waveScript>().transform.position;
		Assert.Equal(1, Play.Count("Wave"));
		Assert.InRange(wave.x, -0.1f, 0.1f);
		Assert.InRange(wave.y, 1.5f, 2.5f);
		Assert.Equal(0, Play.Lit(monster));

		// Input returns 1.2 s after the trigger. Both the wave and the whirlpool play the wave
		// spawn clip.
		Run(0.6f);
		Tap(1, LeftBumper);
		Run(0.1f);
		Assert.Equal(1, Play.Lit(monster));
		Tap(1, LeftTrigger);
		Run(0.6f);
		Assert.Equal(1, Play.Count("Whirlpool"));
		Assert.Equal(2, Play.Heard("wave spawn"));
	}

	[Fact]
	public void HarpoonHitsLightTheWrathAndItsRingHurtsTheShips() {
		var monster = Play.Fight();
		for (int i = 0; i < monster.hitsToWrath; i++) {
			Assert.False(monster.wrathEmitter.isPlaying);
			Tap(2, LeftBumper);
			Run(1);
		}
		Assert.True(monster.wrathEmitter.isPlaying);
		Tap(1, RightStickButton);
		Run(1);
		Assert.Equal(monster.maxWrathWaves, Play.Count("Wrath"));
		Assert.False(monster.wrathEmitter.isPlaying);
		int hits = Object.FindObjectsOfType<SpriteAnimator>().Count(s => s.playing == "WaveSplash");
		Assert.True(hits > 0);
		// 200 is the two ships' combined health, as the test assumes. So each splash counted must
		// cost exactly wrathDamage.
		Assert.Equal(hits * Play.Ships[0].stats.wrathDamage, 200 - Play.Ships[0].health - Play.Ships[1].health);
	}

	[Fact]
	public void AHarpoonOnTheMonsterScoresAndOneFlyingPastSplashes() {
		var monster = Play.Fight();
		Tap(2, LeftBumper);
		Run(1);
		// One harpoon hit takes harpoonHitPoints off the monster's 2000. It also leaves the scores
		// array with the single entry 5.
		Assert.Equal(2000 - monster.harpoonHitPoints, monster.cthulhuLifePoints);
		Assert.Equal(new[] { 5 }, GameManager.ShipScores);

		// Ship 1 turns its back to the monster, then fires.
		Hold(2, RightStickLeft, 1);
		Tap(2, RightBumper);
		Run(2);
		Assert.Empty(Object.FindObjectsOfType<Harpoon>());
		Assert.Equal(1, Play.Heard("harpoon splash"));
		Assert.Equal(2000 - monster.harpoonHitPoints, monster.cthulhuLifePoints);
	}

	[Fact]
	public void ShipsLoseHealthToWavesAndWhirlpoolsSinkAtZeroAndSteer() {
		Play.Fight();
		var ship = Play.Ships[0];
		Tap(1, RightTrigger);
		Run(1.6f);
		// A wave costs 20 and a whirlpool 10. Four more waves from 70 would reach -10, yet health
		// reads 0 and the ship is deactivated.
		Assert.Equal(80, ship.health);
		Tap(1, LeftTrigger);
		Run(2.5f);
		Assert.Equal(70, ship.health);
		for (int i = 0; i < 4; i++) {
			Tap(1, RightTrigger);
			Run(1.6f);
		}
		Assert.Equal(0, ship.health);
		Assert.False(ship.gameObject.activeSelf);

		// Ship 1 faces east: the right stick turns it north, then pushes it ahead.
		ship = Play.Ships[1];
		Hold(2, RightStickLeft, 1);
		// Repeat(z + 1, 360) - 1 maps 359.5 to -0.5, so a heading just under 360 still compares
		// equal to 0.
		Assert.Equal(0, Mathf.Repeat(ship.transform.eulerAngles.z + 1, 360) - 1, 1);
		Hold(2, RightStickUp, 1);
		Assert.InRange(ship.transform.position.y, 1, 6);
		Assert.Equal(-6, ship.transform.position.x, 1);
	}

	[Fact]
	public void TheMonsterFallingShowsTheSailorsWinAndRetryPlaysAgain() {
		var monster = Play.Fight();
		// One more harpoon hit brings life to zero. The first Action1 press leaves the scene as it
		// is, and the second starts loading.
		monster.cthulhuLifePoints = monster.harpoonHitPoints;
		Tap(2, LeftBumper);
		Run(2);
		Assert.Equal("The sailors defeated the beast!", Play.Find<IngameUIManager>().playerWinsText.text);
		Tap(1, Action1);
		Run(1.5f);
		Assert.Equal("Gameplay", Play.Scene);
		Tap(1, Action1);
		Run(1.1f);
		Assert.Equal("Loading", Play.Scene);
		Run(3.5f);
		Assert.Equal("Gameplay", Play.Scene);

		// Paused after the countdown, the menu still shows and answers.
		Run(3.5f);
		Time.timeScale = 0;
		Run(2.6f);
		// With timeScale 0 the retry button still grows, so the ending menu must animate without
		// scaled time. Leaving through it restores timeScale to 1.
		Assert.True(Play.Find<IngameUIManager>().retry.transform.localScale.x > 0.5f);
		Tap(1, DPadDown);
		Run(0.3f);
		Assert.Equal("Main Menu", Play.Selected);
		Tap(1, Action1);
		Run(1.1f);
		Assert.Equal("Loading", Play.Scene);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SinkingEveryJoinedShipShowsTheMonsterWinAndMainMenuGoesBack() {
		Play.Fight();
		Play.Ships[0].health = Play.Ships[1].health = 20;
		Tap(1, RightTrigger);
		Run(1.6f);
		// Sinking one of two ships is not yet a win. Two left bumpers move to tentacle 2 before
		// the last wave.
		Assert.Equal("", Play.Find<IngameUIManager>().playerWinsText.text);
		foreach (var control in new[] { LeftBumper, LeftBumper, RightTrigger }) {
			Tap(1, control);
			Run(0.1f);
		}
		Run(3.5f);
		Assert.Equal("Cuteulhu subdued the sailors!", Play.Find<IngameUIManager>().playerWinsText.text);
		Tap(1, DPadDown);
		Run(0.3f);
		Tap(1, Action1);
		Run(1.1f);
		Assert.Equal("Loading", Play.Scene);
		Run(3.5f);
		Assert.Equal("MainMenu", Play.Scene);
	}

	[Fact]
	public void WavesGrowVanishPastTheirDistanceAndSplashOnAHit() {
		Play.Fight();
		Tap(1, LeftBumper);
		Run(0.1f);
		Tap(1, RightTrigger);
		Run(0.6f);
		var wave = Play.Find<waveScript>().transform;
		float scale = wave.localScale.x;
		Run(0.5f);
		Assert.True(wave.localScale.x > scale);
		Run(2.5f);
		Assert.Equal(0, Play.Count("Wave"));
		// Aimed from tentacle 1, the wave misses, grows, and is gone within 3.6 s without a hit
		// sound. From tentacle 0 it stops and splashes.
		Assert.Equal(0, Play.Heard("wave hit"));

		Tap(1, RightBumper);
		Run(0.1f);
		Tap(1, RightTrigger);
		Run(1.5f);
		var splash = Play.Find<waveScript>();
		Assert.Equal("WaveSplash", splash.spriteAnimator.playing);
		Assert.Equal(0, splash.GetComponent<Rigidbody2D>().velocity.y);
		Assert.Equal(1, Play.Heard("wave hit"));
		Run(0.5f);
		Assert.Equal(0, Play.Count("Wave"));
	}

	[Fact]
	public void AudioUsesFreeSourcesDropsWhenAllAreBusyAndKeepsPitchNearOne() {
		Play.Fight();
		var audio = AudioManager.instance;
		for (int round = 0; round < 5; round++) {
			Play.Sounds.Clear();
			// Asking for poolSize + 1 clips records only poolSize, so the extra one is dropped.
			// The 0.6 s wait frees the sources for the next round.
			for (int i = 0; i <= audio.audioSourcePoolSize; i++) {
				audio.playHarpoonSplashSound();
			}
			Assert.Equal(audio.audioSourcePoolSize, Play.Sounds.Count);
			Assert.All(audio.audioSources, s => Assert.InRange(s.pitch, 0.85f, 1.15f));
			Run(0.6f);
		}
		audio.playShipHitSound();
		// A ship hit plays at full volume on the first source.
		Assert.Equal(1, audio.audioSources[0].volume);
	}
}
