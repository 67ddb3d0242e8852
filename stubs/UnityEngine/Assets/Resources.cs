// Stand-in for UnityEngine.Resources and ResourceRequest (Unity engine), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace UnityEngine
{
    /// <summary>Assets from a folder: env UNITY_RESOURCES_PATH, default dataPath + "/Resources"; paths without extension.</summary>
    public static partial class Resources
    {
        sealed class FolderSource : AssetSource
        {
            internal readonly string root;
            internal FolderSource(string root) { this.root = root; }

            internal override IEnumerable<string> Find(string name)
            {
                name = name.Replace('\\', '/').Trim('/');
                string dir = Path.GetDirectoryName(name)?.Replace('\\', '/') ?? "";
                string full = Path.Combine(root, dir);
                if (!Directory.Exists(full))
                    return new string[0];
                return Directory.GetFiles(full).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(name), StringComparison.OrdinalIgnoreCase))
                    .Select(f => Path.GetRelativePath(root, f).Replace('\\', '/'));
            }

            internal override byte[] Read(string path) => File.ReadAllBytes(Path.Combine(root, path));
        }

        static FolderSource folder;
        static readonly Dictionary<string, Object> builtin = new Dictionary<string, Object>();

        static Resources()
        {
            EngineLoop.Resetting += () =>
            {
                folder = null;
                builtin.Clear();
            };
        }

        static FolderSource Folder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH") ?? Application.dataPath + "/Resources";
                if (folder == null || folder.root != root)
                    folder = new FolderSource(root);
                return folder;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance) => Folder.Load(path, systemTypeInstance);

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest(Load(path, typeof(T)));

        /// <summary>Every asset of type T in the folder at path (and below it), or the asset at path.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var src = Folder;
            string full = Path.Combine(src.root, path);
            var paths = Directory.Exists(full)
                ? Directory.GetFiles(full, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(src.root, f).Replace('\\', '/'))
                : src.Find(path);
            return paths.Select(p => src.LoadPath(p, typeof(T))).OfType<T>().ToArray();
        }

        /// <summary>Drops an asset from the loaded set, so the next Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (assetToUnload is GameObject || assetToUnload is Component)
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
            else if (assetToUnload != null)
                Folder.Forget(assetToUnload);
        }

        /// <summary>The engine's own assets: the built-in fonts (e.g. "Arial.ttf").</summary>
        public static Object GetBuiltinResource(Type type, string path)
        {
            if (type != typeof(Font))
            {
                Debug.LogError("The resource " + path + " could not be loaded from the resource file!");
                return null;
            }
            if (!builtin.TryGetValue(path, out Object o))
                builtin[path] = o = new Font(Path.GetFileNameWithoutExtension(path));
            return o;
        }
    }

    public partial class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            Complete();
        }
        public Object asset { get; }
    }
}
