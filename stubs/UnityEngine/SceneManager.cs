// Stands in for the engine's API: SceneManager (a scene is built by the host's builder when it loads).
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static string s_active = "";
		static string s_pending;

		// Set by the host: builds the named scene's objects (a build index comes as its number in text).
		public static Action<string> scene_builder;

		public static Scene GetActiveScene()
		{
			return new Scene { name = s_active };
		}

		// At the end of the frame: every root object not kept by DontDestroyOnLoad goes, then the builder runs.
		public static void LoadScene(string sceneName)
		{
			s_pending = sceneName;
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex.ToString());
		}

		internal static void load_pending()
		{
			if (s_pending == null)
			{
				return;
			}
			string name = s_pending;
			s_pending = null;
			foreach (GameObject go in EngineLoop.scene_objects())
			{
				if (go.transform.parent == null && !go.m_dont_destroy_on_load && !go.m_destroyed)
				{
					Object.DestroyImmediate(go);
				}
			}
			s_active = name;
			scene_builder?.Invoke(name);
		}
	}
}
