/*
 * Drives the game as example/ starts it: the scenes that example/ registers, run by the stand-in's
 * player loop and its touches, with what the game prints captured. GameState starts anew for each
 * test, on a platform with ads.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Play : IDisposable
{
	// Screen pixels: player B's zones at the bottom, player A's (turned) at the top.
	protected const float LEFT_X = 200f;
	protected const float RIGHT_X = 880f;
	protected const float BOTTOM_Y = 100f;
	protected const float LOW_Y = 500f;
	protected const float HIGH_Y = 1420f;
	protected const float TOP_Y = 1820f;

	private readonly StringWriter m_output = new StringWriter();
	private readonly TextWriter m_console = Console.Out;

	protected Play()
	{
		Console.SetOut(m_output);
		typeof(GameState).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(UnityEngine.Advertisements.Advertisement).GetProperty("isSupported").SetValue(null, true);
		Scenes.Register();
	}

	public void Dispose()
	{
		Console.SetOut(m_console);
	}

	protected string Output { get { return m_output.ToString(); } }

	protected static GameState State { get { return GameState.Instance; } }

	protected static void Tap()
	{
		Player.Frame(new Touch { position = new Vector2(540f, 960f), phase = TouchPhase.Began });
		Player.Frame(new Touch { position = new Vector2(540f, 960f), phase = TouchPhase.Ended });
	}

	// Strokes of x1, y1, x2, y2 each, at once: Began one frame, Ended the next.
	protected static void Swipe(params float[] strokes)
	{
		int fingers = strokes.Length / 4;
		var began = new Touch[fingers];
		var ended = new Touch[fingers];
		for (int i = 0; i < fingers; i++) {
			began[i] = new Touch { position = new Vector2(strokes[4 * i], strokes[4 * i + 1]), phase = TouchPhase.Began };
			ended[i] = new Touch { position = new Vector2(strokes[4 * i + 2], strokes[4 * i + 3]), phase = TouchPhase.Ended };
		}
		Player.Frame(began);
		Player.Frame(ended);
	}

	protected static void Click(string button)
	{
		Find(button).GetComponent<Button>().onClick.Invoke();
		Player.Frame();
	}

	// The newest object of that name; with top, the one in player A's half or player B's.
	protected static GameObject Find(string name, bool? top = null)
	{
		return Player.objects.LastOrDefault(go => go.name == name && (top == null || go.transform.position.y > 0 == top));
	}

	protected static string SpriteOf(string name, bool? top = null)
	{
		return Find(name, top).GetComponent<SpriteRenderer>().sprite.name;
	}

	protected static T Field<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
	}

	// Through the wizard's defaults and the help screen to Main.
	protected static void EnterMain()
	{
		Player.Load("FightSetupWizard");
		Click("SelectA");
		Click("SelectB");
		Click("SelectRing");
		Player.Run(1.5f);
		Tap();
	}

	// On to the fight once the countdown is over and the controls work.
	protected static void EnterFight()
	{
		EnterMain();
		Player.Run(7.5f);
	}

	protected static FighterController.FighterControllerListener Manager()
	{
		return Field<GameManager>(Find("Main Camera").GetComponent<GameLoader>(), "m_gameManager");
	}

	protected static Fighter FighterOf(bool playerA)
	{
		return Player.objects.Select(go => go.GetComponent<Fighter>()).Last(f => f != null && f.transform.position.y > 0 == playerA);
	}
}
