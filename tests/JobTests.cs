/*
 * One test a job of the game (../shared/JOBS.md), each through the scenes as the game joins them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives real scene loads through Player and reads them back as "scene: Name" lines in
/// Output; Play's constructor clears the GameState instance first, so state, rankings, help and ad
/// counters start anew for every test.
/// </summary>
public class JobTests : Play
{
	[Fact]
	public void SplashLoadsMenuOnceTheLogoHasFinished()
	{
		// The menu must not load within 1.5 s of the splash but must have loaded by 2.5 s, so the
		// switch falls between those two times.
		Player.Load("Splash");
		Player.Run(1.5f);
		Assert.DoesNotContain("scene: Menu", Output);
		Player.Run(1f);
		Assert.Contains("scene: Menu", Output);
	}

	[Fact]
	public void MenuPlaysItsSoundsAndATouchLoadsFightSetup()
	{
		Player.Load("Menu");
		Player.Frame();
		Assert.Equal(GameState.State.MENU, State.GetCurrentState());
		Assert.True(Find("SoundManager").GetComponent<SoundManager>().m_musicSource.loop);
		Assert.Contains("play: logoEfx", Output);
		// The second sound comes within 1.2 s of the first; a tap anywhere then moves on to the
		// wizard.
		Player.Run(1.2f);
		Assert.Contains("play: afterLogoEfx", Output);
		Tap();
		Assert.Contains("scene: FightSetupWizard", Output);
	}

	[Fact]
	public void FightSetupStoresTheChoicesAndRestoresThemNextTime()
	{
		Player.Load("FightSetupWizard");
		// One LeftA shows green, and two RightA from there land on blue.
		Click("LeftA");
		Assert.Equal("iconGreen", SpriteOf("FighterIconA"));
		Click("RightA");
		Click("RightA");
		Assert.Equal("iconBlue", SpriteOf("FighterIconA"));
		Click("LeftRing");
		// Selecting A shows its selected mark at once; fighter B is selected without any arrow
		// click and is still expected below as FighterBlue.
		Click("SelectA");
		Assert.True(Find("fighterASelectedIcon").activeSelf);
		Click("SelectB");
		Click("SelectRing");
		// Leaving the wizard takes up to 1.5 s, and on this first visit it goes to the help scene.
		Player.Run(1.5f);
		Assert.Contains("scene: HelpScene", Output);
		GameState.FightSetup setup = State.GetFightSetup();
		Assert.Equal(new[] { "FighterBlue", "FighterBlue", "RingNight" }, new[] { setup.fighterA.name, setup.fighterB.name, setup.ring.name });

		// RANKING is forced because SETUP is accepted from there, and the second visit must find
		// the choices stored by the first.
		State.ForceState(GameState.State.RANKING);
		Player.Load("FightSetupWizard");
		Assert.Equal("iconBlue", SpriteOf("FighterIconA"));
		Assert.Equal("iconRingNight", SpriteOf("RingIcon"));
		Click("SelectA");
		Click("SelectB");
		Click("SelectRing");
		// Help shows only once per GameState, so this time the wizard goes straight to Main.
		Player.Run(1.5f);
		Assert.Contains("scene: Main", Output);
	}

	[Fact]
	public void HelpLoadsMainOnATouchOrAfterSevenSeconds()
	{
		Player.Load("HelpScene");
		Tap();
		Assert.Contains("scene: Main", Output);

		// Output still holds the "scene: Main" line from the tap, so the timeout is checked by
		// counting lines: one at 6.9 s, two at 7.1 s.
		Player.Load("HelpScene");
		Player.Run(6.9f);
		Assert.Single(Output.Split('\n'), line => line.Trim() == "scene: Main");
		Player.Run(0.2f);
		Assert.Equal(2, Output.Split('\n').Count(line => line.Trim() == "scene: Main"));
	}

	[Fact]
	public void FightStartsAfterTheCountdownWithItsMusic()
	{
		EnterMain();
		// Only a text that differs from the last one kept is added, so the list records the
		// countdown's steps rather than its frames.
		var texts = new List<string>();
		for (int frame = 0; frame < 400; frame++) {
			Player.Frame();
			string text = Find("CountDownB")?.GetComponent<Text>().text;
			if (text != null && texts.LastOrDefault() != text) {
				texts.Add(text);
			}
			// This swipe falls inside the loop; the shots4 check after it shows it spent no shot,
			// while the same swipe after the loop does.
			if (frame == 200) {
				Swipe(LEFT_X, BOTTOM_Y, LEFT_X, LOW_Y);
			}
		}
		Assert.Equal(new[] { "", "Are you ready to fight?", "3", "2", "1", "" }, texts);
		// The false selects player B's bar in the bottom half.
		Assert.Equal("shots4", SpriteOf("ShotsBar(Clone)", false));
		AudioSource music = Find("SoundManager").GetComponent<SoundManager>().m_musicSource;
		Assert.Equal(("fightMusic", true, 0.5f), (music.clip.name, music.loop, music.volume));

		Swipe(LEFT_X, BOTTOM_Y, LEFT_X, LOW_Y);
		Assert.Equal("shots3", SpriteOf("ShotsBar(Clone)", false));
	}

	[Fact]
	public void SwipeUpFromPlayerBsLeftZoneHitsFighterA()
	{
		EnterFight();
		// A stroke upward in the bottom-left zone is player B's left punch: it lowers fighter A's
		// health one band and leaves B with three shots.
		Swipe(LEFT_X, BOTTOM_Y, LEFT_X, LOW_Y);
		Player.Run(1f);
		Assert.Equal("health1", SpriteOf("HealthBar(Clone)", true));
		Assert.Equal("health0", SpriteOf("HealthBar(Clone)", false));
		Assert.Equal("shots3", SpriteOf("ShotsBar(Clone)", false));
		Assert.Equal("attackFx", SpriteOf("attackFxSpawn"));
	}

	[Fact]
	public void KnockoutRecordsTheWinnerAndATouchLoadsOutcome()
	{
		EnterFight();
		// Presses 1.6 s apart each come after the previous turn and the half-second wait that
		// follows it.
		for (int punch = 0; punch < 13; punch++) {
			Swipe(LEFT_X, BOTTOM_Y, LEFT_X, LOW_Y);
			Player.Run(1.6f);
		}
		Assert.Equal(GameState.Winner.PLAYER_B, State.GetWinner());
		Assert.Equal((0, 1), (State.GetRankingA(), State.GetRankingB()));
		Assert.Equal("FaintTrigger", FighterOf(true).GetComponent<Animator>().lastTrigger);
		Assert.Equal("WinnerTrigger", FighterOf(false).GetComponent<Animator>().lastTrigger);
		// The first tap right after the knockout is ignored; after 2 s more a tap loads the
		// outcome.
		Tap();
		Assert.DoesNotContain("scene: OutcomeFight", Output);
		Player.Run(2f);
		Tap();
		Assert.Contains("scene: OutcomeFight", Output);
		Assert.Equal(GameState.State.END, State.GetCurrentState());
	}

	[Fact]
	public void OutcomeShowsEachPlayersIconAndAnAdEverySecondFight()
	{
		// Only the winner and loser sprites of each player are given; the rest of the setup stays
		// null.
		State.SetFightSetup(new GameState.FightSetup(null, null, new Sprite("winnerA", 2f, 1f), new Sprite("loserA", 2f, 1f),
			null, new Sprite("winnerB", 2f, 1f), new Sprite("loserB", 2f, 1f)));
		// GAME is forced and a winner set because END is reached from GAME once a winner exists,
		// and loading the outcome moves the state there.
		State.ForceState(GameState.State.GAME);
		State.SetWinner(GameState.Winner.PLAYER_A);
		Player.Load("OutcomeFight");
		Assert.Equal(GameState.State.END, State.GetCurrentState());
		// Player A's icon sits in the top half turned 180 degrees and shows its winner sprite,
		// while player B's shows its loser sprite.
		Assert.Equal(("winnerA", 180f), (SpriteOf("FighterAIcon", true), Find("FighterAIcon").transform.rotation.eulerAngles.z));
		Assert.Equal("loserB", SpriteOf("FighterBIcon", false));
		Assert.Contains("play: afterFight", Output);
		Tap();
		Assert.Contains("scene: Ranking", Output);
		// The first fight of a GameState shows no ad.
		Assert.DoesNotContain("ad: showing", Output);

		State.ForceState(GameState.State.GAME);
		Player.Load("OutcomeFight");
		Tap();
		// Only output from the ad's start counts, so the first fight's Ranking line is left out;
		// Ranking then follows after more than 2 s and within 4 s.
		string AfterAd() => Output.Substring(Output.IndexOf("ad: showing"));
		Player.Run(2f);
		Assert.DoesNotContain("scene: Ranking", AfterAd());
		Player.Run(2f);
		Assert.Contains("scene: Ranking", AfterAd());

		// Where ads are not supported, Ranking loads at once on the second fight.
		typeof(Advertisement).GetProperty("isSupported").SetValue(null, false);
		// The ad counter keeps running, so these are the third and fourth fights, and the fourth
		// would be an ad fight.
		for (int fight = 0; fight < 2; fight++) {
			State.ForceState(GameState.State.GAME);
			Player.Load("OutcomeFight");
			Tap();
		}
		// Output from the last outcome load onward must hold Ranking and no ad line.
		string lastOutcome = Output.Substring(Output.LastIndexOf("scene: OutcomeFight"));
		Assert.Contains("scene: Ranking", lastOutcome);
		Assert.DoesNotContain("ad: showing", lastOutcome);
	}

	[Fact]
	public void RankingTellsEachPlayerTheirPlaceThenLoadsFightSetup()
	{
		// Sets the winner, forces END so that Ranking may follow, reloads the scene and returns
		// the texts of player A's and player B's halves.
		string[] Ranking(GameState.Winner winner)
		{
			State.SetWinner(winner);
			State.ForceState(GameState.State.END);
			Player.Load("Ranking");
			return new[] { Find("RankingA").GetComponent<Text>().text, Find("RankingB").GetComponent<Text>().text };
		}

		// Each half lists its own player as You, with the leader first and each player's wins.
		Assert.Equal(new[] { "1º You: 1\n2º Enemy: 0", "1º Enemy: 1\n2º You: 0" }, Ranking(GameState.Winner.PLAYER_A));
		// After this win the score stands at 1 to 1.
		Ranking(GameState.Winner.PLAYER_B);
		Assert.Equal(new[] { "1º Enemy: 2\n2º You: 1", "1º You: 2\n2º Enemy: 1" }, Ranking(GameState.Winner.PLAYER_B));
		// At 2 to 2 both halves mark the places with dashes instead of 1º and 2º.
		Assert.Equal(new[] { "- You: 2\n- Enemy: 2", "- You: 2\n- Enemy: 2" }, Ranking(GameState.Winner.PLAYER_A));
		// By 1.2 s the black wall is nearly transparent, and the wizard loads between 1.2 and 3.2
		// s.
		Player.Run(1.2f);
		Assert.True(Find("BlackWall").GetComponent<SpriteRenderer>().material.color.a < 0.2f);
		Assert.DoesNotContain("scene: FightSetupWizard", Output);
		Player.Run(2f);
		Assert.Contains("scene: FightSetupWizard", Output);
	}

	[Fact]
	public void RefusedStateLogsForcesNoneAndLoadsMenu()
	{
		// A fresh GameState is in NONE, which cannot go to END; the scene logs the refusal, sets
		// NONE and loads Menu on the next frame.
		Player.Load("OutcomeFight");
		Assert.Contains("Fatal error loading scene. Unfinished state (NONE->END)", Output);
		Assert.Equal(GameState.State.NONE, State.GetCurrentState());
		Player.Frame();
		Assert.Contains("scene: Menu", Output);
	}
}
