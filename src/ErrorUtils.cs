/*
 * Handles scene load failures by logging the message, forcing GameState to NONE, and loading the
 * Menu scene. SceneManager.LoadScene does not stop the calling method, so callers return on their
 * own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ErrorUtils
{
	private const string DEFAULT_SCENE = "Menu";
	public static void ErrorOnLoad(string msg) {
		Debug.Log ("Fatal error loading scene. " + msg);
		GameState.Instance.ForceState (GameState.State.NONE);
		SceneManager.LoadScene(DEFAULT_SCENE);
	}
}
