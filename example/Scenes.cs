/*
 * The host's part, which the engine and its scene files would do: placeholder art and sound made
 * once (blank sprites with a size, silent clips with a length, animators with named states), and
 * one builder a scene, under the names that the scripts load.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Each name gives one fighter prefab and descriptor, in this order in the wizard's arrays.
	/// </summary>
	private static readonly string[] FIGHTERS = { "Red", "Blue", "Green" };
	private static readonly string[] RINGS = { "Classic", "Night" };

	private static readonly Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();
	private static GameObject s_logo;
	private static FightSetupWizard.FighterDescriptor[] s_fighters;
	private static FightSetupWizard.RingDescriptor[] s_rings;
	private static Sprite s_selectedIcon;
	private static Sprite s_help;
	private static Sprite s_blackWall;
	private static Sprite s_attackFx;
	private static Sprite s_defenseFx;
	private static GameObject s_healthBar;
	private static GameObject s_shotsBar;
	private static GameObject s_leftController;
	private static GameObject s_rightController;
	private static GameObject s_preFight;

	public static void Register()
	{
		// Assets are made only on the first call, so a second Register replaces the builders but
		// reuses the same prefabs, sprites and clips.
		if (s_fighters == null) {
			// Objects made inside Player.Assets join no scene, so they survive every Load and get
			// no messages; the builders below only hand them to scripts.
			Player.Assets(MakeAssets);
		}

		// Player.Load runs each builder after destroying the old scene, so every object made in a
		// builder belongs to the new scene, starting with its camera.
		Player.Register("Splash", () => SceneCamera<SplashScreenLoader>().m_logo = s_logo);

		Player.Register("Menu", () => {
			MenuLoader menu = SceneCamera<MenuLoader>();
			menu.m_logo = s_logo;
			// Each scene gets its own sound manager, made in that scene.
			menu.m_soundManager = Sound();
			SetClips(menu);
		});

		Player.Register("FightSetupWizard", () => {
			FightSetupWizard wizard = SceneCamera<FightSetupWizard>();
			wizard.m_selectedIcon = s_selectedIcon;
			wizard.m_fighters = s_fighters;
			wizard.m_rings = s_rings;
			// Buttons get plain names so that Program's "click NAME" command can find them.
			wizard.m_leftButtonA = Button("LeftA");
			wizard.m_rightButtonA = Button("RightA");
			wizard.m_selectFighterButtonA = Button("SelectA");
			wizard.m_leftButtonB = Button("LeftB");
			wizard.m_rightButtonB = Button("RightB");
			wizard.m_selectFighterButtonB = Button("SelectB");
			wizard.m_leftButtonRing = Button("LeftRing");
			wizard.m_rightButtonRing = Button("RightRing");
			wizard.m_selectRingButton = Button("SelectRing");
			wizard.m_soundManager = Sound();
			SetClips(wizard);
		});

		Player.Register("HelpScene", () => {
			SceneCamera<HelpSceneController>();
			new GameObject("Help").AddComponent<SpriteRenderer>().sprite = s_help;
		});

		Player.Register("Main", () => {
			GameLoader loader = SceneCamera<GameLoader>();
			loader.m_soundManager = Sound();
			loader.m_leftController = s_leftController;
			loader.m_rightController = s_rightController;
			loader.m_healthBar = s_healthBar;
			loader.m_shotsBar = s_shotsBar;
			loader.m_preFight = s_preFight;
			loader.m_attackFx = s_attackFx;
			loader.m_defenseFx = s_defenseFx;
			SetClips(loader);
		});

		Player.Register("OutcomeFight", () => {
			OutcomeFight outcome = SceneCamera<OutcomeFight>();
			outcome.m_soundManager = Sound();
			SetClips(outcome);
		});

		Player.Register("Ranking", () => {
			RankingLoader ranking = SceneCamera<RankingLoader>();
			// This black wall is made per scene, unlike the asset of the same name under PreFight.
			ranking.m_blackWall = new GameObject("BlackWall").AddComponent<SpriteRenderer>();
			ranking.m_blackWall.sprite = s_blackWall;
			// RankingA sits 2.5 units above centre turned half way round, and RankingB sits 2.5
			// below upright.
			ranking.m_rankingA = Text("RankingA", new Vector3(0f, 2.5f), 180f);
			ranking.m_rankingB = Text("RankingB", new Vector3(0f, -2.5f), 0f);
		});
	}

	private static void MakeAssets()
	{
		// Public AudioClip fields of these five scripts decide which clips exist, one per clip
		// name. These are the only scripts SetClips is given here, so every lookup there finds its
		// clip.
		foreach (Type script in new[] { typeof(MenuLoader), typeof(FightSetupWizard), typeof(GameLoader), typeof(OutcomeFight), typeof(Fighter) }) {
			foreach (FieldInfo field in script.GetFields()) {
				if (field.FieldType == typeof(AudioClip)) {
					string name = ClipName(field);
					// A name ending in "usic" gets a 60 s clip and any other a 1 s clip. A name
					// shared by fields of different scripts keeps only the clip made last.
					s_clips[name] = new AudioClip(name, name.EndsWith("usic") ? 60f : 1f);
				}
			}
		}

		s_logo = Prefab("Logo", new Sprite("logo", 4f, 2f));
		// The logo plays "Intro" for 2 s and then holds "Finished".
		Animate(s_logo, "Intro", 2f);

		GameObject tooth = Prefab("LosingTooth", new Sprite("tooth", 0.5f, 0.5f));
		Animate(tooth, "Fly", 0.6f);
		tooth.AddComponent<LosingTooth>();

		s_fighters = new FightSetupWizard.FighterDescriptor[FIGHTERS.Length];
		for (int i = 0; i < FIGHTERS.Length; i++) {
			string name = FIGHTERS[i];
			GameObject fighterObject = Prefab("Fighter" + name, new Sprite("fighter" + name, 3f, 4f));
			Animate(fighterObject, "Idle", 1f);
			Fighter fighter = fighterObject.AddComponent<Fighter>();
			// All three fighters point at the same tooth prefab.
			fighter.m_losingTooth = tooth;
			SetClips(fighter);
			s_fighters[i] = new FightSetupWizard.FighterDescriptor {
				gameObject = fighterObject,
				icon = new Sprite("icon" + name, 1f, 1f),
				winnerIcon = new Sprite("winner" + name, 2f, 1f),
				loserIcon = new Sprite("loser" + name, 2f, 1f)
			};
		}

		s_rings = new FightSetupWizard.RingDescriptor[RINGS.Length];
		for (int i = 0; i < RINGS.Length; i++) {
			s_rings[i] = new FightSetupWizard.RingDescriptor {
				gameObject = Prefab("Ring" + RINGS[i], new Sprite("ring" + RINGS[i], 6f, 6f)),
				icon = new Sprite("iconRing" + RINGS[i], 1f, 1f)
			};
		}

		s_selectedIcon = new Sprite("selected", 1f, 1f);
		s_help = new Sprite("help", 5f, 9f);
		s_blackWall = new Sprite("blackWall", 6f, 10f);
		s_attackFx = new Sprite("attackFx", 2f, 1f);
		s_defenseFx = new Sprite("defenseFx", 2f, 1f);
		s_leftController = Prefab("LeftController", new Sprite("leftController", 2f, 1f));
		s_rightController = Prefab("RightController", new Sprite("rightController", 2f, 1f));

		s_healthBar = Prefab("HealthBar", new Sprite("health0", 8f, 1f));
		// The bar's Sprite fields all get sprites of the same size as the bar, 8 by 1; the shots
		// bar's get 4 by 1.
		SetSprites(s_healthBar.AddComponent<HealthBar>(), 8f, 1f);
		s_shotsBar = Prefab("ShotsBar", new Sprite("shots4", 4f, 1f));
		SetSprites(s_shotsBar.AddComponent<ShotsBar>(), 4f, 1f);

		// The text, gloves and wall are parented under PreFight, so Instantiate copies them with
		// it. Remap then points the copied PreFight's fields at the copies instead of these
		// assets.
		s_preFight = new GameObject("PreFight");
		PreFight preFight = s_preFight.AddComponent<PreFight>();
		preFight.m_countDownA = Text("CountDownA", new Vector3(0f, 2f), 180f);
		preFight.m_countDownB = Text("CountDownB", new Vector3(0f, -2f), 0f);
		preFight.m_clashGloves = Prefab("ClashGloves", new Sprite("clashGloves", 4f, 2f));
		Animate(preFight.m_clashGloves, "Clash", 1f);
		preFight.m_blackWall = Prefab("BlackWall", s_blackWall);
		// Text and Transform are both Components, so one loop reparents all four, keeping each
		// one's world position.
		foreach (Component child in new Component[] { preFight.m_countDownA, preFight.m_countDownB, preFight.m_clashGloves.transform, preFight.m_blackWall.transform }) {
			child.transform.parent = s_preFight.transform;
		}
	}

	private static GameObject Prefab(string name, Sprite sprite)
	{
		var go = new GameObject(name);
		go.AddComponent<SpriteRenderer>().sprite = sprite;
		return go;
	}

	// The animation's state, then "Finished", held.
	private static void Animate(GameObject go, string state, float seconds)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.AddState(state, seconds);
		animator.AddState("Finished", 1f);
	}

	private static string ClipName(FieldInfo field)
	{
		// "m_" is cut off and every "Clip" removed: a field m_hitClip gives "hit".
		return field.Name.Substring(2).Replace("Clip", "");
	}

	private static void SetClips(object script)
	{
		foreach (FieldInfo field in script.GetType().GetFields()) {
			if (field.FieldType == typeof(AudioClip)) {
				// The indexer throws if a field's name was not seen in MakeAssets, so a script
				// given here needs its type in MakeAssets' list.
				field.SetValue(script, s_clips[ClipName(field)]);
			}
		}
	}

	// Each Sprite field gets a sprite named after it: m_health0 gets "health0".
	private static void SetSprites(object script, float width, float height)
	{
		foreach (FieldInfo field in script.GetType().GetFields()) {
			if (field.FieldType == typeof(Sprite)) {
				// The sprite takes the field's name without its first two characters.
				field.SetValue(script, new Sprite(field.Name.Substring(2), width, height));
			}
		}
	}

	private static T SceneCamera<T>() where T : MonoBehaviour, new()
	{
		var go = new GameObject("Main Camera");
		// At z = -10 with a half height of 5, ScreenToWorldPoint spans 10 units high. On the 1080
		// by 1920 screen that is 10 × 1080 / 1920 = 5.625 units wide, centred on the origin.
		go.transform.position = new Vector3(0f, 0f, -10f);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 5f;
		// The scene's script sits on the camera object and is woken with the rest of the scene
		// after the builder returns.
		return go.AddComponent<T>();
	}

	private static SoundManager Sound()
	{
		var go = new GameObject("SoundManager");
		SoundManager sound = go.AddComponent<SoundManager>();
		// Three effect sources and one music source share the manager's object.
		sound.m_efxSources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		sound.m_musicSource = go.AddComponent<AudioSource>();
		return sound;
	}

	private static Button Button(string name)
	{
		// A button has no sprite or text, so PrintScreen does not list it.
		return new GameObject(name).AddComponent<Button>();
	}

	private static Text Text(string name, Vector3 position, float turn)
	{
		var go = new GameObject(name);
		go.transform.position = position;
		// The angle is wrapped into [0, 360), so 180 stays 180 and -90 would become 270.
		go.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, turn));
		return go.AddComponent<Text>();
	}
}
