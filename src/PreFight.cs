/*
 * Drives the pre-fight overlay. It writes the same countdown text to both players' labels and
 * scales the clash-gloves sprite to the full camera height. Finish fades out the black wall, moves
 * the gloves to this object, triggers their animation, and fades them out.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreFight : MonoBehaviour
{
	public Text m_countDownA;
	public Text m_countDownB;
	public GameObject m_clashGloves;
	public GameObject m_blackWall;

	public void ScaleIfNeeded(Bounds cameraBounds) {
		Vector3 gloveBounds = ScreenUtils.GetSizeFromSprite(m_clashGloves);
		// Keeps the gloves' aspect ratio: a view 10 units high and a sprite twice as wide as tall
		// give a width of 20. The × 2 below cancels the doubling in GetSizeFromSprite.
		float resizeFactor = gloveBounds.x / gloveBounds.y;
		float height = cameraBounds.size.y;
		float width = height * resizeFactor;
		float newScaleX = width / gloveBounds.x;
		float newScaleY = height / gloveBounds.y;
		Vector3 newScale = new Vector3 (newScaleX * 2f, newScaleY * 2f, 0f);
		m_clashGloves.transform.localScale = newScale;
	}

	public void SetText(string text, int size) {
		m_countDownA.fontSize = size;
		m_countDownB.fontSize = size;
		m_countDownA.text = text;
		m_countDownB.text = text;
	}

	/// <summary>
	/// At 0.1 s per step of 0.1 alpha, the wall fades out in about one second. At 0.085 s per step, the
	/// gloves fade out in about 0.85 s while their animation runs.
	/// </summary>
	public void Finish() {
		StartCoroutine (ScreenUtils.FadeOut (m_blackWall.GetComponent<SpriteRenderer>(), 0.1f));
		m_clashGloves.transform.position = this.transform.position;
		m_clashGloves.GetComponent<Animator> ().SetTrigger ("ClashGloves");
		StartCoroutine (ScreenUtils.FadeOut (m_clashGloves.GetComponent<SpriteRenderer> (), 0.085f));
	}
}
