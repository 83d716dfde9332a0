// Stand-in for the engine: scene loading. Scenes are registered by the host as functions that
// build their objects.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		internal static void RaiseSceneLoaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }

		internal static void ClearSceneLoaded() { sceneLoaded = null; }

		public static Scene GetActiveScene() { return new Scene { name = World.activeScene }; }

		/// <summary>Loads at the end of the frame, or at once outside a frame.</summary>
		public static void LoadScene(string sceneName) { World.RequestLoad(sceneName, null); }

		/// <summary>Loads at the end of the next frame; the operation is done from then on. Null for an unknown scene.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!World.CanLoad(sceneName)) return null;
			var operation = new AsyncOperation();
			World.RequestLoad(sceneName, operation);
			return operation;
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}
}
