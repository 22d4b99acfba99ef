/*
 * Leaves the help screen for the Main scene seven seconds after it starts or at the first finished
 * touch, whichever comes first. The coroutine and Update share m_pressedExit, so the scene is
 * loaded only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HelpSceneController : MonoBehaviour 
{
	private const string NEXT_SCENE = "Main";
	private bool m_pressedExit = false;
	
	void Start () {
		StartCoroutine(DelayedAutomaticFinish());
	}

	IEnumerator DelayedAutomaticFinish()
	{	
		yield return new WaitForSeconds (7f);

		if (!m_pressedExit) {
			m_pressedExit = true;
			SceneManager.LoadScene (NEXT_SCENE);
		}
	} 

	void Update () {	
		if (m_pressedExit) {	
			return;
		}

		foreach (Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Ended) {
				m_pressedExit = true;
				SceneManager.LoadScene (NEXT_SCENE);
				return;
			}
		}
	}
}
