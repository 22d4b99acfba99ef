/*
 * Shows the running score to both players. Each player's label is written from that player's point
 * of view. The black wall fades out to reveal the scores, fades back in after two seconds, and the
 * fight setup scene loads one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankingLoader : MonoBehaviour
{
	private const string NEXT_SCENE = "FightSetupWizard";
	public SpriteRenderer m_blackWall;
	public Text m_rankingA;
	public Text m_rankingB;

	void Awake () {
		try {
			GameState.Instance.SetCurrentState (GameState.State.RANKING);
		} 
		catch (GameState.WrongStateException e) {
			ErrorUtils.ErrorOnLoad (e.Message);
			return;
		} 

		int rankingA = GameState.Instance.GetRankingA ();
		int rankingB = GameState.Instance.GetRankingB ();

		// Example: A = 3 and B = 1 gives A "1º You: 3 / 2º Enemy: 1" and B "1º Enemy: 3 / 2º You:
		// 1". A tie drops the places and uses dashes.
		if (rankingA > rankingB) {
			m_rankingA.text = "1º You: " + rankingA + "\n2º Enemy: " + rankingB;
			m_rankingB.text = "1º Enemy: " + rankingA + "\n2º You: " + rankingB;
		}
		else if (rankingA < rankingB) {
			m_rankingA.text = "1º Enemy: " + rankingB + "\n2º You: " + rankingA;
			m_rankingB.text = "1º You: " + rankingB + "\n2º Enemy: " + rankingA;
		}
		else {
			m_rankingA.text = "- You: " + rankingA + "\n- Enemy: " + rankingB;
			m_rankingB.text = "- You: " + rankingB + "\n- Enemy: " + rankingA;
		}

		StartCoroutine (ScreenUtils.FadeOut (m_blackWall, 0.1f));
		StartCoroutine (FinishRanking ());
	}

	IEnumerator FinishRanking() {
		yield return new WaitForSeconds (2f);
		// The fade-in takes about one second at 0.1 s per step, so the wall is close to opaque
		// when the scene changes after the one-second wait.
		StartCoroutine (ScreenUtils.FadeIn (m_blackWall, 0.1f));
		yield return new WaitForSeconds(1f);
		SceneManager.LoadScene (NEXT_SCENE);	
	}
}
