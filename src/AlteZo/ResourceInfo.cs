/*
 * Holds one reference-counted resource for the resource manager: its path, load type, loaded asset
 * and, for atlas types, a table from lowercase sprite name to sprite. A loader stores the loaded
 * object through SetAsset, which builds that table, and callers then get objects through
 * GetObject, which clones prefabs, picks atlas sprites or returns the raw asset. AddRef and DecRef
 * track users, and DecRef reports every change to the manager. When the count falls to zero the
 * info disposes itself, unloads any non-GameObject Unity asset and raises the manager's onDelInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using LoadType = AlteZo.LoadType;
using System.Runtime.CompilerServices;

namespace AlteZo
{
    public class ResourceInfo :IRefInfo
    {
        /// <summary>
        /// Count of current holders; DecRef disposes the info when it reaches 0.
        /// </summary>
        public int refn;
        public string path;
        public LoadType loadType;
        public object asset;
        /// <summary>
        /// Filled only for SpriteAtlas and Atlas load types, keyed by lowercase sprite name.
        /// </summary>
        public Dictionary<string, Sprite> sprites;
        RefInfoPriority priority;
        /// <summary>
        /// Set by the first Dispose; a second run trips the assert.
        /// </summary>
        bool disposed;

        public ResourceInfo(string path, LoadType loadType, RefInfoPriority priority)
        {
            refn = 0;
            this.path = path;
            this.loadType = loadType;
            this.priority = priority;
            this.disposed = false;
        }

        public bool IsAtlas()
        {
            return loadType == LoadType.SpriteAtlas || loadType == LoadType.Atlas;
        }

        public int GetRefn()
        {
            return refn;
        }

        public void AddRef()
        {
            refn++;
        }

        /// <summary>
        /// The manager is told about every decrement before the zero check; returns true only when
        /// this call reached zero and disposed the info.
        /// </summary>
        public bool DecRef()
        {
            --refn;
            ResourceManager.Instance.DescRefInfo(this);
            if (refn == 0)
            {
                Dispose();
                return true;
            }
            return false;
        }

        public string GetPath()
        {
            return path;
        }

        internal Sprite GetSprite(string name)
        {
            // The key is the file name without extension, so "ui/icon.png" looks up "icon"; if the
            // key is absent, the dictionary indexer throws KeyNotFoundException.
            string key = System.IO.Path.GetFileNameWithoutExtension(name);
            Logger.Assert(sprites.ContainsKey(key), "spriteatlas {0} not found sprite name {1}", path, key);
            return sprites[key];
        }

        internal void SetAsset(object asset)
        {
            if (loadType == LoadType.SpriteAtlas)
            {
                UnityEngine.U2D.SpriteAtlas atlas = asset as UnityEngine.U2D.SpriteAtlas;
                Logger.Assert(atlas != null, "SpriteAtlas {0} not found", path);
                Sprite[] array = new Sprite[atlas.spriteCount];
                atlas.GetSprites(array);
                sprites = new Dictionary<string, Sprite>();
                foreach (var item in array)
                {
                    var name = item.name;
                    // Sprites from SpriteAtlas.GetSprites are clones whose names end in "(Clone)";
                    // the last seven characters are cut and the rest lowercased, so "Icon(Clone)"
                    // becomes "icon". Two sprites with the same resulting name make Dictionary.Add
                    // throw.
                    sprites.Add(name.Substring(0, name.Length - "(clone)".Length).ToLower(), item);
                }
            }
            else if (loadType == LoadType.Atlas)
            {
                // Atlas assets arrive as the Sprite array from Resources.LoadAll and are keyed by
                // their lowercased names without trimming.
                Sprite[] array = asset as Sprite[];
                sprites = new Dictionary<string, Sprite>();
                foreach (var item in array)
                {
                    var name = item.name;
                    sprites.Add(name.ToLower(), item);
                }
            }
            // The asset is stored for every type, including the marker strings and scene names
            // that loaders pass in.
            this.asset = asset;
        }

        public object GetObject(string name, LoadType loadType)
        {
            switch (loadType)
            {
                case LoadType.GameObject:
                    {
                        if (asset == null)
                        {
                            Logger.LogError("Can not LoadFromAsset {0}", name);
                            return null;
                        }
                        GameObject goSource = asset as GameObject;
                        // Each request clones the prefab under the manager's hidden parent without
                        // keeping world position and leaves the clone inactive. It is then renamed
                        // to the source name, dropping the "(Clone)" suffix Unity adds.
                        GameObject go = GameObject.Instantiate(goSource, ResourceManager.Instance.GetHidden(), false);
                        if (go.activeSelf)
                        {
                            go.SetActive(false);
                        }
                        go.name= goSource.name;
                        return go;
                    }

                case LoadType.Sprite:
                    {
                        // An atlas info serves single sprites by name; any other info returns its
                        // stored sprite and ignores the name.
                        if (IsAtlas())
                        {
                            return GetSprite(name);
                        }
                        return asset;
                    }

                case LoadType.Unity:
                case LoadType.Font:
                case LoadType.Asset:
                case LoadType.Material:
                case LoadType.Audio:
                    return asset;
                case LoadType.Bytes:
                    return (asset as TextAsset).bytes;
                // Script and data types hold no Unity object, so only their marker string comes
                // back.
                case LoadType.Lua:
                    return "lua";
                case LoadType.Txt:
                    return "txt";
                case LoadType.PB:
                    return "pb";
                default:
                    break;
            }
            return null;
        }

        public bool Ready()
        {
            // Types the manager cannot load asynchronously count as ready even with no asset.
            return asset != null || !ResourceManager.Instance.CanLoadAsync(loadType);
        }

        public LoadType GetLoaderType()
        {
            return loadType;
        }

        public bool IsLoaded()
        {
            return true;
        }
        
        public bool CanLoadAsync()
        {
            return ResourceManager.Instance.CanLoadAsync(loadType);
        }

        public override string ToString()
        {
            return string.Format("ResourceInfo[{0}]{1}", path, refn);
        }

        public void Dispose()
        {
            Logger.Assert(!disposed, "can not dispose {0} twice", path);
            if (AppConst.LogLoad)
            {
                Logger.Log("ResourceInfo [{0}] Dispose", this.path);
            }
            disposed = true;
            // After an explicit Dispose the finalizer is suppressed, so it cannot run Dispose a
            // second time.
            System.GC.SuppressFinalize(this);
            if (asset != null)
            {
                // Resources.UnloadAsset does not accept GameObjects, so a prefab is released only
                // by dropping the reference.
                if (asset is Object && !(asset is GameObject))
                {
                    Resources.UnloadAsset(asset as Object);
                }
                asset = null;
            }
            ResourceManager.Instance.onDelInfo.Invoke(this);
        }

        public RefInfoPriority GetPriority()
        {
            return priority;
        }

        ~ResourceInfo()
        {
            Dispose();
        }
    }
}
