/*
 * Resolves asset names to loaded Unity objects from asset bundles, project files, Resources,
 * remote URLs or an optional prior bundle fetched over HTTP at startup. A request from
 * AsyncLoadAsset creates or reuses one IRefInfo per path and queues an AssetBack callback under
 * that path. It also triggers downloads of missing bundles and their dependencies through
 * DLoadingManager. Each Update first budgets synchronous and asynchronous work across the four
 * asset loaders, then ticks the registered Loader objects and, about once a second, recomputes
 * download speed and saves the manifests. Finished loads and downloads come back through
 * OnAssetLoad and OnDownFinish into HandleBacks, which drains the queued callbacks for that path.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;
using UnityEngine.U2D;
using XLua;
using XLua.LuaDLL;

namespace AlteZo
{
	[XLua.LuaCallCSharp(XLua.GenFlag.No)]
	public class ResourceManager : Singleton<ResourceManager>, System.IDisposable
	{
        /// <summary>
        /// Maps an asset path to the head of a singly linked list of pending callbacks. AddBack
        /// appends at the tail and HandleBacks consumes from the head, so callbacks for one path
        /// fire in request order.
        /// </summary>
        public Dictionary<string, AssetBack> backs = DictionaryPool<string, AssetBack>.Pop(128);
        public ResourceManifest manifest;
        public ResourceManifest priorManifest;
        public RemoteManifest remotemanifest;
        /// <summary>
        /// Set of long bundle names shipped in the streaming assets folder, read from the
        /// streamlist file. The same dictionary instance is handed to DLoadingManager, and bundles
        /// listed here are dropped from download lists.
        /// </summary>
        private Dictionary<string, bool> streamAssets;
        /// <summary>
        /// Lowercased lookup name to object from the prior bundle. It stays null when prior loading
        /// is disabled, and every lookup checks for that first.
        /// </summary>
        private Dictionary<string, object> priorAssets;
        private Dictionary<string, string> priorUserFiles;

        public DLoadingManager dmanager;

        public delegate void OnLoadResource(ResHandle handle);
        public delegate void OnDelInfo(IRefInfo info);
        public delegate void OnLoadAsset(IRefInfo info,bool async);
        public delegate void OnReady();

        public OnLoadResource onLoadResource;
        public OnLoadResource onLoadedResource;
        public OnDelInfo onDelInfo;
        /// <summary>
        /// Single callback slot set by OnDescRefInfo and invoked by DescRefInfo; assigning it
        /// replaces any previous callback rather than chaining.
        /// </summary>
        public System.Action<IRefInfo> _OnDescRefInfo;

        public OnReady onReady;
        /// <summary>
        /// Loaders are updated each frame in list order; SetLast moves one to the end so it updates
        /// after the others.
        /// </summary>
        public List<Loader> loaders = ListPool<Loader>.Pop(16); //绑定加载器

        /// <summary>
        /// One reference-counted info per asset path, or per URL for remote names. LoadInfo reuses
        /// an existing entry so repeated requests share one load, and DelInfo removes it.
        /// </summary>
        private Dictionary<string, IRefInfo> infos = DictionaryPool<string, IRefInfo>.Pop(128);
        private Dictionary<string, bool> caches = DictionaryPool<string, bool>.Pop(4);

        /// <summary>
        /// Accumulates the sizes of local bundles finished since the last speed sample. Update
        /// turns it and usedTime (milliseconds of delta time) into downSpeed and then resets both.
        /// </summary>
        private long downSize = 0;
        private float usedTime = 0;
        private double downSpeed = 0;

        private Transform hidden;

        /// <summary>
        /// Filled by CalculateSize from the manifest once the download manager is ready, for
        /// progress reporting.
        /// </summary>
        public uint totalSize;
        public uint finishedSize;

        public ResourceManager() : base()
        {
            // Inactive objects can be parented under a scene object named Hidden; if there is
            // none, GetHidden returns null.
            GameObject gobj = GameObject.Find("Hidden");
            if (gobj != null)
                hidden = gobj.transform;

            group = new CoroutineGroup();
            streamAssets = DictionaryPool<string, bool>.Pop(2048);
            // Loaded from local storage so that previously downloaded remote files already count
            // as loaded.
            remotemanifest = RemoteManifest.LoadLocal();
            onLoadResource = LogLoadResource;
            onLoadedResource = LogLoadedResource;
            onLoadAsset += OnAssetLoad;
            assetBundleLoader = new AssetBundleLoader();
            // The order matters: AllocLoad spends the synchronous budget and the asynchronous
            // slots by walking this array front to back, so the bundle loader is served first.
            assetLoaders = new IAssetLoader[]
            {
                assetBundleLoader,
                new AssetLoader(),
                new ResourceLoader(),
                new RemoteLoader(),
            };
            mainLoad = 0;
            priority = RefInfoPriority.Normal;
            onDelInfo += DelInfo;
            // Runs before the manifest is loaded and, when enabled, blocks on a network request of
            // up to 500 ms.
            LoadPrior();

            // In Resources mode the manifest comes from an index. Otherwise LoadManifestFromLocal
            // also fills streamAssets, which has to happen before DLoadingManager is created with
            // that dictionary.
            if (AppConst.UseResources)
                manifest = ResourceManifest.LoadFromIndex();
            else
                LoadManifestFromLocal();
            // With no manifest, the version manager is given build version 0.
            if (manifest == null)
                Singleton<VersionManager>.Instance.SetLocalBuildVersion(0);
            else
                Singleton<VersionManager>.Instance.SetLocalBuildVersion(manifest.GetBuildVersion());
            dmanager = new DLoadingManager(streamAssets);
            // onfinish fires for each finished file, while onready fires with the server manifest
            // and runs only once because OnDLoadReady unsubscribes itself.
            dmanager.onfinish += OnDownFinish;
            dmanager.onready += OnDLoadReady;
        }

        /// <summary>
        /// Matches on the lowercased file name only and ignores directories; for example
        /// "UI/Icon.PNG" is looked up as "icon.png".
        /// </summary>
        internal object GetFromPrior(string path)
        {
            if (priorAssets == null)
                return null;

            var fileName = Path.GetFileName(path).ToLower();
            if (priorAssets.ContainsKey(fileName))
            {
                Logger.Log("Success get in Prior:" + fileName);
                return priorAssets[fileName];
            }
            return null;
        }

		/// <summary>
		/// Derives a six-character tag from the device identifier. The UTF-8 bytes are summed into
		/// six buckets by index modulo 6. The first three sums become letters a–z and the last
		/// three become digits 0–9. For example, bucket sums of 300 and 257 give 300 % 26 = 14,
		/// which is 'o', and 257 % 10 = 7, which is '7'. The tag is stable for a device, but
		/// different devices can produce the same tag.
		/// </summary>
		public string GetDeviceNickname()
		{
			var bytes = System.Text.Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier);
			int[] vals = new int[6];
			byte[] nickname = new byte[6];

			for (int i = 0; i < bytes.Length; i++)
			{
				vals[i % vals.Length] += bytes[i];
			}

			for (int i = 0; i < 3; i++)
			{
				vals[i] = (vals[i] % 26) + 'a';
			}

			for (int i = 3; i < 6; i++)
			{
				vals[i] = (vals[i] % 10) + '0';
			}

			for (int i = 0; i < 6; i++)
			{
				nickname[i] = (byte)vals[i];
			}
			return System.Text.Encoding.UTF8.GetString(nickname, 0, 6);
		}

		/// <summary>
		/// Fetches the prior bundle synchronously over HTTP with a 500 ms timeout and loads it from
		/// memory. Any failure is logged as a warning and yields null.
		/// </summary>
		private AssetBundle DownloadPrior()
        {
            string pathPrefix = "AlteZo";
            string url = AppConst.PriorAddress + pathPrefix + "/" + AppConst.PriorBundleName;
            try
            {
                var webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                webRequest.Timeout = 500;
                using (Stream stream = webRequest.GetResponse().GetResponseStream())
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        stream.CopyTo(memoryStream);
                        memoryStream.Position = 0;
                        return AssetBundle.LoadFromMemory(memoryStream.GetBuffer());
                    }
                }
            }
            catch (System.Exception e)
            {
                Logger.LogWarning("Failed to get Prior assetbundle from " + url + "\nError:" + e);
            }
            return null;
        }

        /// <summary>
        /// Runs only when UsePrior is set and PUBLIC is not. The bundle carries an index text asset
        /// whose keys are the lowercased asset name, "@", and the asset's runtime type name; each
        /// key's value is the name under which the asset is registered. Any exception, including a
        /// duplicate key from Add, is logged and stops registration of the remaining assets while
        /// keeping those already added.
        /// </summary>
        private void LoadPrior()
        {
            if (!AppConst.UsePrior || AppConst.PUBLIC)
                return;

            try
            {
                // Created before the download, so after a failed download the dictionary exists
                // but is empty and every lookup simply misses.
                priorAssets = DictionaryPool<string, object>.Pop(16);
                priorAssetBundle = DownloadPrior();
                if (priorAssetBundle == null)
                {
                    Logger.LogWarning("can not load prior bundle");
                    return;
                }
                JsonData indexes = JsonUtils.Load(priorAssetBundle.LoadAsset<TextAsset>(Path.GetFileNameWithoutExtension(AppConst.PriorIndexFile)).text);

                var assets = priorAssetBundle.LoadAllAssets();
                foreach (var asset in assets)
                {
                    if (asset is SpriteAtlas)
                    {
                        var atlas = asset as SpriteAtlas;
                        var sprites = new Sprite[atlas.spriteCount];
                        atlas.GetSprites(sprites);
                        foreach (var sprite in sprites)
                        {
                            var spriteName = sprite.name;
                            // Sprites copied out of an atlas carry a "(Clone)" suffix, so dropping
                            // seven characters turns "icon(Clone)" into the key "icon". The cut is
                            // by length only.
                            priorAssets.Add(spriteName.Substring(0, spriteName.Length - "(clone)".Length).ToLower(), sprite);
                        }
                    }
                    // Atlases also pass through this index check, so an atlas can be registered
                    // under its own name as well as through its sprites.
                    string key = asset.name.ToLower() + "@" + asset.GetType().ToString();
                    if (indexes.ContainsKey(key))
                    {
                        priorAssets.Add(indexes[key].ToString(), asset);
                    }
                }
                indexes.Clear();
            }
            catch (System.Exception e)
            {
                Logger.LogError("Failed to Load Prior File! Exception:" + e.Message);
            }
        }

        /// <summary>
        /// Async completions free one of the AppConst.AsyncNum slots that AllocLoad fills. Bundle
        /// infos have no callbacks queued here; other infos drain their callbacks in a coroutine.
        /// </summary>
        private void OnAssetLoad(IRefInfo info, bool async)
        {
            if (async)
                asynNum--;
            if(info is ABInfo)
                return;

            group.StartCoroutine(HandleBacks(info), false);
        }

        /// <summary>
        /// Bundle infos go only to the bundle loader. Other infos must have no pending callbacks;
        /// they are removed from infos and from every asset loader, so the next request builds a
        /// fresh info.
        /// </summary>
        private void DelInfo(IRefInfo info)
        {
            if(info is ABInfo)
            {
                assetBundleLoader.DelInfo(info);
                return;
            }
            string path = info.GetPath();
            Logger.Assert(!backs.ContainsKey(path), "can not del info when need load");
            infos.Remove(path);
            for (int i = 0; i < assetLoaders.Length; ++i)
                assetLoaders[i].DelInfo(info);
        }
        public void RegLoader(Loader loader)
        {
            loaders.Add(loader);
        }
        public void UnregLoader(Loader loader)
        {
            loaders.Remove(loader);
        }
        public void SetLast(Loader loader)
        {
            loaders.Remove(loader);
            loaders.Add(loader);
        }
        /// <summary>
        /// Updating a snapshot lets a loader register or unregister loaders during its own Update
        /// without disturbing this iteration. The temporary list goes back to the pool afterwards.
        /// </summary>
        private void UpdateLoaders()
        {
            var tmps = ListPool<Loader>.Pop(loaders.Count);
            for (int i = 0; i < loaders.Count;++i)
                tmps.Add(loaders[i]);
            for (int i = 0; i < tmps.Count;++i)
                tmps[i].Update();
            ListPool<Loader>.Push(tmps);
        }
        /// <summary>
        /// Removes the handle from every Loader and unlinks its AssetBack from the path's callback
        /// list, returning the node to the pool. Only the first node for this handle is removed. If
        /// that node was the head, the next node becomes the head, or the key is dropped when the
        /// list is left empty.
        /// </summary>
        public void DelResHandle(ResHandle resHandle)
        {
            for (int i = 0; i < loaders.Count; ++i)
                loaders[i].DelResHandle(resHandle);
            var path = resHandle.GetPath();
            if (backs.ContainsKey(path))
            {
                AssetBack prev = null;
                AssetBack back = backs[path];
                do
                {
                    if (back.resHandle == resHandle)
                    {
                        if (prev == null)
                        {
                            if (back.nxt == null)
                                backs.Remove(path);
                            else
                                backs[path] = back.nxt;
                        }
                        else
                        {
                            prev.nxt = back.nxt;
                        }
                        ObjectPool<AssetBack>.Push(back);
                        break;
                    }
                    prev = back;
                    back = back.nxt;
                } while (back != null);
            }
        }
        /// <summary>
        /// Splits this frame's work. Resetting loadNum lets HandleBacks instantiate up to
        /// FrameInstantiateNum prefabs again. With a positive mainLoad, the loaders are asked in
        /// order for synchronous loads; once mainLoad is reached, no asynchronous load starts this
        /// frame.
        /// </summary>
        private void AllocLoad()
        {
            loadNum = 0;
            if (mainLoad > 0)
            {
                int loaded = 0;
                for (int i = 0; i < assetLoaders.Length; ++i)
                {
                    loaded = loaded + assetLoaders[i].LoadSynNum(mainLoad - loaded);
                    if (loaded >= mainLoad)
                        return;
                }
            }
            bool canAsync = false;
            // Asynchronous loads are allowed only when the loaders' weights together exceed three
            // times mainLoad. For example, with mainLoad 2 the budget is 6, and weights of 4 then
            // 3 leave -1, so async loading starts. With mainLoad 0, any positive weight enables
            // it.
            int weight = mainLoad * 3;
            for(int i = 0;i<assetLoaders.Length;++i)
            {
                var loader = assetLoaders[i];
                weight = weight - loader.GetWeight();
                if(weight<0)
                {
                    canAsync = true;
                    break;
                }
            }
            if (canAsync)
            {
                int maxAsync = AppConst.AsyncNum;
                // Starts at most AsyncNum minus the in-flight count, asking the loaders in order.
                // OnAssetLoad decrements asynNum when an async load completes.
                if (asynNum < maxAsync)
                {
                    for (int i = 0; i < assetLoaders.Length; ++i)
                    {
                        int started = assetLoaders[i].LoadAsynNum(maxAsync - asynNum);
                        asynNum = asynNum + started;
                        if(asynNum >= maxAsync)
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// Expects the delta in milliseconds.
        /// </summary>
        public void Update(float deltaMs)
        {
            AllocLoad();

            UpdateLoaders();

            usedTime += deltaMs;

            // About once per second of accumulated delta, downSpeed becomes downSize × 1024 /
            // elapsed ms; for example, 2048 over 1024 ms gives 2048. The same tick saves both
            // manifests, so finished downloads are persisted periodically rather than per file.
            if(usedTime >1000)
            {
                downSpeed = downSize * 1024 / usedTime;
                downSize = 0;
                usedTime = 0;
                if (manifest != null)
                    manifest.Save();
                remotemanifest?.Save();
            }

            assetBundleLoader.Update();
        }
        #region 加载
        /// <summary>
        /// Loads the bundle and then each of its manifest dependencies immediately; a null
        /// dependency list is replaced by Const.string0.
        /// </summary>
        internal void LoadAssetBundleImm(string abName)
        {
            assetBundleLoader.LoadAssetBundleImm(abName);
            var depends = manifest.GetDepend(abName);
            foreach (var depend in depends ?? Const.string0)
            {
                assetBundleLoader.LoadAssetBundleImm(depend);
            }
        }
        public void LoadAssetBundle(string abName)
        {
            assetBundleLoader.LoadAssetBundle(abName);
        }
        public void DelAssetBundle(string abName)
        {
            assetBundleLoader.DelAssetBundle(abName);
        }
        /// <summary>
        /// Lua, PB and Txt infos return here without reaching any loader. For other infos, every
        /// loader receives the info.
        /// </summary>
        public void LoadRefInfo(IRefInfo info)
        {
            if(!CanLoadAsync(info.GetLoaderType()))
                return;
            for (int i = 0; i < assetLoaders.Length; ++i)
                assetLoaders[i].LoadInfo(info);
        }
        /// <summary>
        /// Uses the same type filter as LoadRefInfo. Lets the loaders react to a priority change on
        /// an info that is not ready yet.
        /// </summary>
        public void AdaptRefInfo(IRefInfo info)
        {
            if (!CanLoadAsync(info.GetLoaderType()))
                return;
            for (int i = 0; i < assetLoaders.Length; ++i)
                assetLoaders[i].AdaptInfo(info);
        }

        #endregion
        #region 查询
        /// <summary>
        /// Resources mode treats everything as present. Otherwise nothing counts until the download
        /// manager is ready and a manifest exists. A bundle listed in the stream list counts as
        /// present without a download; for any other bundle, the manifest's own record decides.
        /// </summary>
        public bool IsLoaded(string abName)
        {
            if (AppConst.UseResources) return true;
            
            if (!dmanager.IsReady()) 
                return false;
            if (manifest == null)
                return false;
            if (AppConst.UseStreamAssets && streamAssets.ContainsKey(manifest.GetLongName(abName)))
                return true;
            return manifest.IsLoadByPath(abName);
        }
        /// <summary>
        /// Runs the same checks as IsLoaded after mapping the asset name to its bundle through the
        /// manifest slot.
        /// </summary>
        public bool IsLoadedByName(string name)
        {
            if (AppConst.UseResources) return true;
            
            if (!dmanager.IsReady()) return false;
            if (manifest == null)
                return false;
            var abName = manifest.GetSlot(name).GetABName(name);
            if (AppConst.UseStreamAssets && streamAssets.ContainsKey(manifest.GetLongName(abName)))
                return true;
            return manifest.IsLoadByPath(abName);
        }

        /// <summary>
        /// Prefers the downloaded copy recorded by the manifest. Otherwise the bundle must be in
        /// the stream list, and its path is built under StreamABPath from the long name.
        /// </summary>
        public string GetFullPath(string abName)
        {
            if (manifest.IsLoadByPath(abName))
            {
                return manifest.GetFullPathByABName(abName);
            }
            else
            {
                string longName = manifest.GetLongName(abName);
                Logger.Assert(streamAssets.ContainsKey(longName), "StreamAssets must contain {0} with longName {1}" ,abName, longName);
                return AppConst.StreamABPath + "/" + longName;
            }
        }
        public string GetFullPathByName(string name)
        {
            return GetFullPath(manifest.GetSlot(name).GetABName(name));
        }
        #endregion
        public Transform GetHidden()
        {
            return hidden;
        }

        /// <summary>
        /// Returns null when stream assets are disabled or the streamlist file is absent. The
        /// native existence check and the read use the bare file name; path is used only in the
        /// log.
        /// </summary>
        public static string ReadStreamText()
        {
            if (!AppConst.UseStreamAssets)
                return null;
            string path = AppConst.StreamListPath + "/streamlist";
            if (!Core.FileStreamNI.fsni_exists("streamlist", 1))
            {
                Logger.Info("ReadStreamAsset Fail {0}", path);
                return null;
            }
            return Core.FileStreamNI.ReadFileDataAsString("streamlist", false);
        }
        /// <summary>
        /// Each non-empty line of the stream list is a long bundle name. A duplicate line makes Add
        /// throw; the exception is logged, and the entries read before it stay in the set.
        /// </summary>
        void ReadStreamAsset()
		{
            string text = ReadStreamText();
            if (string.IsNullOrEmpty(text))
                return;
            try
            {
                foreach (var line in text.Split(Const.linesep, System.StringSplitOptions.RemoveEmptyEntries))
                    streamAssets.Add(line, true);
                Logger.Info("ReadStreamAsset {0}", streamAssets.Count);
            }
            catch (System.Exception e)
            {
                Logger.LogError("Exception when read steamlist, msg {0}", e.Message);
            }
		}
        void CalculateSize()
        {
            totalSize = manifest.GetTotalSize();
            finishedSize = manifest.GetFinishedSize();
        }
        /// <summary>
        /// Creates the bundle folder if it is missing. When neither the manifest nor its temporary
        /// copy exists, everything in the folder is deleted, so a fresh manifest starts from an
        /// empty folder; the warning is logged only when the folder already existed. The stream
        /// list is read before the manifest so that streamAssets is complete when the download
        /// manager is built.
        /// </summary>
        void LoadManifestFromLocal()
        {
            bool needDownloadManifest = false;
            if (!Directory.Exists(AppConst.ABPath))
            {
                Directory.CreateDirectory(AppConst.ABPath);
                needDownloadManifest = true;
            }
            if (!File.Exists(AppConst.ManifestPath) && !File.Exists(AppConst.ManifestTmpPath))
            {
                DirectoryInfo dir = new DirectoryInfo(AppConst.ABPath);
                FileSystemInfo[] files = dir.GetFileSystemInfos();
                foreach (var f in files)
                {
                    if (f is DirectoryInfo)
                    {
                        DirectoryInfo dInfo = new DirectoryInfo(f.FullName);
                        dInfo.Delete(true);
                    }
                    else
                    {
                        File.Delete(f.FullName);
                    }
                }
                if (!needDownloadManifest)
                {
                    Logger.LogWarning("ABPath Exsit But Not Find Manifest");
                }
            }
            ReadStreamAsset();
            manifest = ResourceManifest.LoadLocal();
        }
        /// <summary>
        /// Runs once, when the download manager has the server manifest. If the version manager
        /// says the app itself needs updating, onReady fires and no resource update is applied.
        /// Otherwise the new manifest is merged into the local one, or becomes the local one and is
        /// repaired. The resulting download list, minus bundles in the stream list, is queued. If
        /// the launch file's bundle is still absent it is downloaded, and OnDownFinish later fires
        /// onReady; otherwise onReady fires here.
        /// </summary>
        private void OnDLoadReady(ResourceManifest newmanifest)
        {
            dmanager.onready -= OnDLoadReady;

            VersionManager vm = Singleton<VersionManager>.Instance;

            vm.DumpVersion();

            if(vm.NeedUpdateApp())
            {
                if (onReady != null)
                    onReady();
                Logger.Log("not need to update res.");
                return;
            }
            Logger.Log("need to update res.");

            List<FileMeta> downLoads;
            if (manifest != null)
                downLoads = manifest.Merge(newmanifest);
            else
            {
                manifest = newmanifest;
                downLoads = manifest.Repair();
            }
            manifest.Save(true);

            if (downLoads != null)
            {
                if(AppConst.UseStreamAssets)
                {
                    // The index advances only when nothing is removed, so consecutive matches are
                    // all dropped.
                    for(int i = 0;i< downLoads.Count;)
                    {
                        if (streamAssets.ContainsKey(downLoads[i].GetLongName()))
                            downLoads.RemoveAt(i);
                        else
                            ++i;
                    }
                }
                Logger.Info("DownBack {0} file, steam contains {1} files", downLoads.Count, streamAssets.Count);
                dmanager.DownBack(downLoads);
            }

            CalculateSize();
            if (!IsReady())
            {
                var abName = manifest.GetSlot(AppConst.LaunchFile).GetABName(AppConst.LaunchFile);
                dmanager.DownLoad(manifest.GetFileMeta(abName));
            }
            else if (onReady != null)
            {
                onReady();
            }
        }
        public bool IsReady()
        {
            return IsLoadedByName(AppConst.LaunchFile);
        }


        public string GetCurrentLanguage()
        {
            return manifest.GetCurrentLanguage();
        }
        public string GetLanguage(string name)
        {
            return manifest.GetSlot(name).GetLanguage();
        }
        public string GetLanguageByPath(string path)
        {
            return manifest.GetSlotByPath(path).GetLanguage();
        }
        public IManifestSlot GetSlotByLang(string lang)
        {
            return manifest.GetSlotByLang(lang);
        }


        /// <summary>
        /// Called for each finished file. Remote files update the remote manifest; local ones add
        /// to the speed counter and are marked in the manifest. Infos that report they cannot load
        /// asynchronously get their queued callbacks drained here, once the file is on disk. When
        /// the finished bundle is the launch file's bundle, onReady fires.
        /// </summary>
        private void OnDownFinish(string abName)
        {
            bool remote = Utility.IsRemote(abName);
            if (remote)
                remotemanifest.LoadFinish(abName);
            else
            {
                downSize += Singleton<ResourceManager>.Instance.manifest.GetSize(abName);
                manifest.LoadFinish(abName);
            }
            IRefInfo info;
            if (infos.TryGetValue(abName, out info) && !info.CanLoadAsync())
            {
                group.StartCoroutine(HandleBacks(info), false);
            }
            if (!remote && abName == manifest.GetSlot(AppConst.LaunchFile).GetABName(AppConst.LaunchFile))
            {
                if (onReady != null)
                    onReady();
            }
        }

        public double GetDownSpeed()
        {
            return downSpeed;
        }

        /// <summary>
        /// Drains the callback list for one path, and does nothing unless the path has both an info
        /// and queued callbacks. The info's reference count is raised for the duration so callbacks
        /// cannot release it mid-drain. Each node is unlinked and pooled before its callback runs,
        /// and the head is re-read afterwards. That way, callbacks can add or remove requests for
        /// the same path without breaking the walk.
        /// </summary>
        private IEnumerator HandleBacks(IRefInfo info, bool sync = false)
        {
            string path = info.GetPath();
            if (infos.ContainsKey(path) && backs.ContainsKey(path))
            {
                info.AddRef();
                AssetBack back = backs[path];
                while (back != null)
                {
                    ResHandle resHandle = back.resHandle;
                    Logger.Assert(!resHandle.Disposed(), "{0} can not be null", path);
                    LoadType loadType = resHandle.loadType;
                    var onfinish = back.onFinish;
                    var next = back.nxt;
                    ObjectPool<AssetBack>.Push(back);
                    back = next;
                    if (back == null)
                    {
                        backs.Remove(path);
                    }
                    else
                    {
                        backs[path] = back;
                    }
                    // With sync set, prefab instantiation is capped at FrameInstantiateNum per
                    // frame: the coroutine waits while loadNum is at the cap, and AllocLoad resets
                    // loadNum each Update. A handle disposed during the wait is skipped without a
                    // callback, and the walk resumes from the current head.
                    if (sync && loadType == LoadType.GameObject)
                    {
                        while (loadNum >= AppConst.FrameInstantiateNum)
                            yield return null;
						if (resHandle.Disposed())
						{
							back = backs.ContainsKey(path) ? backs[path] : null;
							continue;
						}
                        ++loadNum;
                        resHandle.obj = info.GetObject(resHandle.GetName(), loadType);
                    }
                    else
                        resHandle.obj = info.GetObject(resHandle.GetName(), resHandle.loadType);

                    // The logging hook runs before the caller's own callback.
                    onLoadedResource(resHandle);
                    if (onfinish != null)
                        onfinish(resHandle);
                    if (backs.ContainsKey(path))
                        back = backs[path];
                    else
                        back = null;
                }
                info.DecRef();
            }
        }
        #region 回调
        /// <summary>
        /// Appends to the tail of the path's list so callbacks fire in request order. A null action
        /// is stored and skipped when the list is drained.
        /// </summary>
        public void AddBack(ResHandle resHandle, System.Action<ResHandle> action)
        {
            string tag = resHandle.GetPath();
            AssetBack newBack = ObjectPool<AssetBack>.Pop();
            newBack.resHandle = resHandle;
            newBack.onFinish = action;
            if (backs.ContainsKey(tag))
            {
                AssetBack lastBack = backs[tag];
                while (lastBack.nxt != null)
                    lastBack = lastBack.nxt;
                lastBack.nxt = newBack;
            }
            else
            {
                backs[tag] = newBack;
            }
        }
        #endregion
        public void UnloadFalse(ABInfo abinfo)
        {
        }

        #region AssetLoader
        /// <summary>
        /// The "_atlas.png" suffix is tested before the extension switch because ".png" alone maps
        /// to Sprite. Extensions are matched case-sensitively, and callers lowercase names first;
        /// any other extension gives Unknown.
        /// </summary>
        private LoadType GetLoadType(string name)
        {
            if (name.EndsWith("_atlas.png"))
                return LoadType.Atlas;
            var ext = Path.GetExtension(name);
            switch (ext)
            {
                case ".png": return LoadType.Sprite;
                case ".jpg": return LoadType.Sprite;
                case ".spriteatlas": return LoadType.SpriteAtlas;
                case ".mat": return LoadType.Material;
                case ".ttf": return LoadType.Font;
                case ".asset": return LoadType.Asset;
                case ".prefab": return LoadType.GameObject;
                case ".unity": return LoadType.Unity;
                case ".txt": return LoadType.Txt;
                case ".bytes": return LoadType.Bytes;
                case ".lua": return LoadType.Lua;
                case ".pb": return LoadType.PB;
                case ".mp3": return LoadType.Audio;
                case ".wav": return LoadType.Audio;
                case ".ogg": return LoadType.Audio;
                case ".avi": return LoadType.Audio;
                default:
                    return LoadType.Unknown;
            }
        }
        /// <summary>
        /// Returns false only for Lua, PB and Txt. LoadRefInfo, AdaptRefInfo and LoadInfo use it to
        /// keep these types away from the asset loaders.
        /// </summary>
        public bool CanLoadAsync(LoadType loadType)
        {
            return loadType != LoadType.Lua && loadType != LoadType.PB && loadType != LoadType.Txt;
        }
        /// <summary>
        /// Applies to infos created after this call. LoadInfo re-prioritises an existing,
        /// not-yet-ready info whose priority differs.
        /// </summary>
        public void Priority(RefInfoPriority priority)
        {
            this.priority = priority;
        }
        public ResHandle AsyncLoadAsset(string name)
        {
            return AsyncLoadAsset(name, null);
        }
        /// <summary>
        /// Derives the load type from the name's extension; an unknown extension fails the
        /// assertion.
        /// </summary>
        public ResHandle AsyncLoadAsset(string name, System.Action<ResHandle> action)
        {
            LoadType loadType = GetLoadType(name);
            Logger.Assert(loadType != LoadType.Unknown,"{0} Ext Error",name);
            return AsyncLoadAsset(name, loadType, action);
        }
        public ResHandle LoadPrefab(string prefabName, System.Action<ResHandle> callback)
        {
            return AsyncLoadAsset(prefabName, LoadType.GameObject, callback);
        }
        public ResHandle LoadSprite(string spriteName, System.Action<ResHandle> callback)
        {
            return AsyncLoadAsset(spriteName, LoadType.Sprite, callback);
        }
        public ResHandle LoadFont(string fontName, System.Action<ResHandle> callback)
        {
            return AsyncLoadAsset(fontName, LoadType.Font, callback);
        }
        public ResHandle LoadAudioClip(string audioName, System.Action<ResHandle> callback)
        {
            return AsyncLoadAsset(audioName, LoadType.Audio, callback);
        }
        public string GetCodePath(string name)
        {
            if (manifest.ContainsCode(name))
                return manifest.GetCodePath(name);
            return name;
        }
        /// <summary>
        /// Reads the file into a buffer allocated as a Lua string of the requested size, so the
        /// data lands directly in Lua memory. Returns the null view when no real path is found.
        /// </summary>
        public LuaStringView LoadLuaStringFromFile(System.IntPtr L, string name)
        {
            var realPath = GetFileRealPath(name);
            if (!realPath.IsNullOrEmpty())
            {
                return new LuaStringView(Core.FileStreamNI.ReadFileData(realPath, (int size) =>
                {
                    return LuaDLL.Lua.lua_newtstr(L, size);
                }, (System.IntPtr vbuf) =>
                {
                    return LuaDLL.Lua.lua_tstr2str(vbuf);
                }, false).pointer);
            }
            return LuaStringView.NullValue;
        }
        /// <summary>
        /// The native buffer is freed right after conversion; a missing file yields an empty string
        /// rather than null.
        /// </summary>
        public string LoadStringFromFile(string name)
        {
            var view = LoadDataFromFile(name);
            if (!view.IsNull())
            {
                var text = Core.FileStreamNI.PtrToUTF8String(view.pointer, view.length);
                Core.FileStreamNI.FreeFileData(ref view);
                return text;
            }
            return "";
        }
        /// <summary>
        /// The caller owns the buffer allocated with fsni_alloc and must release it with
        /// FreeFileData, as LoadStringFromFile does.
        /// </summary>
        public UnmanagedDataView LoadDataFromFile(string name)
        {
            var realPath = GetFileRealPath(name);
            if (!realPath.IsNullOrEmpty())
            {
                return Core.FileStreamNI.ReadFileData(realPath, (int size) =>
                {
                    return Core.FileStreamNI.fsni_alloc(size);
                }, (System.IntPtr vbuf) =>
                {
                    return vbuf;
                });
            }
            return UnmanagedDataView.NullValue;
        }
        /// <summary>
        /// Tries the lowercased name in priorUserFiles first. In Resources or local-code mode, it
        /// then tries the manifest's code path under each AssetsPath prefix, relative to the folder
        /// above Application.dataPath, and returns the first file that exists. Otherwise it returns
        /// the bundle path from GetFullPathByName. Null means nothing was found.
        /// </summary>
        private string GetFileRealPath(string name)
        {
            name = name.ToLower();
            string realPath;
            if (priorUserFiles != null && priorUserFiles.TryGetValue(name, out realPath))
                return realPath;
            var manifest = Singleton<ResourceManager>.Instance.manifest;

            if (AppConst.UseResources || AppConst.UseLocalCode)
            {
                if (manifest.ContainsCode(name))
                {
                    realPath = manifest.GetCodePath(name);
                    foreach (var prefix in AppConst.AssetsPath)
                    {
                        var fullPath = Application.dataPath + "/../" + prefix + "/" + realPath;
                        if (File.Exists(fullPath))
                            return fullPath;
                    }


                }
            }
            else
            {
                return GetFullPathByName(name);
            }

            return null;
        }
        private void LogLoadResource(ResHandle resHandle)
        {
            if (AppConst.LogLoad)
                Logger.Info("Load Resrouce Begin:{0}", resHandle.GetPath());
        }

        private void LogLoadedResource(ResHandle resHandle)
        {
            if (AppConst.LogLoad)
                Logger.Info("Load Resource End:{0}", resHandle.GetPath());
        }
        /// <summary>
        /// Returns the shared info for a name, creating it on the first request. Remote names are
        /// keyed by URL and start a remote download if not yet loaded. Local names must be bare
        /// file names and are keyed by manifest path. A prior asset gets an AssetInfo with no load
        /// started, and Resources mode gets a ResourceInfo. Otherwise it gets an AssetInfo, with
        /// its bundle and dependencies re-downloaded if absent. New infos of asynchronous types go
        /// to the loaders immediately.
        /// </summary>
        private IRefInfo LoadInfo(string name, LoadType loadType)
        {
            IRefInfo info;
            if (Utility.IsRemote(name))
            {
                if (!infos.TryGetValue(name, out info))
                {
                    info = new RemoteInfo(name, loadType, priority);
                    infos.Add(name, info);
                    if (!remotemanifest.IsLoaded(name))
                    {
                        dmanager.DownRemote(remotemanifest.LoadBegin(name));
                    }
                    if (CanLoadAsync(loadType))
                        LoadRefInfo(info);
                }
            }
            else
            {
                Logger.Assert(!name.Contains("/") && !name.Contains("\\"),"Load Asset only support name, but got path :{0}", name);
                string path = manifest.GetPath(name);

                if (priorAssets != null && priorAssets.ContainsKey(name))
                {
                    if (!infos.TryGetValue(path, out info))
                    {
                        info = new AssetInfo(path, loadType, priority);
                        infos.Add(path, info);
                    }
                }
                else if (AppConst.UseResources)
                {
                    if (!infos.TryGetValue(path, out info))
                    {
                        info = new ResourceInfo(path, GetLoadType(path), priority);
                        infos.Add(path, info);
                        if (CanLoadAsync(loadType))
                            LoadRefInfo(info);
                    }
                }
                else if (!infos.TryGetValue(path, out info))
                {
                    // The load type comes from the manifest path's extension, which can differ
                    // from the requested type.
                    AssetInfo assetInfo = new AssetInfo(path, GetLoadType(path), priority);
                    info = assetInfo;
                    infos.Add(path, info);
                    string abName = assetInfo.GetAssetBundleName();
                    if (!IsLoaded(abName))
                    {
                        dmanager.ReDownLoad(manifest.GetFileMeta(abName));
                    }
                    var depend = manifest.GetDepend(abName);
                    if (depend != null)
                    {
                        foreach (var d in depend)
                        {
                            if (!IsLoaded(d))
                            {
                                dmanager.ReDownLoad(manifest.GetFileMeta(d));
                            }
                        }
                    }
                    if (CanLoadAsync(loadType))
                        LoadRefInfo(info);
                }
            }
            // An info requested again under a different priority before it is ready is
            // re-prioritised through the loaders.
            if (info.GetPriority() != priority && !info.Ready())
                AdaptRefInfo(info);
            return info;
        }
        public string GetPath(string name)
        {
            name = name.ToLower();
            return manifest.GetPath(name);
        }
        /// <summary>
        /// The name must carry an extension. A local name absent from the manifest still returns a
        /// handle, with no info, and its callback is invoked at once. Otherwise the handle keeps
        /// the requested load type, while the info uses the type derived from the path. If the info
        /// is already ready, its callbacks are drained in a sync-mode coroutine. If not, they run
        /// when the load or the download completes.
        /// </summary>
        public ResHandle AsyncLoadAsset(
            string name,
            LoadType loadType,
            System.Action<ResHandle> action,
            object args = null)
        {
            Logger.Assert(name != Path.GetFileNameWithoutExtension(name), "argument #1[{0}] loss extension",name);
            ResHandle resHandle;
            string path;
            LoadType realLoadType;

            if (Utility.IsRemote(name))
            {
                path = name;
                realLoadType = loadType;
            }
            else
            {
                name = name.ToLower();
                if (!manifest.Contains(name))
                {
                    Logger.Assert(!AppConst.CatchResError, "Loss {0}",name);
                    Logger.LogWarning("Loss {0}", name);
                    resHandle = new ResHandle(name, loadType, null, null); 
                    if (action != null)
                        action(resHandle);
                    return resHandle;
                }

                path = manifest.GetPath(name);
                realLoadType = GetLoadType(path);
            }
            IRefInfo info = LoadInfo(name, realLoadType);

            resHandle = new ResHandle(name, loadType,info , args);
            onLoadResource(resHandle);

            AddBack(resHandle, action);

            if (info.Ready())
                group.StartCoroutine(HandleBacks(info, true), false);
            else if (!CanLoadAsync(loadType))
                Logger.Info("{0} no ready", name);


            return resHandle;
        }

        /// <summary>
        /// Queues downloads for the given language's files, skipping bundles in the stream list; a
        /// null list from the manifest means there is nothing to do.
        /// </summary>
        public void DownLoadLang(string lang)
        {
            List<FileMeta> downLoads=manifest.DownLoadLang(lang);
            if (downLoads == null)
                return;
            if (AppConst.UseStreamAssets)
            {
                for (int i = 0; i < downLoads.Count;)
                {
                    if (streamAssets.ContainsKey(downLoads[i].GetLongName()))
                        downLoads.RemoveAt(i);
                    else
                        ++i;
                }
            }
            Logger.Info("DownLoadLang [{0}] {1} file, steam contains {2} files", lang, downLoads.Count, streamAssets.Count);
            dmanager.DownBack(downLoads);
        }
        private AssetBundle priorAssetBundle;
        #endregion

		#region 资源引用
        public void RefInfo(IRefInfo info)
        {
            info.AddRef();
        }
        /// <summary>
        /// Asserts that the count is positive before decrementing it.
        /// </summary>
        public void UnrefInfo(IRefInfo info)
        {
            Logger.Assert(info.GetRefn() > 0, "can not unrefinfo {0}",info.ToString());
            info.DecRef();
        }
        public void OnDescRefInfo(System.Action<IRefInfo> callback)
        {
            _OnDescRefInfo = callback;
        }
        public void DescRefInfo(IRefInfo info)
        {
            if (_OnDescRefInfo != null)
                _OnDescRefInfo(info);
        }
        public void RefAB(string abName)
        {
        }
        public void UnRefAB(string abName)
        {
        }
        public string[] GetAllAssetBundles()
        {
            return assetBundleLoader.GetAllAssetBundles();
        }
        /// <summary>
        /// Collects the bundle of every AssetInfo plus its manifest dependencies, each name once,
        /// using a pooled dictionary as a set; other info types contribute nothing.
        /// </summary>
        public string[] GetAllAssetBundlesFromInfos()
        {
            var set = DictionaryPool<string, bool>.Pop();
            foreach (var kv in infos)
            {
                var info = kv.Value;
                if (info is AssetInfo)
                {
                    string abName = (info as AssetInfo).GetAssetBundleName();
                    if(!set.ContainsKey(abName))
                        set.Add(abName, true);
                    var depend = manifest.GetDepend(abName);
                    if (depend != null)
                    {
                        foreach (var d in depend)
                        {
                            if (!set.ContainsKey(d))
                                set.Add(d, true);
                        }
                    }
                }
            }
            var names = new string[set.Count];
            int i = 0;
            foreach (var kv in set)
                names[i++] = kv.Key;
            DictionaryPool<string, bool>.Push(set);
            return names;
        }
        /// <summary>
        /// Requires EnableHandleCheck, and returns the live static dictionary rather than a copy.
        /// </summary>
        public Dictionary<ResHandle, bool> GetAllHandles()
        {
            Logger.Assert(AppConst.EnableHandleCheck, "Should Enable HandleChceck First");
            return ResHandle.allHandles;
        }
        #endregion 资源引用

        /// <summary>
        /// Coroutines stop before the pools and loaders are released. Every info still in infos is
        /// logged as unreleased and has finalization suppressed. Then each asset loader is
        /// disposed, and the event subscriptions made in the constructor are removed.
        /// </summary>
        public override void Dispose()
        {
            if (hidden != null)
            {
                hidden = null;
            }
            group.Dispose();
            group = null;
            DictionaryPool<string, bool>.Push(caches);
            caches = null;
            // what is still held must not reach for a new manager from its finalizer
            foreach (var loader in loaders)
                System.GC.SuppressFinalize(loader);
            ListPool<Loader>.Push(loaders);
            foreach (var kv in infos)
            {
                Logger.LogWarning("Loss Release Resource {0}",kv.Key);
                System.GC.SuppressFinalize(kv.Value);
            }
            for (int i = 0; i < assetLoaders.Length; ++i)
                assetLoaders[i].Dispose();
            assetLoaders = null;
            loaders = null;
            assetBundleLoader = null;
            onLoadAsset -= OnAssetLoad;
            onDelInfo -= DelInfo;

            base.Dispose();
        }


        /// <summary>
        /// Runs the HandleBacks coroutines; it is disposed together with the manager.
        /// </summary>
        CoroutineGroup group;
        public AssetBundleLoader assetBundleLoader;
        IAssetLoader[] assetLoaders;
        /// <summary>
        /// 主线程实例化数量
        /// </summary>
        public int mainLoad;
        /// <summary>
        /// Counts prefabs instantiated by HandleBacks in the current frame; AllocLoad resets it
        /// each Update.
        /// </summary>
        public int loadNum;
        /// <summary>
        /// Asynchronous loads in flight, kept below AppConst.AsyncNum by AllocLoad.
        /// </summary>
        private int asynNum;
        /// <summary>
        /// OnAssetLoad is subscribed in the constructor. The flag tells whether the finished load
        /// was asynchronous, which decides whether an async slot is freed.
        /// </summary>
        public OnLoadAsset onLoadAsset;
        /// <summary>
        /// Priority given to newly created infos; set through Priority.
        /// </summary>
        RefInfoPriority priority;
    }
}
