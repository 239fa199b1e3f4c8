// Stand-in for UnityEngine.SceneManagement (Unity engine, not rebuilt): a load destroys the objects not kept and raises sceneLoaded; the host builds the scene.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single, Additive }

	public static class SceneManager
	{
		static string active = "";

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene { name = active }; }

		public static void LoadScene(string sceneName) { Load(sceneName, null); }

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			Load(sceneName, op);
			return op;
		}

		// Inside a frame the load happens at the frame's end, outside one at once.
		static void Load(string sceneName, AsyncOperation op)
		{
			if (EngineLoop.inFrame) EngineLoop.atFrameEnd.Add(() => Open(sceneName, op));
			else Open(sceneName, op);
		}

		static void Open(string sceneName, AsyncOperation op)
		{
			foreach (GameObject g in EngineLoop.objects.ToArray())
				if (g.transform.parent == null && !g.prefab && !g.keep) EngineLoop.DestroyNow(g);
			active = sceneName;
			if (op != null) op.isDone = true;
			if (sceneLoaded == null) return;
			var scene = new Scene { name = sceneName };
			foreach (UnityAction<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
			{
				try { handler(scene, LoadSceneMode.Single); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}

		internal static void Clear() { active = ""; sceneLoaded = null; }
	}
}
