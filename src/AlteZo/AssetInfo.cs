/*
 * Represents one requested asset by path. It holds a reference count, a load type and the loaded
 * object. The constructor first asks ResourceManager.GetFromPrior for the asset. Failing that, for
 * load types that can load asynchronously, it requests the asset's bundle and each dependency, and
 * each request adds a bundle reference. IsLoaded, IsAssetBundleLoading and IsAssetBundleReady
 * check that bundle and its dependencies. SetAsset stores the result, building a sprite lookup for
 * atlas types and optionally rebinding shaders. GetObject turns the stored asset into what a
 * caller asked for, and Dispose at zero references releases the same bundle references the
 * constructor took.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace AlteZo
{
    public class AssetInfo : IRefInfo
    {
        /// <summary>
        /// 引用计数
        /// </summary>
        public int refn;
        /// <summary>
        /// 路径
        /// </summary>
        public string path;
        /// <summary>
        /// 资源内容
        /// </summary>
        public object asset;
        /// <summary>
        /// 加载标签
        /// </summary>
        LoadType loadType;
        /// <summary>
        /// 用于直接取sprite资源
        /// </summary>
        public Dictionary<string,Sprite> sprites;
        /// <summary>
        /// 加载路径
        /// </summary>
        public ABInfo abInfo;
        RefInfoPriority priority;
        bool disposed;
        public AssetInfo(string path, LoadType loadType, RefInfoPriority priority) {
            if (AppConst.LogLoad)
            {
                Logger.Log("AssetInfo [{0}] Create", path);
            }
			refn = 0;
			this.path = path;
            this.loadType = loadType;
            this.priority = priority;
            // A prior hit keeps the asset directly and skips every bundle request, and Dispose
            // checks the same condition so nothing is released either.
            asset = Singleton<ResourceManager>.Instance.GetFromPrior(path);
            if (asset!=null)
            {
                return;
            }
            // Load types that cannot load asynchronously take no bundle references here.
            if (!Singleton<ResourceManager>.Instance.CanLoadAsync(loadType))
            {
                return;
            }
            ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
            string abName = manifest.GetSlotByPath(path).GetABNameByPath(path);
            Singleton<ResourceManager>.Instance.LoadAssetBundle(abName);
            // Dependencies get their own reference because Dispose releases the bundle and each
            // dependency separately.
            string[] depend = manifest.GetDepend(abName);
            if (depend != null)
            {
                foreach (string item in depend)
                {
                    Singleton<ResourceManager>.Instance.LoadAssetBundle(item);
                }
            }
        }

        public bool IsAtlas()
        {
            return loadType==LoadType.SpriteAtlas|| loadType == LoadType.Atlas;
        }

        public int GetRefn()
        {
            return refn;
        }

        public void AddRef() {
			refn ++;
        }

        public bool DecRef()
        {
            refn--;
            // ResourceManager is told about every decrement, not only the last one.
            Singleton<ResourceManager>.Instance.DescRefInfo(this);
            if (refn == 0)
            {
                Dispose();
                return true;
            }
            return false;
		}

        public string GetPath() {
			return path;
		}

        internal Sprite GetSprite(string name) {
            // The key is the file name without extension and is not lowercased here, while
            // SetAsset stores lowercased names. For example, "ui/hero.png" looks up "hero". A
            // missing key makes the Dictionary indexer throw KeyNotFoundException.
            return sprites[Path.GetFileNameWithoutExtension(name)];
        }

        public LoadType GetLoaderType()
        {
            return loadType;
        }

        internal void SetAsset(object asset)
        {
            if (loadType == LoadType.SpriteAtlas)
            {
                SpriteAtlas atlas = asset as SpriteAtlas;
                Sprite[] sps = new Sprite[atlas.spriteCount];
                atlas.GetSprites(sps);
                sprites = DictionaryPool<string, Sprite>.Pop();
                foreach (Sprite item in sps)
                {
                    string name = item.name;
                    // Drops the last seven characters, the length of "(clone)", then lowercases;
                    // for example "Hero(Clone)" is stored as "hero". A repeated name makes Add
                    // throw.
                    sprites.Add(name.Substring(0, name.Length - "(clone)".Length).ToLower(), item);
                }
            }
            else if (loadType == LoadType.Atlas)
            {
                Sprite[] sps = asset as Sprite[];
                sprites = DictionaryPool<string, Sprite>.Pop();
                foreach (Sprite item in sps)
                {
                    string name = item.name;
                    sprites.Add(name.ToLower(), item);
                }
            }
            if (AppConst.FixShader)
            {
                asset = ReplaceShaders(asset);
            }
            this.asset = asset;
        }

        /// <summary>
        /// For a GameObject, the renderers, particle renderers, trail renderers, UI graphics and
        /// TMP texts of all children, inactive ones included, have their materials passed through
        /// this method. A Material keeps its object but gets the shader found under its current
        /// shader's name. A Shader is replaced by the one found under its name. Materials change in
        /// place, which is why some calls ignore the return value.
        /// </summary>
        private static object ReplaceShaders(object asset)
        {
            if (asset is GameObject)
            {
                Renderer[] renders = (asset as GameObject).GetComponentsInChildren<Renderer>(true);
                for (int i = 0; i < renders.Length; i++)
                {
                    Material[] sharedMaterials = renders[i].sharedMaterials;
                    Material[] newSharedMaterials = new Material[sharedMaterials.Length];
                    for (int j = 0; j < sharedMaterials.Length; j++)
                    {
                        newSharedMaterials[j] = ReplaceShaders(sharedMaterials[j]) as Material;
                    }
                    renders[i].sharedMaterials = newSharedMaterials;
                }
                ParticleSystemRenderer[] psrs = (asset as GameObject).GetComponentsInChildren<ParticleSystemRenderer>(true);
                for (int i = 0; i < psrs.Length; i++)
                {
                    ReplaceShaders(psrs[i].sharedMaterial);
                    ReplaceShaders(psrs[i].trailMaterial);
                }
                TrailRenderer[] trs = (asset as GameObject).GetComponentsInChildren<TrailRenderer>(true);
                for (int i = 0; i < trs.Length; i++)
                {
                    Material[] sharedMaterials = trs[i].sharedMaterials;
                    Material[] newSharedMaterials = new Material[sharedMaterials.Length];
                    for (int j = 0; j < sharedMaterials.Length; j++)
                    {
                        newSharedMaterials[j] = ReplaceShaders(sharedMaterials[j]) as Material;
                    }
                    trs[i].sharedMaterials = newSharedMaterials;
                }
                Image[] imgs = (asset as GameObject).GetComponentsInChildren<Image>(true);
                foreach (Image item in imgs)
                {
                    ReplaceShaders(item.material);
                }
                RawImage[] rimg = (asset as GameObject).GetComponentsInChildren<RawImage>(true);
                foreach (var item in rimg)
                {
                    ReplaceShaders(item.material);
                }
                Text[] texts = (asset as GameObject).GetComponentsInChildren<Text>(true);
                foreach (Text item in texts)
                {
                    ReplaceShaders(item.material);
                }
                TMP_Text[] tmpTexts = (asset as GameObject).GetComponentsInChildren<TMP_Text>(true);
                for (int i = 0; i < tmpTexts.Length; i++)
                {
                    Material[] sharedMaterials = tmpTexts[i].fontSharedMaterials;
                    Material[] newSharedMaterials = new Material[sharedMaterials.Length];
                    for (int j = 0; j < sharedMaterials.Length; j++)
                    {
                        newSharedMaterials[j] = ReplaceShaders(sharedMaterials[j]) as Material;
                    }
                    tmpTexts[i].fontSharedMaterials = newSharedMaterials;
                    Material sharedMaterial = tmpTexts[i].fontSharedMaterial;
                    tmpTexts[i].fontSharedMaterial = ReplaceShaders(sharedMaterial)as Material;
                }
            }
            else if (asset is Material)
            {
                (asset as Material).shader = Shader.Find( ((asset as Material).shader).name );
            }else if (asset is Shader)
            {
                asset = Shader.Find((asset as Shader).name);
            }
            return asset;
        }

        public bool IsLoaded()
        {
            string abName = GetAssetBundleName();
   
            // For load types that cannot load asynchronously only the bundle name itself is
            // checked; otherwise the bundle and every dependency must be loaded.
            if (!CanLoadAsync())
            {
                return Singleton<ResourceManager>.Instance.IsLoaded(abName);
            }
            ABInfo tmpAB = Singleton<ResourceManager>.Instance.assetBundleLoader.GetABInfo(abName);

            if (!Singleton<ResourceManager>.Instance.IsLoaded(abName))
            {
                return false;
            }
            string[] depend = Singleton<ResourceManager>.Instance.manifest.GetDepend(abName);
            if (depend != null)
            {
                foreach (string item in depend)
                {
                    if (!Singleton<ResourceManager>.Instance.IsLoaded(item))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        internal bool IsAssetBundleLoading()
        {
            string abName = GetAssetBundleName();
            ABInfo abInfo = Singleton<ResourceManager>.Instance.assetBundleLoader.GetABInfo(abName);
            if (Singleton<ResourceManager>.Instance.assetBundleLoader.IsAssetBundleLoading(abName))
            {
                return true;
            }
            string[] depend = Singleton<ResourceManager>.Instance.manifest.GetDepend(abName);
            if (depend != null)
            {
                foreach (string item in depend)
                {
                    if (Singleton<ResourceManager>.Instance.assetBundleLoader.IsAssetBundleLoading(item))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        internal bool IsAssetBundleReady()
        {
            string abName = GetAssetBundleName();
            ABInfo abInfo = Singleton<ResourceManager>.Instance.assetBundleLoader.GetABInfo(abName);
            // GetABInfo reads the loader's dictionary by name and throws if the bundle was never
            // requested.
            if (!GetABInfo().Ready())
            {
                return false;
            }
            string[] depend = Singleton<ResourceManager>.Instance.manifest.GetDepend(abName);
            if (depend != null)
            {
                foreach (string item in depend)
                {
                    ABInfo info = Singleton<ResourceManager>.Instance.assetBundleLoader.GetABInfo(item);
                    if (!info.Ready())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public object GetObject(string name, LoadType loadType)
        {
            switch (loadType)
            {
                case LoadType.GameObject:
                    if (asset == null)
                    {
                        Logger.LogError("Can not LoadFromAsset {0}", name);
                        return null;
                    }
                    GameObject obj = asset as GameObject;
                    // The copy is parented under ResourceManager's hidden transform and
                    // deactivated. Its name is then reset to the source name, replacing the
                    // "(Clone)" suffix that Instantiate adds.
                    GameObject go = UnityEngine.Object.Instantiate(obj, Singleton<ResourceManager>.Instance.GetHidden(), false);
                    if (go.activeSelf) go.SetActive(false);
                    go.name=obj.name;
                    return go;
                case LoadType.Bytes:
                    return (asset as UnityEngine.TextAsset).bytes;
                case LoadType.Lua:
                    // These three types return a fixed marker string instead of file contents.
                    return "lua";
                case LoadType.Txt:
                    return "txt";
                case LoadType.PB:
                    return "pb";
                case LoadType.Sprite:
                    // Atlas types look the sprite up by name in the table built by SetAsset; other
                    // types return the stored asset itself.
                    if (IsAtlas())
                    {
                        return GetSprite(name);
                    }
                    else
                    {
                        return asset;
                    }
                case LoadType.Unity:
                case LoadType.Font:
                case LoadType.Asset:
                case LoadType.Material:
                case LoadType.Audio:
                    return asset;
            }
            // Load types not listed return null.
            return null;
        }

        internal ABInfo GetABInfo()
        {
            string abName = GetAssetBundleName();
            return Singleton<ResourceManager>.Instance.assetBundleLoader.GetABInfo(abName);
        }

        internal string GetAssetBundleName()
        {
            IManifestSlot slotInfo = Singleton<ResourceManager>.Instance.manifest.GetSlotByPath(path);
            return slotInfo.GetABNameByPath(path);
        }

        /// <summary>
        /// Ready when the asset is already stored, or when the type cannot load asynchronously and
        /// IsLoaded reports its bundle loaded.
        /// </summary>
        public bool Ready()
        {
            if (asset != null)
            {
                return true;
            }
            if (!Singleton<ResourceManager>.Instance.CanLoadAsync(loadType))
            {
                if (IsLoaded())
                {
                    return true;
                }
            }
            return false;
        }

        public override string ToString()
        {
            return string.Format("AssetInfo[{0}]{1}",path, refn);
        }

        public void Dispose()
        {
            Logger.Assert(!disposed, "can not dispose {0} twice",path);
            if (AppConst.LogLoad)
            {
                Logger.Log("AssetInfo [{0}] Dispose", path);
            }
            disposed = true;
            // Suppressing finalization stops the finalizer from calling Dispose again after an
            // explicit call.
            GC.SuppressFinalize(this);
            if (asset != null)
            {
                asset = null;
            }
            Singleton<ResourceManager>.Instance.onDelInfo.Invoke(this);
            // Mirrors the constructor, so bundle references are released only in the case where
            // they were taken.
            if (Singleton<ResourceManager>.Instance.GetFromPrior(path) != null)
            {
                return;
            }
            if (!Singleton<ResourceManager>.Instance.CanLoadAsync(loadType))
            {
                return;
            }
            ResourceManifest manifest = Singleton<ResourceManager>.Instance.manifest;
            string abName = GetAssetBundleName();
            Singleton<ResourceManager>.Instance.DelAssetBundle(abName);
            string[] depend = manifest.GetDepend(abName);
            if (depend != null)
            {
                foreach (string item in depend)
                {
                    Singleton<ResourceManager>.Instance.DelAssetBundle(item);
                }
            }
        }

        public bool CanLoadAsync()
        {
            return Singleton<ResourceManager>.Instance.CanLoadAsync(loadType);
        }

        public RefInfoPriority GetPriority()
        {
            return priority;
        }

        /// <summary>
        /// Runs Dispose only for instances that were never disposed explicitly.
        /// </summary>
        ~AssetInfo() { Dispose(); }
    }
}
