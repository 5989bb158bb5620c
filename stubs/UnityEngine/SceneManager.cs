// Stand-in for UnityEngine.SceneManagement: LoadScene at the end of the frame, scenes built by the host.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public class SceneManager
    {
        static string active = "";
        static string pending;

        // Host API: builds, in code, what the named scene holds.
        public static Action<string> SceneBuilder;

        public static Scene GetActiveScene() { return new Scene { name = active }; }
        public static void LoadScene(string sceneName) { pending = sceneName; }

        // End of frame: destroy the scene's roots (not DontDestroyOnLoad ones), then build the new scene.
        internal static void LoadPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            foreach (var r in EngineLoop.roots.ToArray())
                if (!r.dontDestroy) EngineLoop.DestroyNow(r);
            active = name;
            if (SceneBuilder != null) SceneBuilder(name);
            else Debug.LogError("Scene '" + name + "' couldn't be loaded: no scene builder");
        }
    }
}
