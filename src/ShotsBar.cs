/*
 * Shows a shot count as one of five sprites, with counts above four using the four-shot sprite.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShotsBar : MonoBehaviour 
{
	public Sprite m_shots0;
	public Sprite m_shots1;
	public Sprite m_shots2;
	public Sprite m_shots3;
	public Sprite m_shots4;

	private SpriteRenderer m_renderer;

	void Awake() {
		m_renderer = GetComponent<SpriteRenderer> ();
	}

	/// <summary>
	/// Counts are clamped: 4 or more uses m_shots4, 0 or negative uses m_shots0, and 2 uses
	/// m_shots2. It needs the renderer cached in Awake.
	/// </summary>
	public void setShots(int shots) {
		if (shots > 3) {
			m_renderer.sprite = m_shots4;
		}
		else if (shots > 2) {
			m_renderer.sprite = m_shots3;
		}
		else if (shots > 1) {
			m_renderer.sprite = m_shots2;
		}
		else if (shots > 0) {
			m_renderer.sprite = m_shots1;
		}
		else {
			m_renderer.sprite = m_shots0;
		}
	}
}
