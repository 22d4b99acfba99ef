/*
 * Shows the fight result and then leads on to the ranking. Awake moves GameState to END, reads the
 * winner, and places each player's winner or loser icon in their own half of the screen. Player
 * A's icon is turned 180° to face the player across the screen. Both icons fade in while a clip
 * plays. The first finished touch stops the effects and counts the fight in GameState. That count
 * decides whether a video ad plays before the Ranking scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;

public class OutcomeFight : MonoBehaviour
{
	private const float ICON_WIDTH = 0.685f;
	private const string NEXT_SCENE = "Ranking";
	private const string GAME_ID = "YOUR_UNITY_ADS_GAME_ID";

	public SoundManager m_soundManager;
	public AudioClip m_afterFightClip;
	public bool m_enableTestMode = true;

	/// <summary>
	/// Set on the first finished touch so later frames cannot start a second ad or scene load.
	/// </summary>
	private bool m_pressedExit = false;

	void Awake () {
		try {
			GameState.Instance.SetCurrentState (GameState.State.END);
		} 
		catch (GameState.WrongStateException e) {
			ErrorUtils.ErrorOnLoad (e.Message);
			return;
		} 

		Camera camera = GetComponent<Camera> ();
		if (camera == null) {
			ErrorUtils.ErrorOnLoad ("Can not get a reference of Camera");	
			return;
		}

		try {
			bool playerAWinner;
			switch(GameState.Instance.GetWinner()) {

			case GameState.Winner.PLAYER_A:
				playerAWinner = true;
				break;

			case GameState.Winner.PLAYER_B:
				playerAWinner = false;
				break;

			// Only PLAYER_A or PLAYER_B can be shown; any other value sends the game to the error
			// scene.
			default:
				ErrorUtils.ErrorOnLoad ("There is no winner selected (probably wrong game state)");	
				return;
			}
		
			Bounds bounds = ScreenUtils.OrthographicBounds (camera);
			GameState.FightSetup setup = GameState.Instance.GetFightSetup();

			// Half of extents.y is a quarter of the view height above or below the origin, one
			// icon per player half.
			Vector2 posA = new Vector2(bounds.center.x, bounds.extents.y / 2);
			Vector2 posB = new Vector2(bounds.center.x, -bounds.extents.y / 2);

			// Example: a 5.625-unit-wide view gives width 3.853; a loser icon twice as wide as
			// tall gives resize 2 and height 1.927.
			float width = ICON_WIDTH * bounds.size.x;
			float resize = setup.fighterALoserIcon.bounds.size.x / setup.fighterALoserIcon.bounds.size.y;
			float heigh = width / resize;
			// The scale comes from fighter A's loser sprite and is applied to both objects, so
			// each of the four icons is sized by that sprite's dimensions. GetScaleForSprite
			// halves the factor, and the × 2 restores it.
			Vector3 scale = ScreenUtils.GetScaleForSprite(setup.fighterALoserIcon, width, heigh) * 2;

			GameObject objFighterA = new GameObject("FighterAIcon");
			objFighterA.transform.position = posA;
			objFighterA.transform.rotation = Quaternion.Euler(new Vector3 (0f, 0f, 180f)); 
			objFighterA.transform.localScale = scale;

			GameObject objFighterB = new GameObject("FighterBIcon");
			objFighterB.transform.position = posB;
			objFighterB.transform.localScale = scale;

			SpriteRenderer renderA = objFighterA.AddComponent<SpriteRenderer> ();
			renderA.sprite = playerAWinner ? setup.fighterAWinnerIcon : setup.fighterALoserIcon;

			SpriteRenderer renderB = objFighterB.AddComponent<SpriteRenderer>();
			renderB.sprite = !playerAWinner ? setup.fighterBWinnerIcon : setup.fighterBLoserIcon;
			
			StartCoroutine (ScreenUtils.FadeIn (renderA, 0.05f));
			StartCoroutine (ScreenUtils.FadeIn (renderB, 0.05f));
			m_soundManager.PlayEfxClip (m_afterFightClip);
		}
		catch(ArgumentException e) {
			ErrorUtils.ErrorOnLoad (e.Message);
		}
	}

	void Update () {	
		if (m_pressedExit) {
			return;
		}

		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Ended) {
				//El audio termina abruptamente
				m_soundManager.StopEfx();
				m_pressedExit = true;
				// True means this fight reached the ad interval, so the scene change waits for the
				// ad.
				bool incrementedAndNeedsAds = GameState.Instance.IncrementAndGetAds ();

				if (incrementedAndNeedsAds) {
					StartCoroutine (ShowAds());
				}
				else {
					SceneManager.LoadScene (NEXT_SCENE);
				}
				return;
			}
		}
	}

	/// <summary>
	/// Initializes ads only where supported, else loads Ranking at once. It then polls every 0.25 s
	/// until the ad service is initialized and an ad is ready, shows it, and polls every 0.5 s
	/// until it closes before loading Ranking.
	/// </summary>
	IEnumerator ShowAds() {
		if (Advertisement.isSupported) {
			Advertisement.Initialize (GAME_ID, m_enableTestMode);
		} 
		else {
			SceneManager.LoadScene (NEXT_SCENE);
			yield break;
		}
		while (!Advertisement.isInitialized || !Advertisement.IsReady()) {
			yield return new WaitForSeconds (0.25f);
		}
		Advertisement.Show ();
		while (Advertisement.isShowing) {
			yield return new WaitForSeconds (0.5f);
		}
		SceneManager.LoadScene (NEXT_SCENE);
	}
}
