/*
 * Schedules, performs and releases asset bundle loads. LoadAssetBundle creates or reuses an ABInfo
 * and adds a reference. A new name is queued in ress with its time in queueTimes, unless a parked
 * bundle in unloads can be reused. LoadSynNum and LoadAsynNum drain up to a given number of queued
 * names per call. They load either directly or through coroutines in group, with loading tracking
 * in-flight requests. Both paths report to ResourceManager.onLoadAsset. DelInfo either unloads a
 * released bundle at once or parks it in unloads, and Update unloads a limited number of parked
 * bundles per call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AlteZo
{
    public class AssetBundleLoader : IAssetLoader
    {
        /// <summary>
        /// Only names whose asynchronous load is still awaited. DelAssetBundle and
        /// LoadAssetBundleImm assert against these.
        /// </summary>
        Dictionary<string,AssetBundleCreateRequest> loading;
        /// <summary>
        /// Queue of names waiting to load, in insertion order. An entry is removed from ress and
        /// queueTimes together.
        /// </summary>
        List<string> ress;
        /// <summary>
        /// Time each queued name was added. LoadAssetBundle also uses it as the membership check,
        /// so a name is queued at most once.
        /// </summary>
        Dictionary<string, DateTime> queueTimes;
        Dictionary<string, ABInfo> abs;
        /// <summary>
        /// Bundles whose ABInfo was released but whose AssetBundle is kept alive. LoadAssetBundle
        /// can reuse them without reading the file again until Update unloads them.
        /// </summary>
        Dictionary<string, UnityEngine.AssetBundle> unloads;
        CoroutineGroup group;
        bool disposed = false;
        public AssetBundleLoader()
        {
            disposed = false;
            loading = DictionaryPool<string, AssetBundleCreateRequest>.Pop(16);
            ress = ListPool<string>.Pop(16);
            queueTimes = DictionaryPool<string, DateTime>.Pop(16);
            abs = DictionaryPool<string, ABInfo>.Pop(16);
            unloads = DictionaryPool< string,AssetBundle>.Pop(16);
            group = new CoroutineGroup();
        }

        public void DelInfo(IRefInfo abInfo)
        {
            if (abInfo is ABInfo)
            {
                string path = abInfo.GetPath();
                // Dispose sets disposed before it disposes each ABInfo while enumerating abs, and
                // then nulls abs. Skipping the removal here keeps abs untouched in that state.
                if (!disposed)
                {
                    abs.Remove(path);
                }
                AssetBundle assetbundle = (abInfo as ABInfo).GetAssetBundle();
                if (assetbundle!=null)
                {
                    ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
                    manifest.GetFileMeta(path);
                    string[] depend = manifest.GetDepend(path);
                    //资源依赖不能卸载 卸载了会导致材质重串 只需要保留最匹层资源的内存
                    if (depend != null)
                    {
                        assetbundle.Unload(true);
                    }
                    else
                    {
                        unloads.Add(path,assetbundle);
                    }
                }
            }
        }

        public void Update()
        {
            int num = AppConst.AssetBundleNum;
            // Keys are copied first because a Dictionary cannot be changed while it is being
            // enumerated. For example, with AssetBundleNum 2 and five parked bundles, one call
            // unloads two and leaves three for later calls.
            List<string> del = ListPool<string>.Pop(num);
            foreach (KeyValuePair<string, AssetBundle> item in unloads)
            {
                del.Add(item.Key);
                if (del.Count >= num)
                {
                    break;
                }
            }
            for (int i = 0; i < del.Count; i++)
            {
                unloads[del[i]].Unload(true);
                unloads.Remove(del[i]);
            }
            ListPool<string>.Push(del);
            del = null;
        }

        internal void DelAssetBundle(string abName)
        {
            // abs[abName] throws if the name was never requested. On the last release the name is
            // also taken out of the queue, so a bundle that was still waiting is never loaded.
            if (abs[abName].DecRef())
            {
                Logger.Assert(!loading.ContainsKey(abName), "can not del assetbundle {0} when loading", abName);
                queueTimes.Remove(abName);
                ress.Remove(abName);
            }
        }

        public void LoadAssetBundle(string abName)
        {
            ABInfo abInfo;
            // Every call adds one reference, including the call that creates the info, so each
            // LoadAssetBundle needs a matching DelAssetBundle.
            if (!abs.TryGetValue(abName,out abInfo))
            {
                abInfo = new ABInfo(abName);
                abs.Add(abName, abInfo);
                // A parked bundle is handed straight to the new info and needs no queue entry.
                if (unloads.ContainsKey(abName))
                {
                    abInfo.ab = unloads[abName];
                    unloads.Remove(abName);
                }
                else  if (!queueTimes.ContainsKey(abName))
                {
                    ress.Add(abName);
                    queueTimes.Add(abName, DateTime.Now);
                }
            }
            abInfo.AddRef();
        }

        public bool IsAssetBundleLoading(string abName)
        {
            return loading.ContainsKey(abName);
        }

        /// <summary>
        /// 加载AssetBundle
        /// </summary>
        public IEnumerator LoadAsyn(string abName)
        {
            Singleton<ResourceProfile>.Instance.BeginSample("AssetBundle.LoadAsyn", abName);
            ABInfo abInfo = abs[abName];
            ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
            ulong offset = manifest.GetOffset(abName);
            uint crc = manifest.GetCrc(abName);
            AssetBundleCreateRequest req;

            if (offset > 0)
            {
                // Passing 0 as the crc skips the CRC check, and offset makes Unity start reading
                // the bundle at that byte position in the file.
                req = AssetBundle.LoadFromFileAsync(Singleton<ResourceManager>.Instance.GetFullPath(abName), 0, offset);
            }
            else
            {
                req = AssetBundle.LoadFromFileAsync(Singleton<ResourceManager>.Instance.GetFullPath(abName));
            }
            loading.Add(abName, req);
            // The extra reference keeps the count above zero for the whole wait, so a caller
            // releasing the bundle meanwhile cannot dispose the info under this coroutine.
            abInfo.AddRef();
            yield return req;
            AssetBundle ab = req.assetBundle;
            abInfo.ab = ab;
            loading.Remove(abName);
            abInfo.DecRef();
            Singleton<ResourceProfile>.Instance.EndSample("AssetBundle.LoadAsyn", abName);
            // On failure the name is queued again and a new download of its file meta is
            // requested. Its manifest entry is also deleted. onLoadAsset is still called with true
            // in both branches.
            if (ab == null)
            {
                ress.Add(abName);
                queueTimes.Add(abName, DateTime.Now);
                if (AppConst.LogLoad)
                {
                    Logger.Info("LoadAssetBundleFailed", abName);
                }
                Singleton<ResourceManager>.Instance.dmanager.ReDownLoad(manifest.GetFileMeta(abName));
                manifest.DelAB(abName);
                Singleton<ResourceManager>.Instance.onLoadAsset(abInfo, true);
            }
            else
            {
                Singleton<ResourceManager>.Instance.onLoadAsset(abInfo, true);
            }
        }

        public void LoadSyn(string abName)
        {
            Singleton<ResourceProfile>.Instance.BeginSample("AssetBundle.LoadSync", abName);
            ABInfo abInfo = abs[abName];
            ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
            // Names that the manifest does not mark as bundles leave ab null. The callback still
            // fires, and ABInfo.Ready then relies on the manifest's load-by-path flag.
            if (manifest.IsAssetBundle(abName))
            {
                ulong offset = manifest.GetOffset(abName);
                uint crc = manifest.GetCrc(abName);
                if (offset > 0)
                {
                    abInfo.ab=AssetBundle.LoadFromFile(Singleton<ResourceManager>.Instance.GetFullPath(abName), 0, offset);
                }
                else
                {
                    abInfo.ab = AssetBundle.LoadFromFile(Singleton<ResourceManager>.Instance.GetFullPath(abName));
                }
            }
            //资源方法继续调用加载方法，必须往后放
            Singleton<ResourceManager>.Instance.onLoadAsset(abInfo,false);
            Singleton<ResourceProfile>.Instance.EndSample("AssetBundle.LoadSync", abName);
        }

        public int LoadSynNum(int num)
        {
            int count = 0;
            // The index advances only when an item is skipped, because RemoveAt shifts the next
            // item into slot i. For example, with ress [a, b, c], num 2 and b not yet loadable, a
            // and c are loaded, 2 is returned and b stays queued. A num of 0 or less still loads
            // the first eligible name and returns 1.
            for (int i = 0; i < ress.Count;)
            {
                string item = ress[i];
                if (!loading.ContainsKey(item) && Singleton<ResourceManager>.Instance.IsLoaded(item))
                {
                    ress.RemoveAt(i);
                    queueTimes.Remove(item);
                    LoadSyn(item);
                    if (++count >= num)
                    {
                        return count;
                    }
                }
                else
                {
                    i++;
                }
            }
            return count;
        }

        public int GetWeight()
        {
            // Queue length, used as this loader's pending workload.
            return ress.Count;
        }

        public int LoadAsynNum(int num)
        {
            int count = 0;
            for (int i = 0; i < ress.Count;)
            {
                string item = ress[i];
                ABInfo abInfo = abs[item];
                // abs[item] assumes every queued name still has an info. LoadAssetBundle and
                // DelAssetBundle add and remove queue entries together with the info's lifetime.
                if (!loading.ContainsKey(item) && abInfo.IsLoaded() && abInfo.CanLoadAsyn())
                {
                    ress.RemoveAt(i);
                    queueTimes.Remove(item);
                    group.StartCoroutine(LoadAsyn(item));
                    if (++count >= num)
                    {
                        return count;
                    }
                }
                else
                {
                    i++;
                }
            }
            return count;
        }

        internal ABInfo GetABInfo(string abName)
        {
            return abs[abName];
        }

        public string[] GetAllAssetBundles()
        {
            // Sorted union of names with a live info and names parked in unloads.
            List<string> paths = ListPool<string>.Pop();
            foreach (KeyValuePair<string, ABInfo> item in abs)
            {
                paths.Add(item.Key);
            }
            foreach (KeyValuePair<string, AssetBundle> item in unloads)
            {
                paths.Add(item.Key);
            }
            paths.Sort();
            string[] rets= paths.ToArray();
            ListPool<string>.Push(paths);
            return rets;
        }

        internal void LoadAssetBundleImm(string abName)
        {
            Logger.Assert(!loading.ContainsKey(abName), "can not loadsync assetbundle {0} when loading async", abName);
            Logger.Assert(abs.ContainsKey(abName), "can not loadsync assetbundle {0} when no asset need", abName);
            // The name leaves the queue before loading so LoadSynNum or LoadAsynNum cannot load it
            // a second time.
            ress.Remove(abName);
            queueTimes.Remove(abName);
            LoadSyn(abName);
        }

        public void LoadInfo(IRefInfo info)
        {
        }

        public void AdaptInfo(IRefInfo info)
        {
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
            // Infos are disposed first, while disposed is already true, then coroutines are
            // stopped. Bundles produced by still-pending requests and all parked bundles are then
            // unloaded, and finally the pooled collections are returned.
            foreach (KeyValuePair<string, ABInfo> item in abs)
            {
                item.Value.Dispose();
            }
            DictionaryPool<string, ABInfo>.Push(abs);
            abs = null;

            group.Dispose();
            group = null;

            foreach (KeyValuePair<string, AssetBundleCreateRequest> item in loading)
            {
                var ab = item.Value.assetBundle;
                if (ab!=null)
                {
                    ab.Unload(true);
                }
            }
            DictionaryPool<string, AssetBundleCreateRequest>.Push(loading);
            loading = null;
            DictionaryPool<string, DateTime>.Push(queueTimes);
            queueTimes = null;
            foreach (KeyValuePair<string, AssetBundle> item in unloads)
            {
                var ab = item.Value;
                ab.Unload(true);
            }
            DictionaryPool<string, AssetBundle>.Push(unloads);
            unloads = null;
            ListPool<string>.Push(ress);
            ress = null;
        }
    }
}
