/*
 * Tracks one asset bundle by name with a reference count and caches the assets loaded from it in a
 * pooled dictionary. Synchronous and coroutine loaders fill that cache, and GetAsset only reads
 * it. The loading dictionary holds each in-flight AssetBundleRequest by path while a coroutine
 * waits. The loader sets ab from outside; until then the Load methods that check ab return
 * nothing. When the count reaches zero, Dispose returns both dictionaries to their pools and
 * passes this info to ResourceManager.onDelInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlteZo
{
    public class ABInfo :IRefInfo
    {
        ///<summary>ab引用计数</summary>
        public int refn;
        /// <summary>
        /// Null until AssetBundleLoader stores the loaded bundle. It stays null for names the
        /// manifest does not mark as bundles.
        /// </summary>
        public AssetBundle ab;
        public object obj;
        public string name;
        public delegate void OnInfoDel(ABInfo abInfo);
        /// <summary>
        /// Created lazily by the first load call and returned to the pool in Dispose. Single-asset
        /// loads key entries by the requested path. Atlas loads key entries by each asset's own
        /// name.
        /// </summary>
        Dictionary<string, UnityEngine.Object> assets;
        /// <summary>
        /// Holds an entry for a path only between starting an async request and its completion.
        /// Dictionary.Add throws if the same path is already loading.
        /// </summary>
        Dictionary<string, AssetBundleRequest> loading;
        
        bool disposed = false;
        public ABInfo(string abName)
        {
            refn = 0;
            // The reference count starts at zero, so the first AddRef from the loader makes it
            // one.
            if (AppConst.LogLoad)
            {
                Logger.Log("ABInfo [{0}] Create", abName);                
            }
            name = abName;
            loading = DictionaryPool< string,AssetBundleRequest>.Pop();
        }

        public void AddRef()
        {
            refn++;
        }

        public T LoadAtlas<T>(string path) where T:UnityEngine.Object
        {
            if (ab == null)
            {
                return null;
            }
            if (assets == null)
            {
                assets = DictionaryPool<string, UnityEngine.Object>.Pop();
            }
            UnityEngine.Object asset;
            // On a cache miss, every asset of type T in the bundle is loaded and registered under
            // its own name. When names repeat, the first one wins. The lookup below then uses
            // path, so path must equal an asset name. For example, sprites "icon_a" and "icon_b"
            // with path "icon_a" return the first sprite, while "ui/icon_a.png" returns null.
            if (!assets.TryGetValue(path,out asset))
            {
                T[] objs = ab.LoadAllAssets<T>();
                if (objs == null)
                {
                    Logger.LogWarning("LoadAsset {0} Failed", path);
                }
                foreach (T item in objs)
                {
                    string name = item.name;
                    if (!assets.ContainsKey(item.name))
                    {
                        assets.Add(name, item);
                    }
                }
            }
            // The as-cast yields null when the cached object is not a T.
            return assets.TryGetValue(path, out asset) ? asset as T : null;
        }

        public IEnumerator LoadAtlasAsync<T>(string path) where T:UnityEngine.Object
        {
            if (ab==null)
            {
                yield break;
            }
            if (assets == null)
            {
                assets = DictionaryPool<string, UnityEngine.Object>.Pop();
            }
            UnityEngine.Object asset;
            // Stores results exactly as LoadAtlas does but yields no value; callers read them
            // afterwards through GetAsset.
            if (!assets.TryGetValue(path, out asset))
            {
                AssetBundleRequest req = ab.LoadAllAssetsAsync<T>();
                loading.Add(path, req);
                // The path stays in loading for the whole wait so other code can see the request
                // is in flight.
                yield return req;
                loading.Remove(path);
                UnityEngine.Object[] objs = req.allAssets;
                if (objs == null)
                {
                    Logger.LogWarning("LoadAsset {0} Failed", path);
                }
                foreach (UnityEngine.Object item in objs)
                {
                    string name = item.name;
                    if (!assets.ContainsKey(item.name))
                    {
                        assets.Add(name, item);
                    }
                }
            }
        }

        public T LoadAsset<T>(string path) where T:UnityEngine.Object
        {
            if (ab==null)
            {
                return null;
            }
            if (assets == null)
            {
                assets = DictionaryPool<string, UnityEngine.Object>.Pop();
            }
            UnityEngine.Object item;
            // A failed load still caches null under the path, so later calls return null from the
            // cache without asking the bundle again.
            if (!assets.TryGetValue(path, out item))
            {
                item = ab.LoadAsset<T>(path);
                if (item == null)
                {
                    Logger.LogWarning("LoadAsset {0} Failed", path);
                }
                assets.Add(path, item);
            }
            return item as T;
        }

        public IEnumerator LoadAsync<T>(string path) where T:UnityEngine.Object
        {
            if (assets == null)
            {
                assets = DictionaryPool<string, UnityEngine.Object>.Pop();
            }
            UnityEngine.Object item;
            if (!assets.TryGetValue(path, out item))
            {
                // Unlike the other loaders this one has no ab check, so the loader must have set
                // ab before the coroutine starts.
                AssetBundleRequest request = ab.LoadAssetAsync<T>(path);
                loading.Add(path, request);
                yield return request;
                loading.Remove(path);
                Logger.Assert(request.asset != null, "assetBundle LoadAssetAsync failed ! asset name is {0}", path);
                assets.Add(path, request.asset);
            }
        }

        /// <summary>
        /// 仅选择加载
        /// </summary>
        /// <param name="path">Path.</param>
        public UnityEngine.Object GetAsset(string path)
        {
            // Lookup only: returns null when nothing has been cached yet or the path was never
            // loaded, and never touches the bundle.
            if (assets == null)
            {
                return null;
            }
            UnityEngine.Object item;
            if (!assets.TryGetValue(path, out item))
            {
                return null;
            }
            return item;
        }

        /// <summary>
        /// Returns true only when the count reaches exactly zero, after Dispose has run;
        /// AssetBundleLoader.DelAssetBundle relies on this to drop the name from its queue.
        /// </summary>
        public bool DecRef()
        {
            refn--;
            if (refn == 1)
            {
                if (assets!=null)
                {
                    UnloadFalse();
                }
            }
            else if (refn == 0)
            {
                Dispose();
                return true;
            }
            else if (refn < 0)
            {
                Logger.LogError("ABInfo Count Less 0", name);
            }
            return false;
        }

        internal string GetAssetPath(string path)
        {
            string[] names = ab.GetAllAssetNames();
            // Matching is by file name only. For "UI/Icons/Hero.png" the suffix is "/hero.png",
            // which matches an entry such as "assets/art/ui/hero.png". The first match is
            // returned, or null when none matches.
            string suffix = ("/"+ System.IO.Path.GetFileName(path)).ToLower();
            foreach (var item in names)
            {
                if (item.EndsWith(suffix))
                {
                    return item;
                }
            }
            return null;
        }

        internal AssetBundle GetAssetBundle()
        {
            return ab;
        }

        internal bool CanLoadAsyn()
        {
            return (Singleton<ResourceManager>.Instance.manifest.IsAssetBundle(name));
        }

        public void UnloadFalse()
        {
        }

        /// <summary>
        /// A loaded bundle counts as ready. Without one, the name is ready only when the manifest
        /// says it is not a bundle but can be loaded by path.
        /// </summary>
        public bool Ready()
        {
            if (ab != null)
            {
                return true;
            }
            ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
            return !manifest.IsAssetBundle(name) && manifest.IsLoadByPath(name);
        }

        public bool Disposed()
        {
            return disposed;
        }

        public void Dispose()
        {
            // Dispose is idempotent: the flag makes any later call return at once.
            if (disposed)
            {
                return;
            }
            disposed = true;
            if (AppConst.LogLoad)
            {
                Logger.Log("ABInfo [{0}] Destroy", name);
            }
            DictionaryPool< string,AssetBundleRequest>.Push(loading);
            loading = null;
            if (assets != null)
            {
                DictionaryPool<string, UnityEngine.Object>.Push(assets);
                assets = null;
            }
            // Notifies last, after both pooled dictionaries are returned, so listeners see an info
            // that is already released.
            Singleton<ResourceManager>.Instance.onDelInfo.Invoke(this);
        }

        public string GetPath()
        {
            return name;
        }

        public object GetObject(string name, LoadType loadType)
        {
            // Objects are served through AssetInfo, never through this class.
            Logger.Assert(false, "can not GetObject direct from abinfo");
            return null;
        }

        public LoadType GetLoaderType()
        {
            throw new NotSupportedException();
        }

        public bool IsLoaded()
        {
            return Singleton<ResourceManager>.Instance.IsLoaded(name);
        }

        public bool CanLoadAsync()
        {
            throw new NotSupportedException();
        }

        public int GetRefn()
        {
            return refn;
        }

        public override string ToString()
        {
            return string.Format("ABInfo[{0}]{1}", name, refn);
        }

        public RefInfoPriority GetPriority()
        {
            throw new NotSupportedException();
        }
    }
}
