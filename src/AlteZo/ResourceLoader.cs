/*
 * Loads resources from Unity's Resources folders for the resource manager and fills ResourceInfo
 * objects. LoadInfo registers each info by path. Types the manager can load asynchronously are
 * queued, and the rest are loaded at once by LoadSyn. The manager drains the queue with LoadSynNum
 * or LoadAsynNum, which weigh a synchronous load at 3 units and an async start at 1, and GetWeight
 * reports the pending cost. Both paths end by removing the registry entry, storing the asset with
 * SetAsset and raising onLoadAsset, with true for coroutine loads and false for synchronous ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.CompilerServices;
using AlteZo.PB;
using AlteZo.PB.Property;
using LoadType = AlteZo.LoadType;

namespace AlteZo
{
    class ResourceLoader : IAssetLoader
    {
        //准备待加载资源
        List<string> ress;
        //准备待加载的资源列表
        Dictionary<string, ResourceInfo> resourceInfos;
        //正在加载的资源
        Dictionary<string, AsyncOperation> loading;
        
        /// <summary>
        /// The collections come from shared pools; Dispose returns the two dictionaries.
        /// </summary>
        public ResourceLoader()
        {
            ress = ListPool<string>.Pop(16);
            resourceInfos = DictionaryPool<string, ResourceInfo>.Pop(16);
            loading= DictionaryPool<string, AsyncOperation>.Pop(4);
        }
        
        /// <summary>
        /// Coroutine body started by LoadAsynNum. The path must still be registered, or the
        /// dictionary lookup throws KeyNotFoundException.
        /// </summary>
        public IEnumerator LoadAsyn(string path)
        {
            ResourceInfo info = resourceInfos[path];
            LoadType loadType = info.loadType;
            // Holds a reference for the length of the load; DecRef releases it after the asset is
            // set.
            info.AddRef();
            string filePath = Utility.GetPathNoExt(path);
            // Types without an async path get their marker string and finish in the same step,
            // without yielding.
            if (!ResourceManager.Instance.CanLoadAsync(loadType))
            {
                switch (loadType)
                {
                    case LoadType.Txt:
                        info.SetAsset("txt");
                        break;
                    case LoadType.PB:
                        info.SetAsset("pb");
                        break;
                    case LoadType.Lua:
                        info.SetAsset("lua");
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (loadType == LoadType.Unity)
                {
                    string sceneName = Path.GetFileName(filePath);
                    // Scenes load additively by file name. The path sits in loading while the
                    // operation runs, and the scene name becomes the stored asset.
                    var req = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    loading.Add(path, req);
                    yield return req;
                    loading.Remove(path);
                    info.SetAsset(sceneName);
                }
                else { 
                    object asset = null;
                    if (info.loadType == LoadType.Atlas)
                    {
                        // Resources.LoadAll has no async form, so atlas sprites load synchronously
                        // inside the coroutine without yielding.
                        asset = Resources.LoadAll<Sprite>(filePath);
                    }
                    else
                    {
                        ResourceRequest req = null;
                        switch (loadType)
                        {
                            case LoadType.GameObject:
                                req = Resources.LoadAsync<GameObject>(filePath);
                                break;
                            case LoadType.Sprite:
                                req = Resources.LoadAsync<Sprite>(filePath);
                                break;
                            case LoadType.SpriteAtlas:
                                req = Resources.LoadAsync<UnityEngine.U2D.SpriteAtlas>(filePath);
                                break;
                            case LoadType.Material:
                                req = Resources.LoadAsync<Material>(filePath);
                                break;
                            case LoadType.Font:
                                req = Resources.LoadAsync<Font>(filePath);
                                break;
                            case LoadType.Asset:
                                req = Resources.LoadAsync<UnityEngine.Object>(filePath);
                                break;
                            case LoadType.Bytes:
                                req = Resources.LoadAsync<TextAsset>(filePath);
                                break;
                            case LoadType.Audio:
                                req = Resources.LoadAsync<AudioClip>(filePath);
                                break;
                            default:
                                req = null;
                                break;
                        }
                        // loading.Add throws if the same path is already in flight; the entry is
                        // removed once the request completes.
                        loading.Add(path, req);
                        yield return req;
                        loading.Remove(path);
                        asset = req.asset;
                    }
                    info.SetAsset(asset);
                }
            }
            // Releasing the reference, removing the registry entry and then notifying with true
            // ends the async path. By that point SetAsset has already built any sprite table.
            info.DecRef();
            resourceInfos.Remove(path);
            ResourceManager.Instance.onLoadAsset.Invoke(info, true);
        }

        public void LoadInfo(IRefInfo resourceInfo)
        {
            // Only ResourceInfo instances are handled, and other IRefInfo kinds are ignored. A
            // path that is already registered makes Dictionary.Add throw, so each path loads once
            // until it completes or DelInfo removes it.
            if(resourceInfo is ResourceInfo info)
            {
                var path = resourceInfo.GetPath();
                resourceInfos.Add(path, info);
                if (ResourceManager.Instance.CanLoadAsync(resourceInfo.GetLoaderType()))
                {
                    ress.Add(path);
                }
                else
                {
                    LoadSyn(path);
                }
            }
        }

        public void AdaptInfo(IRefInfo info)
        {
           
        }

        /// <summary>
        /// Blocking counterpart of LoadAsyn with the same type-to-load mapping, plus the Txt, PB
        /// and Lua markers. Unlike LoadAsyn it leaves the reference count alone.
        /// </summary>
        public void LoadSyn(string path)
        {
            ResourceInfo info = resourceInfos[path];
            LoadType loadType = info.loadType;
            string filePath = Utility.GetPathNoExt(path);
            object asset = null;

            if (loadType == LoadType.Atlas)
            {
                asset = Resources.LoadAll<Sprite>(filePath);
            }
            else
            {
                switch (loadType)
                {
                    case LoadType.Unity:
                        {
                            // Additive LoadScene does not finish at return; the scene becomes
                            // available on the following frame.
                            SceneManager.LoadScene(Path.GetFileName(filePath), LoadSceneMode.Additive);
                            asset = Path.GetFileName(filePath);
                        }
                        break;
                    case LoadType.GameObject:
                        {
                            asset = Resources.Load<GameObject>(filePath);
                        }
                        break;
                    case LoadType.Sprite:
                        {
                            asset = Resources.Load<Sprite>(filePath);
                        }
                        break;
                    case LoadType.SpriteAtlas:
                        {
                            asset = Resources.Load<UnityEngine.U2D.SpriteAtlas>(filePath);
                        }
                        break;
                    case LoadType.Material:
                        {
                            asset = Resources.Load<Material>(filePath);
                        }
                        break;
                    case LoadType.Font:
                        {
                            asset = Resources.Load<Font>(filePath);
                        }
                        break;
                    case LoadType.Asset:
                        {
                            asset = Resources.Load<UnityEngine.Object>(filePath);
                        }
                        break;
                    case LoadType.Bytes:
                        {
                            asset = Resources.Load<TextAsset>(filePath);
                            break;
                        }
                    case LoadType.Audio:
                        {
                            asset = Resources.Load<AudioClip>(filePath);
                        }
                        break;
                    case LoadType.Txt:
                        asset = "txt";
                        break;
                    case LoadType.PB:
                        asset = "pb";
                        break;
                    case LoadType.Lua:
                        asset = "lua";
                        break;
                    default:
                        asset = null;
                        break;
                }
            }
            // The registry entry is removed before the asset is stored, and the listener is then
            // told with false that the load was synchronous.
            resourceInfos.Remove(path);
            info.SetAsset(asset);
            ResourceManager.Instance.onLoadAsset.Invoke(info, false);
        }

        /// <summary>
        /// Returns the two pooled dictionaries and nulls them, so the loader cannot take new infos
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            DictionaryPool<string, AsyncOperation>.Push(loading);
            loading = null;
            DictionaryPool<string, ResourceInfo>.Push(resourceInfos);
            resourceInfos = null;
        }

        /// <summary>
        /// Each synchronous load costs 3 units, and the loop stops once the total exceeds num. With
        /// num = 5 it loads two paths (3, then 6 &gt; 5) and returns 6. An empty queue returns 0.
        /// </summary>
        public int LoadSynNum(int num) { 
            int count = 0;
            while (ress.Count > 0)
            {
                var path = ress[0];
                ress.RemoveAt(0);
                LoadSyn(path);
                count += 3;
                if(count> num)
                {
                    break;
                }
            }
            return count;
        }
        /// <summary>
        /// Pending cost at the same 3 units per queued path that LoadSynNum charges.
        /// </summary>
        public int GetWeight() {
            return ress.Count * 3;
        }
        /// <summary>
        /// Each coroutine start costs 1 unit, and the loop stops only after the count exceeds num.
        /// With num = 2 it starts three loads and returns 3.
        /// </summary>
        public int LoadAsynNum(int num) {
            int count = 0;
            // RemoveAt shifts the list down, so i stays 0 and the loop always takes the front
            // path.
            for (int i = 0; i < ress.Count;)
            {
                var path = ress[i];
                ress.RemoveAt(i);
                CoroutineManager.Instance.StartCoroutineRequestInternal(LoadAsyn(path), false);
                count += 1;
                if(count> num)
                {
                    break;
                }
            }
            return count;
        }

        /// <summary>
        /// Drops the path from the queue and the registry so it will not be loaded; List.Remove
        /// removes only the first match.
        /// </summary>
        public void DelInfo(IRefInfo info)
        {
            if(info is ResourceInfo res)
            {
                var path = info.GetPath();
                ress.Remove(path);
                resourceInfos.Remove(path);
            }
        }
    }
}
