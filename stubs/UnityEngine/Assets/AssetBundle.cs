// Stand-in for UnityEngine.AssetBundle, AssetBundleCreateRequest and AssetBundleRequest (Unity engine), written from this project's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
namespace UnityEngine
{
    /// <summary>A zip archive, one entry per asset at its asset path.</summary>
    public partial class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        internal BundleSource source;

        static AssetBundle()
        {
            EngineLoop.Resetting += () =>
            {
                lock (loaded)
                    loaded.Clear();
            };
        }

        internal sealed class BundleSource : AssetSource
        {
            internal readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

            /// <summary>Entries whose path, path without extension, or file name without extension is name (any case).</summary>
            internal override IEnumerable<string> Find(string name)
            {
                name = name.Replace('\\', '/').ToLowerInvariant();
                foreach (string p in entries.Keys)
                    if (p == name || Path.GetFileNameWithoutExtension(p) == name || p.Substring(0, p.Length - Path.GetExtension(p).Length) == name)
                        yield return p;
            }

            internal override byte[] Read(string path) => entries.TryGetValue(path, out byte[] d) ? d : null;
        }

        public static AssetBundle LoadFromFile(string path) => LoadFromFile(path, 0, 0);
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => Register(Read(path, offset));
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => LoadFromFileAsync(path, 0, 0);
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset)
        {
            return new AssetBundleCreateRequest(Task.Run(() => Register(Read(path, offset))));
        }
        public static AssetBundle LoadFromMemory(byte[] binary) => Register(Open(binary, 0, "<memory>"));

        static AssetBundle Read(string path, ulong offset)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Open(File.ReadAllBytes(path), (int)offset, path);
        }

        static AssetBundle Register(AssetBundle ab)
        {
            if (ab != null)
                lock (loaded)
                    loaded.Add(ab);
            return ab;
        }

        /// <summary>Reads the zip that starts at offset; data past its end record (e.g. a stream's spare buffer) is left out.</summary>
        static AssetBundle Open(byte[] data, int offset, string what)
        {
            try
            {
                int end = data.Length;
                for (int i = data.Length - 22; i >= offset; i--)
                    if (data[i] == 'P' && data[i + 1] == 'K' && data[i + 2] == 5 && data[i + 3] == 6)
                    {
                        end = i + 22 + (data[i + 20] | data[i + 21] << 8);
                        break;
                    }
                var src = new BundleSource();
                using (var zip = new ZipArchive(new MemoryStream(data, offset, end - offset, false), ZipArchiveMode.Read))
                    foreach (var e in zip.Entries)
                        if (!e.FullName.EndsWith("/"))
                        {
                            using var s = e.Open();
                            var ms = new MemoryStream();
                            s.CopyTo(ms);
                            src.entries[e.FullName.Replace('\\', '/').ToLowerInvariant()] = ms.ToArray();
                        }
                return new AssetBundle { source = src, name = Path.GetFileName(what) };
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + what + "': " + e.Message);
                return null;
            }
        }

        /// <summary>The asset paths in the bundle, in lower case.</summary>
        public string[] GetAllAssetNames() => source.entries.Keys.ToArray();

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => source.Load(name, type);
        public AssetBundleRequest LoadAssetAsync<T>(string name) => new AssetBundleRequest(new[] { LoadAsset(name, typeof(T)) });

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => source.entries.Keys.Select(p => source.LoadPath(p, type)).Where(o => o != null).ToArray();
        public AssetBundleRequest LoadAllAssetsAsync<T>() => new AssetBundleRequest(LoadAllAssets(typeof(T)));
        /// <summary>The T sub-assets of the asset at name: a texture's sprite (one, named after the file).</summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => source.Find(name).Select(p => source.LoadPath(p, typeof(T))).OfType<T>().Take(1).ToArray();

        /// <summary>An asset by name from any loaded bundle, as references into a dependency resolve once it is loaded.</summary>
        internal static Object FindLoaded(string name, Type want)
        {
            AssetBundle[] all;
            lock (loaded)
                all = loaded.ToArray();
            return all.Select(b => b.source.Load(name, want)).FirstOrDefault(o => o != null);
        }

        /// <summary>The path of the scene (.unity) entry that name matches, or null.</summary>
        internal string FindScene(string name) => source.Find(name).FirstOrDefault(p => p.EndsWith(".unity"));

        /// <summary>Closes the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (loaded)
                loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (Object o in source.Loaded.ToArray())
                    DestroyImmediate(o);
            destroyed = true;
        }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        readonly Task<AssetBundle> task;
        internal AssetBundleCreateRequest(Task<AssetBundle> task)
        {
            this.task = task;
            task.ContinueWith(_ => Complete());
        }
        /// <summary>The bundle, or null when it failed; asking before it is done waits for it.</summary>
        public AssetBundle assetBundle => task.Result;
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundleRequest(Object[] assets)
        {
            allAssets = assets;
            Complete();
        }
        public Object asset => allAssets.Length > 0 ? allAssets[0] : null;
        public Object[] allAssets { get; }
    }
}
