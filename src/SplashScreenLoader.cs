/*
 * Shows the splash logo centred on screen and scaled to the camera width. It loads the Menu scene
 * once the logo's Animator reaches its Finished state. Missing camera or sprite errors go to
 * ErrorUtils.ErrorOnLoad.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenLoader : MonoBehaviour
{
	private const float LOGO_MARGIN_X = 0.05f;
	private const float LOGO_SPAN_Y = 0.5f;
	private const string NEXT_SCENE = "Menu";
	private const string FINISHED_STATE = "Finished";
	public GameObject m_logo;

	private Animator m_logoAnimator;

	void Awake () {
		Camera camera = GetComponent<Camera> ();
		if (camera == null) {
			ErrorUtils.ErrorOnLoad ("Can not get a reference of Camera");	
			return;
		}

		try {
			Bounds bounds = ScreenUtils.OrthographicBounds (camera);
			// With LOGO_SPAN_Y at 0.5 this reduces to bounds.center.y, as extents.y is half of size.y.
			float posY = bounds.center.y + bounds.extents.y - LOGO_SPAN_Y * bounds.size.y;
			Vector3 logoPos = new Vector3 (bounds.center.x, posY);
			Vector3 logoBounds = ScreenUtils.GetSizeFromSprite (m_logo);
			// The 5% margin gives a 5.344-unit logo in a 5.625-unit view. The × 2 scale below
			// cancels the doubled size from GetSizeFromSprite.
			float width = bounds.size.x - bounds.size.x * LOGO_MARGIN_X; 
			float heigh = logoBounds.y / logoBounds.x * width;

			GameObject logoSpawn = Instantiate(m_logo, logoPos, Quaternion.identity) as GameObject;
			float newScaleX = width / logoBounds.x;
			float newScaleY = heigh / logoBounds.y;
			Vector3 newScale = new Vector3 (newScaleX, newScaleY, 0f);
			logoSpawn.transform.localScale = newScale * 2;
			m_logoAnimator = logoSpawn.GetComponent<Animator>();
		}
		catch(System.ArgumentException e) {
			ErrorUtils.ErrorOnLoad (e.Message);
		}
		
	}

	void FixedUpdate () {
		// Checked each physics step on base layer 0; the scene changes as soon as the animation
		// enters Finished.
		if (m_logoAnimator.GetCurrentAnimatorStateInfo(0).IsName(FINISHED_STATE)) {
			SceneManager.LoadScene(NEXT_SCENE);
		}
	}
}
