/*
 * Sets up the menu scene. Awake resets the winner, moves GameState to MENU, and spawns a fading
 * logo sized to the camera. Start plays the logo effect and looping music, then a coroutine plays
 * a second effect once every effect source is idle. Any finished touch hides the logo and loads
 * the fight setup scene. State or sizing errors go to ErrorUtils.ErrorOnLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuLoader : MonoBehaviour
{
	private const float LOGO_MARGIN_X = 0.10f;
	private const float LOGO_SPAN_Y = 0.5f;
	private const string NEXT_SCENE = "FightSetupWizard";
	public GameObject m_logo;
	public SoundManager m_soundManager;
	public AudioClip m_logoEfxClip;
	public AudioClip m_afterLogoEfxClip;
	public AudioClip m_musicClip;

	private GameObject m_logoSpawn;

	void Awake () {
		// The winner is cleared before the state change so the next fight starts without an
		// outcome; a rejected transition falls back to the error scene.
		try {
			GameState.Instance.SetWinner (GameState.Winner.NONE);
			GameState.Instance.SetCurrentState (GameState.State.MENU);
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
			Bounds bounds = ScreenUtils.OrthographicBounds (camera);
			// Since extents.y is half of size.y and LOGO_SPAN_Y is 0.5, this reduces to
			// bounds.center.y, so the logo is centred vertically.
			float posY = bounds.center.y + bounds.extents.y - LOGO_SPAN_Y * bounds.size.y;
			Vector3 logoPos = new Vector3 (bounds.center.x, posY);
			Vector3 logoBounds = ScreenUtils.GetSizeFromSprite (m_logo);
			// Leaves a 10% total margin: a 5.625-unit-wide view gives a 5.0625-unit logo.
			float width = bounds.size.x - bounds.size.x * LOGO_MARGIN_X; 
			// Height follows the sprite's own aspect ratio, so the scale on X and the scale on Y
			// come out equal and the logo is not stretched.
			float heigh = logoBounds.y / logoBounds.x * width;

			m_logoSpawn = Instantiate(m_logo, logoPos, Quaternion.identity) as GameObject;
			float newScaleX = width / logoBounds.x;
			float newScaleY = heigh / logoBounds.y;
			Vector3 newScale = new Vector3 (newScaleX, newScaleY, 0f);
			// GetSizeFromSprite doubles the sprite size, so doubling here cancels it: a 4-unit
			// sprite gives logoBounds.x 8, scale 0.633 × 2 = 1.266, and a width of 5.0625.
			m_logoSpawn.transform.localScale = newScale * 2;
			StartCoroutine (ScreenUtils.FadeIn (m_logoSpawn.GetComponent<SpriteRenderer>(), 0.025f));
		}
		catch(ArgumentException e) {
			ErrorUtils.ErrorOnLoad (e.Message);
		}
	}

	void Start() {
		m_soundManager.PlayEfxClip (m_logoEfxClip);
		m_soundManager.PlayMusicClip (m_musicClip, true);
		StartCoroutine (PlayAfterLogo ());
	}

	IEnumerator PlayAfterLogo() {
		// Waits until no effect source is playing, which includes the logo clip started in Start.
		yield return m_soundManager.WaitFinishEfx ();
		m_soundManager.PlayEfxClip (m_afterLogoEfxClip);
	}

	void Update () {	
		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Ended) {
				
				// The logo exists only if Awake got past the camera and sprite checks.
				if (m_logoSpawn != null) {
					m_logoSpawn.SetActive(false);
				}
				
				SceneManager.LoadScene(NEXT_SCENE);
				return;
			}
		}
	}
}
