/*
 * Queues asset load requests and turns each into a loaded object on its AssetInfo, either at once
 * or later under a per-call budget. LoadInfo registers an AssetInfo by path in assetInfos. It then
 * loads it synchronously through LoadSyn or queues the path on ress (normal) or lows (low
 * priority). LoadSynNum and LoadAsynNum are polled with a budget and take queued paths off the
 * lists as they start loading. LoadAsynNum runs LoadAsyn coroutines on group, and both load paths
 * finish by reporting to ResourceManager.onLoadAsset. Dispose returns the pooled collections, so
 * no other member may be called after it.
 */
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace AlteZo
{
	internal class AssetLoader : IAssetLoader
	{
	    /// <summary>
	    /// Paths waiting to load at normal priority; a path leaves this list when its load starts,
	    /// but its entry stays in assetInfos until DelInfo.
	    /// </summary>
	    private List<string> ress;
        /// <summary>
        /// Low-priority paths; only LoadAsynNum drains them, after ress, unless AdaptInfo moves one
        /// into ress first.
        /// </summary>
        private List<string> lows;
        /// <summary>
        /// Every registered AssetInfo by path, loaded or not; Dictionary.Add in LoadInfo throws if
        /// the same path is registered twice.
        /// </summary>
        private Dictionary<string , AssetInfo> assetInfos;
        /// <summary>
        /// Runs the LoadAsyn coroutines started by LoadAsynNum and is disposed in Dispose.
        /// </summary>
        private CoroutineGroup group;

        /// <summary>
        /// All three collections come from pools with capacity 16 and must go back through Dispose.
        /// </summary>
        public AssetLoader()
        {
            ress = ListPool<string>.Pop(16);
            lows = ListPool<string>.Pop(16);
            assetInfos = DictionaryPool<string , AssetInfo>.Pop(16);
            group = new CoroutineGroup();
        }

        /// <summary>
        /// Counts 3 per registered asset, the same unit LoadSynNum charges per load, and includes
        /// assets already loaded but not yet removed by DelInfo; for example 4 assets give 12.
        /// </summary>
        public int GetWeight()
        {
            return assetInfos.Count * 3;
        }

        /// <summary>
        /// Makes two passes over ress only; lows are never touched here. The first pass loads
        /// assets whose bundle is ready. The second loads those whose bundle is neither ready nor
        /// loading but whose IsLoaded is true, and LoadSyn then loads the bundle immediately. Each
        /// load adds 3, and the method returns once count exceeds num. With num = 6, loads give
        /// counts of 3, 6 and then 9, so three assets load and 9 is returned.
        /// </summary>
        public int LoadSynNum(int num)
        {
            int count = 0;
            int index = 0;
            while (index < ress.Count)
            {
                var path = ress[index];
                var info = assetInfos[path];
                if (info.IsAssetBundleReady())
                {
                    // The path is removed before loading and index is not advanced, because
                    // RemoveAt shifts the next path into this slot.
                    ress.RemoveAt(index);
                    LoadSyn(info);
                    count += 3;
                    if (count > num) return count;
                }
                else
                {
                    index++;
                }
            }
            index = 0;
            while (index < ress.Count)
            {
                var path = ress[index];
                var info = assetInfos[path];
                // Assets whose bundle is still loading stay queued for a later call.
                if (!info.IsAssetBundleReady() && !info.IsAssetBundleLoading() && info.IsLoaded())
                {
                    ress.RemoveAt(index);
                    LoadSyn(info);
                    count += 3;
                    if (count > num) return count;
                }
                else
                {
                    index++;
                }
            }
            return count;
        }

        /// <summary>
        /// Coroutine version of LoadSyn: it holds a reference through AddRef across every yield and
        /// drops it with DecRef at the end. For bundle-backed types, the wait is skipped when
        /// abInfo already holds an asset at assetPath. Types not listed in the switch fall straight
        /// through to the release and the report.
        /// </summary>
        public IEnumerator LoadAsyn(AssetInfo assetInfo)
        {
            ABInfo abInfo = assetInfo.GetABInfo();
            LoadType type = assetInfo.GetLoaderType();
            string path = assetInfo.GetPath();
            string assetPath = abInfo.GetAssetPath(path);
            Singleton<ResourceProfile>.Instance.BeginSample("Asset.LoadAsyn", assetPath);
            assetInfo.AddRef();

            switch (type)
            {
                case LoadType.Unity:
                {
                    var sceneName = Path.GetFileNameWithoutExtension(path);
                    // The scene is loaded additively by its file name without extension, and the
                    // stored asset is that scene name string rather than an object.
                    yield return SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    assetInfo.SetAsset(sceneName);
                    }
                    break;
                case LoadType.GameObject:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsync<GameObject>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.SpriteAtlas:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsset<UnityEngine.U2D.SpriteAtlas>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.Atlas:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAtlasAsync<Sprite>(assetPath);
                        }
                        // Atlas stores every Sprite sub-asset from the bundle, fetched
                        // synchronously from abInfo.ab after the async wait.
                        assetInfo.SetAsset(abInfo.ab.LoadAssetWithSubAssets<Sprite>(assetPath));
                    }
                    break;
                case LoadType.Sprite:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsset<Sprite>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.Font:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsync<Font>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.Asset:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsync<UnityEngine.Object>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.Material:
                    {
                        if (abInfo.GetAsset(assetPath) == null)
                        {
                            yield return abInfo.LoadAsync<Material>(assetPath);
                        }
                        assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                    }
                    break;
                case LoadType.Bytes:
                {
                    if (abInfo.GetAsset(assetPath) == null)
                    {
                        yield return abInfo.LoadAsync<TextAsset>(assetPath);
                    }
                    assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                }
                break;
                case LoadType.Lua:
                    // Lua, PB and Txt load nothing here; the asset is set to a marker string.
                    assetInfo.asset = "lua";
                    break;
                case LoadType.PB:
                    assetInfo.asset = "pb";
                    break;
                case LoadType.Txt:
                    assetInfo.asset = "txt";
                    break;
                case LoadType.Audio:
                {
                    if (abInfo.GetAsset(assetPath) == null)
                    {
                        yield return abInfo.LoadAsync<AudioClip>(assetPath);
                    }
                    assetInfo.SetAsset(abInfo.GetAsset(assetPath));
                }
                break;
            }

            assetInfo.DecRef();
            Singleton<ResourceProfile>.Instance.EndSample("Asset.LoadAsyn", assetPath);
            // The true flag tells ResourceManager this load went through the coroutine path;
            // LoadSyn passes false.
            Singleton<ResourceManager>.Instance.onLoadAsset(assetInfo, true);
        }

        /// <summary>
        /// Starts one coroutine per asset whose bundle is ready, taking from ress first and then
        /// from lows, and counts 1 per start. It returns once count exceeds num, so up to num + 1
        /// coroutines start; num = 0 still starts one. Unlike LoadSynNum it never forces a bundle
        /// load, so paths whose bundle isn't ready stay queued.
        /// </summary>
        public int LoadAsynNum(int num)
        {
            int count = 0;
            int index = 0;
            while (index < this.ress.Count)
            {
                string key = this.ress[index];
                AssetInfo assetInfo = this.assetInfos[key];
                if (assetInfo.IsAssetBundleReady())
                {
                    this.ress.RemoveAt(index);
                    this.group.StartCoroutine(this.LoadAsyn(assetInfo), false);
                    count++;
                    if (count > num)
                    {
                        return count;
                    }
                }
                else
                {
                    index++;
                }
            }
            index = 0;
            while (index < this.lows.Count)
            {
                string key = this.lows[index];
                AssetInfo assetInfo = this.assetInfos[key];
                if (assetInfo.IsAssetBundleReady())
                {
                    this.lows.RemoveAt(index);
                    this.group.StartCoroutine(this.LoadAsyn(assetInfo), false);
                    count++;
                    if (count > num)
                    {
                        return count;
                    }
                }
                else
                {
                    index++;
                }
            }
            return count;
        }
        /// <summary>
        /// Non-AssetInfo values are ignored. A path is queued when its type can load asynchronously
        /// or it isn't IsLoaded; otherwise it is loaded synchronously inside this call.
        /// </summary>
        public void LoadInfo(IRefInfo info)
		{
            if (info is AssetInfo)
            {
                string path = info.GetPath();
                AssetInfo assetInfo = info as AssetInfo;
                this.assetInfos.Add(path,assetInfo);
                if(Singleton<ResourceManager>.Instance.CanLoadAsync(info.GetLoaderType()) || !info.IsLoaded())
                {
                    if (info.GetPriority() == RefInfoPriority.Low)
                    {
                        this.lows.Add(path);
                    }
                    else
                    {
                        this.ress.Add(path);
                    }
                }
                else
                {
                    this.LoadSyn(assetInfo);
                }
            }
		}
		/// <summary>
		/// Does nothing for unregistered paths. Under the same condition LoadInfo uses for queuing,
		/// it moves a path from lows to the end of ress. There it is taken ahead of low items and
		/// is also seen by LoadSynNum.
		/// </summary>
		public void AdaptInfo(IRefInfo info)
		{
            if (info is AssetInfo)
            {
                string path = info.GetPath();
                if (!this.assetInfos.ContainsKey(path))
                {
                    return;
                }
                if (Singleton<ResourceManager>.Instance.CanLoadAsync(info.GetLoaderType()) || !info.IsLoaded())
                {
                    if (this.lows.Contains(path))
                    {
                        this.lows.Remove(path);
                        this.ress.Add(path);
                    }
                }
            }
		}

        /// <summary>
        /// If the bundle isn't ready it is loaded immediately first, so this call can block on
        /// bundle I/O as well as asset loading.
        /// </summary>
        public void LoadSyn(AssetInfo assetInfo)
        {
            if (!assetInfo.IsAssetBundleReady())
            {
                Singleton<ResourceManager>.Instance.LoadAssetBundleImm(assetInfo.GetAssetBundleName());
            }
            ABInfo abInfo = assetInfo.GetABInfo();
            LoadType type = assetInfo.GetLoaderType();
            string path = assetInfo.GetPath();
            string assetPath = abInfo.GetAssetPath(path);
            Singleton<ResourceProfile>.Instance.BeginSample("Asset.LoadSyn" , assetPath);
            switch (type)
            {
                case LoadType.Unity:
                    SceneManager.LoadScene(Path.GetFileNameWithoutExtension(path), LoadSceneMode.Additive);
                    assetInfo.SetAsset(Path.GetFileNameWithoutExtension(path));
                    break;
                case LoadType.GameObject:
                    {    
                        var go = abInfo.LoadAsset<GameObject>(assetPath);
                        // A missing GameObject only logs a warning; null is still stored as the
                        // asset.
                        if(go == null)
                        {
                            Logger.LogWarning("Loss Asset {0}" , assetPath);
                        }
                        assetInfo.SetAsset(go);
                    }
                    break;
                case LoadType.SpriteAtlas:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<UnityEngine.U2D.SpriteAtlas>(assetPath));
                    }
                    break;
                case LoadType.Sprite:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<Sprite>(assetPath));
                    }
                    break;
                case LoadType.Atlas:
                    {
                        assetInfo.SetAsset(abInfo.ab.LoadAssetWithSubAssets<Sprite>(assetPath));
                    }
                    break;
                case LoadType.Font:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<Font>(assetPath));
                    }
                    break;
                case LoadType.Asset:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<UnityEngine.Object>(assetPath));
                    }
                    break;
                case LoadType.Material:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<Material>(assetPath));
                    }
                    break;
                case LoadType.Bytes:
                    {
                        // Bytes loads through the raw bundle and casts with as, so any
                        // non-TextAsset result is stored as null.
                        assetInfo.SetAsset(abInfo.ab.LoadAsset(assetPath) as TextAsset);
                    }
                    break;
                case LoadType.Lua:
                    assetInfo.asset = "lua";
                    break;
                case LoadType.PB:
                    assetInfo.asset = "pb";
                    break;
                case LoadType.Txt:
                    assetInfo.asset = "txt";
                    break;
                case LoadType.Audio:
                    {
                        assetInfo.SetAsset(abInfo.LoadAsset<AudioClip>(assetPath));
                    }
                    break;
            }

            Singleton<ResourceProfile>.Instance.EndSample("Asset.LoadSyn" , assetPath);
            Singleton<ResourceManager>.Instance.onLoadAsset(assetInfo, false);
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of the path from each queue.
        /// </summary>
        public void DelInfo(IRefInfo info)
		{
            if (info is AssetInfo)
            {
                string path = info.GetPath();
                this.ress.Remove(path);
                this.lows.Remove(path);
                this.assetInfos.Remove(path);
            }
		}

		public void Dispose()
		{
            // The coroutine group is disposed first, then the collections go back to their pools.
            // The fields are nulled, so any later call on this loader throws
            // NullReferenceException.
            this.group.Dispose();
            this.group = null;
            ListPool<string>.Push(ress);
            this.ress = null;
            ListPool<string>.Push(lows);
            this.lows = null;
            DictionaryPool<string, AssetInfo>.Push(this.assetInfos);
            this.assetInfos = null;
		}
    }
}
