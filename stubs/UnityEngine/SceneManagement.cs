// Stand-in for Unity's engine: scene loading, carried out by the player loop at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Player.LoadScene(sceneName);
		}
	}
}
