// Stand-in for UnityEngine.Resources: assets the host registers (prefabs), else files under Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.Ordinal);
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        // Host API: a prefab (GameObject tree, taken out of the scene: never awakened, not found by Find) or any asset.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject g)
            {
                var root = g.tf.root.go;
                if (root == g) { EngineLoop.RemoveRoot(g); g.isAsset = true; }
            }
            registered[Norm(path)] = asset;
        }

        // Host API: builds a prefab out of the scene (objects made by build are never awakened) and registers it.
        public static GameObject Register(string path, Func<GameObject> build)
        {
            EngineLoop.buildingAssets++;
            GameObject g;
            try { g = build(); }
            finally { EngineLoop.buildingAssets--; }
            Register(path, g);
            return g;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            if (registered.TryGetValue(path, out var r)) return r && systemTypeInstance.IsInstanceOfType(r) ? r : null;
            var key = (path, systemTypeInstance);
            if (loaded.TryGetValue(key, out var c) && c) return c;
            var o = FromFile(path, systemTypeInstance);
            if (o != null) loaded[key] = o;
            return o;
        }

        static string Norm(string p) { return (p ?? "").Replace('\\', '/').Trim('/'); }

        static Object FromFile(string path, Type type)
        {
            var dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
            var stem = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var files = Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal);
            foreach (var f in files)
            {
                var ext = Path.GetExtension(f).ToLowerInvariant();
                Object o;
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                {
                    var tex = new Texture2D(2, 2) { name = stem };
                    tex.LoadImage(File.ReadAllBytes(f));
                    o = type == typeof(Sprite) ? (Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
                }
                else o = new TextAsset(File.ReadAllBytes(f));
                o.name = stem;
                if (type.IsInstanceOfType(o)) return o;
            }
            return null;
        }
    }
}
