/*
 * Starts the game as the engine would: loads the first scene, then runs the player loop on the
 * commands read from standard input, one a line, until the input ends or "quit".
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	private const string USAGE = "commands: wait S | tap X Y | swipe X1 Y1 X2 Y2 [...] | click NAME | screen | quit";

	public static void Main()
	{
		// Invariant culture makes float.Parse in Number read "1.5" with a dot. It also makes
		// PrintScreen print floats with a dot, whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Load looks the scene's builder up in Player's registry, so registration must come before
		// the first Load.
		Scenes.Register();
		Player.Load("Splash");
		string line;
		// A blank line splits into no words, which Run skips, so only end of input or "quit" stops
		// the loop.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit") {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try {
				Run(words);
			}
			catch (FormatException) {
				Console.WriteLine("not a number in: " + line);
			}
		}
	}

	private static void Run(string[] words)
	{
		// FirstOrDefault gives null when the line had no words, which the null case ignores.
		switch (words.FirstOrDefault()) {
		case null:
			break;
		case "wait":
			// Player.Run rounds to whole 0.02 s frames: "wait 1" runs 50 frames, and "wait 0.005"
			// runs none.
			Player.Run(Number(words, 1));
			break;
		case "tap":
			Touches(words, 2);
			break;
		case "swipe":
			Touches(words, 4);
			break;
		case "click":
			Click(words.Length > 1 ? words[1] : "");
			break;
		case "screen":
			PrintScreen();
			break;
		default:
			Console.WriteLine("unknown command: " + words[0] + "; " + USAGE);
			break;
		}
	}

	private static float Number(string[] words, int index)
	{
		return float.Parse(index < words.Length ? words[index] : "", NumberStyles.Float);
	}

	// Each finger: Began at its first point this frame, Ended at its last point the next.
	private static void Touches(string[] words, int perFinger)
	{
		// "tap 100 200 300 400" has 4 numbers at 2 a finger, giving 2 fingers. "tap 100 200 300"
		// leaves a remainder and is refused.
		int fingers = (words.Length - 1) / perFinger;
		if (fingers == 0 || (words.Length - 1) % perFinger != 0) {
			Console.WriteLine(words[0] + " takes " + perFinger + " numbers a finger; " + USAGE);
			return;
		}
		var began = new Touch[fingers];
		var ended = new Touch[fingers];
		for (int i = 0; i < fingers; i++) {
			int at = 1 + i * perFinger;
			began[i] = new Touch { position = new Vector2(Number(words, at), Number(words, at + 1)), phase = TouchPhase.Began };
			// For a tap, perFinger is 2, so the end point is the start point. For a swipe, it is
			// the finger's third and fourth numbers.
			ended[i] = new Touch { position = new Vector2(Number(words, at + perFinger - 2), Number(words, at + perFinger - 1)), phase = TouchPhase.Ended };
		}
		// Input.touches lasts one frame, so Began and Ended come in two frames in a row.
		Player.Frame(began);
		Player.Frame(ended);
	}

	private static void Click(string name)
	{
		// Inactive objects and objects without a Button are skipped, so the match is the first
		// active button with that name.
		GameObject target = Player.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy && go.GetComponent<Button>() != null);
		if (target == null) {
			Console.WriteLine("no button named '" + name + "' on the screen");
			return;
		}
		target.GetComponent<Button>().onClick.Invoke();
		// A scene the listener asks for is only loaded at the end of a frame, so this frame
		// carries it out and shows the result.
		Player.Frame();
	}

	private static void PrintScreen()
	{
		foreach (GameObject go in Player.objects) {
			SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
			Text text = go.GetComponent<Text>();
			// Only active objects with a sprite or a text are listed.
			if (!go.activeInHierarchy || (renderer == null && text == null)) {
				continue;
			}
			Transform transform = go.transform;
			string line = go.name + " at " + transform.position + " turned " + transform.rotation.eulerAngles.z + " scale " + transform.localScale;
			if (renderer != null) {
				// With no sprite, sprite?.name is null and concatenates as nothing.
				line += " sprite " + renderer.sprite?.name + " alpha " + renderer.material.color.a.ToString("0.00");
			}
			if (text != null) {
				line += " text \"" + text.text.Replace("\n", " / ") + "\"";
			}
			Animator animator = go.GetComponent<Animator>();
			if (animator != null && animator.lastTrigger != null) {
				line += " trigger " + animator.lastTrigger;
			}
			if (animator != null && animator.integers.Count > 0) {
				line += " " + string.Join(" ", animator.integers.Select(each => each.Key + "=" + each.Value));
			}
			Console.WriteLine(line);
		}
	}
}
