/*
 * The rules that the jobs rest on, part by part.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using State = GameState.State;

/// <summary>
/// GameState is built directly here, without Play or any scene, so each test works on its own
/// instance.
/// </summary>
public class GameStateTests
{
	[Fact]
	public void TransitionsFollowTheFightAndRefuseTheRest()
	{
		var state = new GameState();
		// Asserts that the transition throws WrongStateException.
		void Refused(State next) => Assert.Throws<GameState.WrongStateException>(() => state.SetCurrentState(next));

		// From NONE, END is refused while MENU is accepted; from MENU, GAME is refused while SETUP
		// is accepted.
		Refused(State.END);
		state.SetCurrentState(State.MENU);
		Refused(State.GAME);
		state.SetCurrentState(State.SETUP);
		Refused(State.GAME);
		// GAME needs a stored setup, and one with every part null is enough.
		state.SetFightSetup(new GameState.FightSetup(null, null, null, null, null, null, null));
		Refused(State.END);
		state.SetCurrentState(State.GAME);
		Refused(State.END);
		// END from GAME needs a winner, and RANKING cannot be reached straight from GAME.
		state.SetWinner(GameState.Winner.PLAYER_B);
		Refused(State.RANKING);
		state.SetCurrentState(State.END);
		// From END, SETUP is refused and RANKING accepted; from RANKING, MENU is refused and SETUP
		// accepted, which starts the next round.
		Refused(State.SETUP);
		state.SetCurrentState(State.RANKING);
		Refused(State.MENU);
		state.SetCurrentState(State.SETUP);
		Assert.Equal(State.SETUP, state.GetCurrentState());
	}

	[Fact]
	public void HelpShowsOnceAndAnAdComesEverySecondFight()
	{
		var state = new GameState();
		// ShowHelp is true only on its first call.
		Assert.Equal(new[] { true, false, false }, new[] { state.ShowHelp(), state.ShowHelp(), state.ShowHelp() });
		// The counter goes 1, 2, 3, 4 and answers true on the even counts, so every second fight
		// has an ad.
		Assert.Equal(new[] { false, true, false, true }, new[] { state.IncrementAndGetAds(), state.IncrementAndGetAds(), state.IncrementAndGetAds(), state.IncrementAndGetAds() });
	}
}

/// <summary>
/// The constructor enters a real fight and reads the manager from GameLoader's private
/// m_gameManager, so the tests can press moves by fighter ID without swipes.
/// </summary>
public class GameManagerTests : Play
{
	private readonly FighterController.FighterControllerListener m_manager;
	private readonly int m_idA;
	private readonly int m_idB;

	public GameManagerTests()
	{
		EnterFight();
		m_manager = Manager();
		m_idA = FighterOf(true).GetID();
		m_idB = FighterOf(false).GetID();
	}

	/// <summary>
	/// HealthA reads the top bar, which is fighter A's; ShotsB reads the bottom bar, which is
	/// player B's.
	/// </summary>
	private static string HealthA { get { return SpriteOf("HealthBar(Clone)", true); } }
	private static string ShotsB { get { return SpriteOf("ShotsBar(Clone)", false); } }

	[Fact]
	public void APunchHitsUnlessDodgedToItsSide()
	{
		// Each round waits 1.6 s so that the turn and the half-second wait after it are over
		// before the next press.
		m_manager.LeftPunchPressed(m_idB);
		Player.Run(1.6f);
		Assert.Equal("health1", HealthA);
		// A left punch is dodged by a right dodge and a right punch by a left one; a dodge to the
		// same side, or both dodges together, let the punch through, and each hit adds one band.
		m_manager.LeftPunchPressed(m_idB);
		m_manager.RightDodgePressed(m_idA);
		Player.Run(1.6f);
		Assert.Equal("health1", HealthA);
		m_manager.RightPunchPressed(m_idB);
		m_manager.LeftDodgePressed(m_idA);
		Player.Run(1.6f);
		Assert.Equal("health1", HealthA);
		m_manager.LeftPunchPressed(m_idB);
		m_manager.LeftDodgePressed(m_idA);
		Player.Run(1.6f);
		Assert.Equal("health2", HealthA);
		m_manager.LeftPunchPressed(m_idB);
		m_manager.LeftDodgePressed(m_idA);
		m_manager.RightDodgePressed(m_idA);
		Player.Run(1.6f);
		Assert.Equal("health3", HealthA);
	}

	[Fact]
	public void AHookHitsForTwoAndBothDodgesBlockItToOne()
	{
		// Both punches at once make a hook, which takes two bands together, straight to health2.
		m_manager.LeftPunchPressed(m_idB);
		m_manager.RightPunchPressed(m_idB);
		Player.Run(1.1f);
		Assert.Equal("health2", HealthA);
		m_manager.LeftPunchPressed(m_idB);
		m_manager.RightPunchPressed(m_idB);
		// Both dodges still let the hook through, but for one band only.
		m_manager.LeftDodgePressed(m_idA);
		m_manager.RightDodgePressed(m_idA);
		Player.Run(1.1f);
		Assert.Equal("health3", HealthA);
		Assert.Equal(3, FighterOf(true).GetComponent<Animator>().integers["LeftOngoingResult"]);
	}

	[Fact]
	public void PressesWaitHalfASecondAfterATurn()
	{
		// The first press spends a shot, from 4 to 3; a press 0.6 s later is ignored, while one
		// 1.1 s after the first is taken and spends another.
		m_manager.LeftPunchPressed(m_idB);
		Player.Run(0.6f);
		m_manager.LeftPunchPressed(m_idB);
		Assert.Equal("shots3", ShotsB);
		Player.Run(0.5f);
		m_manager.LeftPunchPressed(m_idB);
		Assert.Equal("shots2", ShotsB);
	}

	[Fact]
	public void ShotsAreSpentPerPunchAndComeBackOneEveryOneAndAHalfSecondsUpToFour()
	{
		// Four punches 1.1 s apart spend every shot, and each one hits, ending at health4.
		for (int punch = 0; punch < 4; punch++) {
			m_manager.LeftPunchPressed(m_idB);
			Player.Run(1.1f);
		}
		Assert.Equal(("shots0", "health4"), (ShotsB, HealthA));
		// With no shot left this press hits nothing, and by the time it is checked one shot has
		// come back.
		m_manager.LeftPunchPressed(m_idB);
		Player.Run(1.1f);
		Assert.Equal(("shots1", "health4"), (ShotsB, HealthA));
		Player.Run(1.5f);
		Assert.Equal("shots2", ShotsB);
		// Six more seconds would return four shots, more than fit; the next press leaving shots3
		// shows the count stops at four.
		Player.Run(6f);
		m_manager.LeftPunchPressed(m_idB);
		Assert.Equal("shots3", ShotsB);
	}
}

public class FighterControllerTests : Play
{
	[Fact]
	public void SwipesPunchUpAndDodgeDownInEachZoneTurnedForPlayerA()
	{
		EnterFight();
		string Stroke(params float[] stroke)
		{
			Swipe(stroke);
			// The newest object whose name ends in FxSpawn gives the move, and the signs of its
			// position give the side and half; the 2 s wait lets it go, as the last stroke's
			// "none" shows.
			GameObject fx = Player.objects.LastOrDefault(go => go.name.EndsWith("FxSpawn"));
			string shown = fx == null ? "none" : fx.name + (fx.transform.position.x > 0 ? " right" : " left") + (fx.transform.position.y > 0 ? " top" : " bottom");
			Player.Run(2f);
			return shown;
		}

		// In the bottom half a stroke upward punches and one downward dodges; in player A's top
		// half the directions are reversed; a mostly sideways stroke does nothing.
		Assert.Equal(new[] { "attackFxSpawn left bottom", "defenseFxSpawn right bottom", "attackFxSpawn right top", "defenseFxSpawn left top", "none" }, new[] {
			Stroke(LEFT_X, BOTTOM_Y, LEFT_X, LOW_Y),
			Stroke(RIGHT_X, LOW_Y, RIGHT_X, BOTTOM_Y),
			Stroke(RIGHT_X, TOP_Y, RIGHT_X, HIGH_Y),
			Stroke(LEFT_X, HIGH_Y, LEFT_X, TOP_Y),
			Stroke(50f, 300f, 450f, 350f)
		});
	}
}

public class ScreenUtilsTests : Play
{
	[Fact]
	public void OrthographicBoundsFollowTheScreenAndNeedAnOrthographicCamera()
	{
		Player.Load("HelpScene");
		// Width to height is 5.625 to 10, centred on the origin; after the camera is switched to
		// perspective, the call throws.
		Bounds bounds = ScreenUtils.OrthographicBounds(Camera.main);
		Assert.Equal((0f, 0f, 5.625f, 10f), (bounds.center.x, bounds.center.y, bounds.size.x, bounds.size.y));
		Camera.main.orthographic = false;
		Assert.Throws<ArgumentException>(() => ScreenUtils.OrthographicBounds(Camera.main));
	}

	[Fact]
	public void UsableBoundsFitTheRatioInsideTheMargins()
	{
		var screen = new Bounds(new Vector3(), new Vector3(5.625f, 10f, 0f));
		(float, float) Size(Bounds bounds) => (bounds.size.x, bounds.size.y);
		// With ratio 0.5 the full height of 10 sets the size, giving 5 by 10; with ratio 1 the
		// width of 5.625 sets it instead.
		Assert.Equal((5f, 10f), Size(ScreenUtils.UsableBounds(screen, 0.5f)));
		Assert.Equal((5.625f, 5.625f), Size(ScreenUtils.UsableBounds(screen, 1f)));
		// A margin of 1 leaves a height of 8, and the ratio gives a width of 4; a margin of 6 is
		// more than half the height and throws.
		Assert.Equal((4f, 8f), Size(ScreenUtils.UsableBounds(screen, 0.5f, 1f)));
		Assert.Throws<ArgumentException>(() => ScreenUtils.UsableBounds(screen, 1f, 6f));
	}
}

public class SoundManagerTests : Play
{
	private readonly SoundManager m_sound;

	public SoundManagerTests()
	{
		// One frame runs after the load before the SoundManager is read.
		Player.Load("FightSetupWizard");
		Player.Frame();
		m_sound = Find("SoundManager").GetComponent<SoundManager>();
	}

	[Fact]
	public void AnEffectTakesAnIdleSourceElseTheOneFurthestIntoItsClip()
	{
		// first, second and third start 0.4 s apart and take the three idle sources in order.
		m_sound.PlayEfxClip(new AudioClip("first", 2f));
		Player.Run(0.4f);
		m_sound.PlayEfxClip(new AudioClip("second", 2f));
		Player.Run(0.4f);
		m_sound.PlayEfxClip(new AudioClip("third", 2f));
		// Stopping the second source leaves it idle, so fourth takes it; fifth finds no idle
		// source and takes the first one, 0.8 s into its clip and the furthest in.
		m_sound.m_efxSources[1].Stop();
		m_sound.PlayEfxClip(new AudioClip("fourth", 2f));
		m_sound.PlayEfxClip(new AudioClip("fifth", 2f));
		Assert.Equal(new[] { "fifth", "fourth", "third" }, m_sound.m_efxSources.Select(source => source.clip.name));
	}

	[Fact]
	public void WaitFinishEfxEndsWhenEveryEffectHasEnded()
	{
		bool done = false;
		IEnumerator Wait()
		{
			yield return m_sound.WaitFinishEfx();
			done = true;
		}
		// short ends at 0.5 s and long at 1.2 s; the wait, begun at 0.2 s, is still running at 1.1
		// s and is done by 1.4 s, so it waits for the longer effect.
		m_sound.PlayEfxClip(new AudioClip("short", 0.5f));
		Player.Run(0.2f);
		m_sound.PlayEfxClip(new AudioClip("long", 1f));
		m_sound.StartCoroutine(Wait());
		Player.Run(0.9f);
		Assert.False(done);
		Player.Run(0.3f);
		Assert.True(done);
	}
}

public class BarTests : Play
{
	public BarTests()
	{
		EnterFight();
	}

	[Fact]
	public void HealthBarShowsABandForEachHealthAndFlashesAtOne()
	{
		HealthBar bar = Find("HealthBar(Clone)", true).GetComponent<HealthBar>();
		string Shown(int health)
		{
			bar.setHealth(health);
			return bar.GetComponent<SpriteRenderer>().sprite.name;
		}
		// 14 and 13 both show health0, each further step down shows one more band up to health11
		// at 2, and 0 shows healthNone.
		Assert.Equal(Enumerable.Range(0, 12).Select(band => "health" + band).Prepend("health0").Append("healthNone"),
			new[] { 14, 13, 12, 11, 10, 9, 8, 7, 6, 5, 4, 3, 2, 0 }.Select(Shown));
		// At health 1 the sprite alternates between healthNone and healthRed; two samples 0.1 s
		// apart must hold one of each, and they are sorted so their order does not matter.
		bar.setHealth(1);
		Player.Run(0.1f);
		string first = Shown(1);
		Player.Run(0.1f);
		Assert.Equal(new[] { "healthNone", "healthRed" }, new[] { first, bar.GetComponent<SpriteRenderer>().sprite.name }.OrderBy(name => name));
	}

	[Fact]
	public void ShotsBarShowsZeroToFourShots()
	{
		ShotsBar bar = Find("ShotsBar(Clone)", false).GetComponent<ShotsBar>();
		string Shown(int shots)
		{
			bar.setShots(shots);
			return bar.GetComponent<SpriteRenderer>().sprite.name;
		}
		// Values above four show shots4, and values below zero show shots0.
		Assert.Equal(new[] { "shots4", "shots4", "shots3", "shots2", "shots1", "shots0", "shots0" }, new[] { 5, 4, 3, 2, 1, 0, -1 }.Select(Shown));
	}
}
