/*
 * Holds the per-language table of bundle and resource files: it answers lookups, merges in newer
 * tables and writes itself back to disk. LoadLocal parses the on-disk text into AssetManifestSlot
 * entries, and LoadFromIndex reads the built-in index into ResourceManifestSlot entries; each
 * block of lines becomes one slot keyed by its language. Name lookups try the "common" slot first
 * and then the current language, while bundle-name lookups take the first slot that reports the
 * bundle. LoadFinish and DelAB stamp a dirty time, and Save queues a rewrite of the manifest file
 * once AppConst.ManifestSaveTime has passed since that stamp.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AlteZo
{
    public class ResourceManifest
    {
        // Header
        public const string FILE_HEADER = "ABFILES";
        public const string FILE_FORMAT_VERSION = "1";

        /// <summary>
        /// Null until SetCurrentLanguage is called; GetCurrentLanguage then falls back to
        /// AppConst.DefaultLanguage.
        /// </summary>
        private string currLang;

        /// <summary>
        /// Keyed by language. Name lookups index "common" and the current language directly, so a
        /// missing key throws KeyNotFoundException instead of returning null.
        /// </summary>
        Dictionary<string, IManifestSlot> slots;
        long version;

        bool ready = false;

        /// <summary>
        /// Byte budget for persistent data; Merge passes it to DelExceed. Manifests built from the
        /// index set it to 0.
        /// </summary>
        long maxFileSize;

        /// <summary>
        /// DateTime.MinValue means nothing is unsaved; any other value is the moment from which
        /// Save counts ManifestSaveTime.
        /// </summary>
        DateTime dirty;

        /// <summary>
        /// Keeps the part after the first "Resources" and turns backslashes into slashes; the
        /// leading slash stays. Example: "Assets/Resources/ui/a.png" gives "/ui/a.png". A path
        /// without "Resources" comes back unchanged, backslashes included.
        /// </summary>
        public string GetResourcePath(string path )
        {
            var index = path.IndexOf("Resources");
            if (index == -1)
                return path;
            index += "Resources".Length;
            return path.Substring(index, path.Length - index).Replace("\\", "/");
        }

        /// <summary>
        /// Copies the given slots into a pooled dictionary typed by the interface; the source is
        /// itself a dictionary, so its keys cannot collide. The manifest starts with nothing
        /// unsaved.
        /// </summary>
        public ResourceManifest(long version, long maxFileSize, Dictionary<string, AssetManifestSlot> slots)
        {
            this.version = version;
            this.maxFileSize = maxFileSize;
            this.slots = DictionaryPool<string, IManifestSlot>.Pop(4);
            foreach (var kv in slots)
            {
                this.slots.Add(kv.Key, kv.Value);
            }
            dirty = DateTime.MinValue;
        }

        public ResourceManifest(long version, Dictionary<string, ResourceManifestSlot> slots)
        {
            this.version = version;
            this.maxFileSize = 0;
            this.slots = DictionaryPool<string, IManifestSlot>.Pop(4);
            foreach (var kv in slots)
            {
                this.slots.Add(kv.Key, kv.Value);
            }
            dirty = DateTime.MinValue;
        }

        public ResourceManifest(Dictionary<string, ResourceManifestSlot> slots)
        {
            this.version = 0;
            this.maxFileSize = 0;
            this.slots = DictionaryPool<string, IManifestSlot>.Pop(4);
            foreach (var kv in slots)
            {
                this.slots.Add(kv.Key, kv.Value);
            }
            dirty = DateTime.MinValue;
        }

        /// <summary>
        /// The index of local resources: Resources/abfiles.txt, a header "ABFILES|1|version|0" and the slots as
        /// ReadIndexSlot reads them (ToString of the manifest it makes).
        /// </summary>
        public static ResourceManifest LoadFromIndex()
        {
            var index = UnityEngine.Resources.Load<UnityEngine.TextAsset>(AppConst.ManifestName);
            if (index == null)
            {
                Logger.LogError("Can Not Load Index {0} From Resources", AppConst.ManifestName);
                return null;
            }
            var lines = index.text.Split(Const.linesep, StringSplitOptions.RemoveEmptyEntries);
            int lineIndex = 1;
            var slots = new Dictionary<string, ResourceManifestSlot>();
            // ReadIndexSlot returns null once lineIndex passes the last line, which ends the loop;
            // two blocks with the same language would make Add throw.
            for (var slot = ReadIndexSlot(lines, ref lineIndex); slot != null; slot = ReadIndexSlot(lines, ref lineIndex))
                slots.Add(slot.GetLanguage(), slot);
            // The build version is the third '|' field of the header line.
            return new ResourceManifest(long.Parse(lines[0].Split('|')[2]), slots);
        }

        public void SetCurrentLanguage(string lang)
        {
            this.currLang = lang;
        }

        public string GetCurrentLanguage()
        {
            return this.currLang ?? AppConst.DefaultLanguage;
        }

        public long GetBuildVersion()
        {
            return this.version;
        }

        /// <summary>
        /// A file whose meta has the user flag set is not treated as an asset bundle.
        /// </summary>
        internal bool IsAssetBundle(string abName)
        {
            var slot = GetSlotByABName(abName);
            var meta = slot.GetFileMeta(abName);
            return !meta.user;
        }

        /// <summary>
        /// Returns null when local manifests are turned off, when no file text is found, or when
        /// parsing or CheckLocal throws; the exception is only logged as a warning, so callers must
        /// handle null.
        /// </summary>
        public static ResourceManifest LoadLocal()
        {
            if (AppConst.NOUseLocalManifest)
            {
                return null;
            }

            var content = ReadLocalText();
            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            try
            {
                var manifest = ParseString(content);
                manifest.CheckLocal();
                return manifest;
            }
            catch (Exception e)
            {
                Logger.LogWarning("LoadLocal Failed", e.Message);
            }
            return null;
        }

        public static string ReadLocalText()
        {
            string content = null;
            Logger.Log(AppConst.ManifestPath);
            // The main file wins. The temp copy is read only when the main file is absent, and it
            // is then renamed to the main path so later reads find it there.
            if (File.Exists(AppConst.ManifestPath))
            {
                content = File.ReadAllText(AppConst.ManifestPath);
            }
            else if (File.Exists(AppConst.ManifestTmpPath))
            {
                content = File.ReadAllText(AppConst.ManifestTmpPath);
                Core.FileStreamNI.fsni_rename(AppConst.ManifestTmpPath, AppConst.ManifestPath);
            }
            else
            {
                Logger.LogWarning("Can Not Load Mainfest From Local");
            }
            return content;
        }

        /// <summary>
        /// Reads one language block: language, file count, that many FileMeta lines, dependency
        /// count, "index:index*index" lines, atlas count, "name:atlas*atlas" lines. lineIndex is
        /// advanced by ref, so the next call starts at the following block, and null marks the end.
        /// </summary>
        public static AssetManifestSlot ReadSlot(string[] lines, ref int lineIndex)
        {
            if (lineIndex >= lines.Length)
                return null;
            var lang = lines[lineIndex];
            int fileCount = int.Parse(lines[lineIndex + 1]);

            var metas = new List<FileMeta>(fileCount);
            lineIndex += 2;
            for (int i = 0; i < fileCount; i++)
            {
                var meta = FileMeta.ParseString(lines[lineIndex + i]);
                metas.Add(meta);
            }
            lineIndex += fileCount;

            int dependCount = int.Parse(lines[lineIndex]);
            var abName2Depends = new Dictionary<string, string[]>();
            lineIndex++;
            for (int i = 0; i < dependCount; i++)
            {
                // Indices refer to this block's own metas list. Example: with metas [a, b, c], the
                // line "2:0*1" records that c depends on a and b.
                var abName_depends = lines[i + lineIndex].Split(':');
                // An empty right-hand side maps to Const.string0 instead of being split.
                var depends = abName_depends[1] == "" ? Const.string0 : abName_depends[1].Split('*');
                for (int j = 0; j < depends.Length; j++)
                {
                    depends[j] = metas[int.Parse(depends[j])].name;
                }
                abName2Depends.Add(metas[int.Parse(abName_depends[0])].name, depends);
            }
            lineIndex += dependCount;

            int atlasCount = int.Parse(lines[lineIndex]);
            var abName2Atlases = new Dictionary<string, string[]>();
            lineIndex++;
            for (int i = 0; i < atlasCount; i++)
            {
                var abName_atlases = lines[lineIndex + i].Split(':');
                // Atlas lines are keyed by the name as written, not by a meta index, and are
                // stored unconverted.
                abName2Atlases.Add(abName_atlases[0], abName_atlases[1].Split('*'));
            }
            lineIndex += atlasCount;
            return new AssetManifestSlot(lang, metas, abName2Depends, abName2Atlases);
        }

        /// <summary>
        /// Reads one index block: language, entry count, "name=path" lines, atlas count,
        /// "folder:name*name" lines; this is the layout ResourceManifestSlot.ToString writes.
        /// </summary>
        public static ResourceManifestSlot ReadIndexSlot(string[] lines, ref int lineIndex)
        {
            if (lineIndex >= lines.Length)
                return null;
            var lang = lines[lineIndex];
            int fileCount = int.Parse(lines[lineIndex + 1]);

            var file2path = new Dictionary<string, string>();
            lineIndex += 2;
            for (int i = 0; i < fileCount; i++)
            {
                var name_path = lines[lineIndex + i].Split('=');
                // A line without '=' is skipped but still counted in fileCount, so the atlas count
                // is still read from the right line.
                if (name_path.Length > 1)
                {
                    Logger.Assert(name_path[0].ToLower() == name_path[0], "name {0} must be lower case", name_path[0]);
                    file2path.Add(name_path[0], name_path[1]);
                }
            }
            lineIndex += fileCount;

            int atlasCount = int.Parse(lines[lineIndex]);
            var atlas = new Dictionary<string, string[]>();
            lineIndex++;
            for (int i = 0; i < atlasCount; i++)
            {
                var folder_names = lines[lineIndex + i].Split(':');
                atlas.Add(folder_names[0], folder_names[1].Split('*'));
            }
            lineIndex += atlasCount;

            return new ResourceManifestSlot(lang, file2path, atlas);
        }

        /// <summary>
        /// Expects the header "ABFILES|1|version|maxFileSize". A wrong tag or format version throws
        /// a plain Exception, which LoadLocal catches.
        /// </summary>
        public static ResourceManifest ParseString(string content)
        {
            var lines = content.Split(Const.linesep, StringSplitOptions.RemoveEmptyEntries);

            // Parse header
            var headerTokens = lines[0].Split('|');
            if (!headerTokens[0].Equals(FILE_HEADER))
                throw new Exception("Not a valid manifest file");
            if (!headerTokens[1].Equals(FILE_FORMAT_VERSION))
                throw new Exception("Unexpected manifest version, got: " + headerTokens[1] + ", expect "
                                    + FILE_FORMAT_VERSION);
            long version = long.Parse(headerTokens[2]);
            long maxFileSize = long.Parse(headerTokens[3]);
            Logger.Info(String.Format("ResourceManifest version: {0}", version));
            int lineIndex = 1;//走过头行
            // ToString may write the splash bundle's meta as the second line; it is skipped here
            // and not parsed into a slot.
            if (lines[1].StartsWith(AppConst.SplashABName))
                lineIndex = 2;//走过splash行
            var slots = new Dictionary<string, AssetManifestSlot>();
            var slot = ReadSlot(lines, ref lineIndex);
            while (slot != null)
            {
                slots.Add(slot.GetLanguage(), slot);
                slot = ReadSlot(lines, ref lineIndex);
            }

            return new ResourceManifest(version, maxFileSize, slots);
        }

        /// <summary>
        /// Runs each slot's CheckLocal; only LoadLocal calls it, on a manifest whose slots came
        /// from ParseString.
        /// </summary>
        void CheckLocal()
        {
            foreach (var kv in slots)
            {
                kv.Value.CheckLocal();
            }
        }

        /// <summary>
        /// Reuses the shared builder Const.sb2, so it is cleared first. Output order is the header,
        /// the optional splash meta line, then the slots in sorted language order, so equal content
        /// always produces the same text.
        /// </summary>
        public override string ToString()
        {
            var sb = Const.sb2;
            sb.Remove(0, sb.Length);
            sb.Append(FILE_HEADER).Append("|")
                .Append(FILE_FORMAT_VERSION).Append("|")
                .Append(this.version.ToString()).Append("|")
                .Append(this.maxFileSize.ToString()).AppendLine();
            if (ContainsABName(AppConst.SplashABName))
            {
                var meta = GetFileMeta(AppConst.SplashABName);
                sb.Append(meta.ToString()).AppendLine();
            }
            var keys = new List<string>();
            foreach (var kv in slots)
            {
                keys.Add(kv.Key);
            }
            keys.Sort();
            for (int i = 0; i < keys.Count; i++)
            {
                slots[keys[i]].ToString(sb);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Moving the dirty time back by ManifestSaveTime makes the following Save write at once
        /// instead of waiting.
        /// </summary>
        public void DelAB(string abName)
        {
            foreach (var kv in slots)
            {
                if (kv.Value.ContainsAB(abName))
                    kv.Value.DelAB(abName);
            }
            this.dirty = DateTime.Now - AppConst.ManifestSaveTime;
            Save();
        }

        /// <summary>
        /// Only the first change after a save sets the dirty time. A run of loads is therefore
        /// saved ManifestSaveTime after the first one, and the write is not pushed back by each
        /// later load.
        /// </summary>
        public void LoadFinish(string abName)
        {
            var slot = GetSlotByABName(abName);
            slot.LoadFinish(abName);
            if (dirty.Equals(DateTime.MinValue))
            {
                this.dirty = DateTime.Now;
            }
            Save();
        }

        /// <summary>
        /// force writes even when nothing is marked dirty, and AppConst.ManifestNoSave turns saving
        /// off entirely.
        /// </summary>
        public void Save(bool force = false)
        {
            if (AppConst.ManifestNoSave)
            {
                return;
            }

            if (dirty.Equals(DateTime.MinValue) && !force)
            {
                return;
            }

            var now = DateTime.Now;
            if (dirty + AppConst.ManifestSaveTime <= now || force)
            {
                Logger.Info("Save ResourceManifest {0}", now);
                // The text is captured now and written by a queued job; dirty is cleared when the
                // job is queued, not when the write completes.
                Singleton<JobManager>.Instance.AddHighJob(
                    Job.SaveFile(AppConst.ManifestPath, ToString()));
                dirty = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Looks in "common" first, then in the current language; a miss in both only triggers the
        /// assert and still returns the language slot.
        /// </summary>
        public IManifestSlot GetSlot(string name)
        {
            IManifestSlot slot;
            slot = this.slots["common"];
            if (slot.Contains(name))
                return slot;

            slot = this.slots[GetCurrentLanguage()];
            Logger.Assert(slot.Contains(name),
                "language [{0}] can not find slot by name {1}", GetCurrentLanguage(), name);
            return slot;
        }

        /// <summary>
        /// Returns the first match in dictionary enumeration order. ResourceManifestSlot.ContainsAB
        /// always returns false, so index slots never match here, and a miss asserts and returns
        /// null.
        /// </summary>
        public IManifestSlot GetSlotByABName(string abName)
        {
            foreach (var kv in slots)
            {
                if (kv.Value.ContainsAB(abName))
                    return kv.Value;
            }
            Logger.Assert(false, "can not find abName {0}", abName);
            return null;
        }

        public bool ContainsABName(string abName)
        {
            foreach (var kv in slots)
            {
                if (kv.Value.ContainsAB(abName))
                    return true;
            }
            return false;
        }

        public bool Contains(string name)
        {
            // Chooses "common" when it holds the name, otherwise the current language, which must
            // exist as a key.
            string lang = this.slots["common"].Contains(name) ? "common" : GetCurrentLanguage();
            return slots[lang].Contains(name);
        }

        public bool ContainsCode(string name)
        {
            string lang = this.slots["common"].Contains(name) ? "common" : GetCurrentLanguage();
            return slots[lang].Contains(name);
        }

        public IManifestSlot GetSlotByPath(string path)
        {
            foreach (var kv in slots)
            {
                if (kv.Value.ContainsPath(path))
                    return kv.Value;
            }
            return null;
        }

        public IManifestSlot GetSlotByLang(string lang)
        {
            if (!this.slots.ContainsKey(lang))
                return null;
            return this.slots[lang];
        }

        internal string GetPath(string name)
        {
            return GetSlot(name).GetPath(name);
        }

        /// <summary>
        /// Names must already be lower case, matching the keys the slots store.
        /// </summary>
        public string GetCodePath(string name)
        {
            Logger.Assert(name == name.ToLower(),
                   "argument name {0} must be lower case", name);
            return GetSlot(name)?.GetPath(name);
        }

        public string GetLongName(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetLongName(abName);
        }

        /// <summary>
        /// Builds ABPath/language/longName from the slot that owns the bundle. Example: a bundle in
        /// slot "en" gives ABPath + "/en/" + its long name.
        /// </summary>
        public string GetFullPathByABName(string abName)
        {
            var slot = GetSlotByABName(abName);
            return AppConst.ABPath + "/" + slot.GetLanguage() +
                "/" + GetLongName(abName);
        }

        public string GetFullPath(string name)
        {
            var abName = GetSlot(name).GetABName(name);
            return GetFullPathByABName(abName);
        }

        /// <summary>
        /// Finds the slot by path, then asks that slot whether the path is loaded; index slots
        /// report every path as loaded.
        /// </summary>
        internal bool IsLoadByPath(string path)
        {
            var slot = GetSlotByPath(path);
            return slot.IsLoadedByPath(path);
        }

        internal bool IsLoadedByName(string name)
        {
            var path = GetPath(name);
            Logger.Assert(path != null, "Loss {0}", name);
            return IsLoadByPath(path);
        }

        /// <summary>
        /// Collects matches from "common" and then from lang, which defaults to the current
        /// language, into the same dictionary.
        /// </summary>
        internal void GetNames(string pattern, Dictionary<string, int> dic, string lang = null)
        {
            slots["common"].GetNames(pattern, dic);
            slots[lang ?? GetCurrentLanguage()].GetNames(pattern, dic);
        }

        internal long GetSize(string abName)
        {
            var slot = GetSlotByABName(abName);
            var meta = slot.GetFileMeta(abName);
            return meta.len;
        }

        /// <summary>
        /// Adds the uint sizes of "common" and the current language only; other languages are not
        /// counted.
        /// </summary>
        public uint GetTotalSize()
        {
            uint size = 0;
            size += this.slots["common"].GetTotalSize();
            size += this.slots[GetCurrentLanguage()].GetTotalSize();
            return size;
        }

        public uint GetFinishedSize()
        {
            uint size = 0;
            size += this.slots["common"].GetFinishedSize();
            size += this.slots[GetCurrentLanguage()].GetFinishedSize();
            return size;
        }

        /// <summary>
        /// Takes the remote budget and version, trims disk files with DelExceed, then reconciles
        /// each local language. Downloaded languages merge and collect the files that need
        /// fetching; other languages are deleted or merged without collecting, depending on
        /// AppConst.DelOtherLangRes. Returns the list of FileMeta to download.
        /// </summary>
        public List<FileMeta> Merge(ResourceManifest manifest)
        {
            this.maxFileSize = manifest.maxFileSize;
            DelExceed(this.maxFileSize);
            var metas = new List<FileMeta>();
            var langs = ListPool<string>.Pop();
            this.version = manifest.GetBuildVersion();
            foreach (var kv in this.slots)
            {
                var lang = kv.Key;
                var slot = manifest.GetSlotByLang(kv.Key);
                if (slot == null)
                {
                    // Languages the remote manifest lacks are collected here and removed after the
                    // loop, because removing from slots while enumerating it would throw.
                    langs.Add(lang);
                    continue;
                }

                if (AppConst.DownLoadAllLang)
                {
                    kv.Value.Merge(slot, metas);
                }
                else if (lang == GetCurrentLanguage()
                    || lang == "common")
                {
                    kv.Value.Merge(slot, metas);
                }
                else
                {
                    if (AppConst.DelOtherLangRes)
                    {
                        kv.Value.Del();
                    }
                    else
                    {
                        kv.Value.Merge(slot, null);
                    }
                }
            }

            foreach (var lang in langs)
            {
                this.slots.Remove(lang);
            }

            foreach (var kv in manifest.slots)
            {
                var lang = kv.Key;
                if (!this.slots.ContainsKey(lang))
                {
                    // A new remote language adopts the remote slot object itself; merging it into
                    // itself for the current language lists all its files for download.
                    this.slots.Add(lang, kv.Value);
                    if (lang == GetCurrentLanguage())
                        kv.Value.Merge(kv.Value, metas);
                }
            }

            ListPool<string>.Push(langs);
            return metas;
        }

        /// <summary>
        /// One candidate file for DelExceed: normalised path, byte size and last access time.
        /// </summary>
        public struct FileTime
        {
            public string path;
            public long size;
            public DateTime time;
        }
        /// <summary>
        /// Deletes the least recently accessed files until the kept total fits maxSize, and returns
        /// the bytes chosen for deletion. Example: maxSize 100, protected files 20 bytes,
        /// candidates oldest to newest 30, 40, 50. Walking from the newest gives 70 and then 110,
        /// which exceeds 100 at index 1, so the two oldest files (30 and 40) are chosen.
        /// </summary>
        public long DelExceed(long maxSize)
        {
            var files = Directory.GetFiles(
                UnityEngine.Application.persistentDataPath,
                "*", SearchOption.AllDirectories);
            var list = new List<FileTime>(files.Length);
            long sizeTotal = 0;
            foreach (var path in files)
            {
                // Manifest files, and branch files unless AppConst.DelCurrentBranch is set, count
                // toward the total but are never candidates.
                if (path.EndsWith(AppConst.ManifestName) ||
                    path.EndsWith(AppConst.ManifestTmp) ||
                    (path.Contains(AppConst.BranchPath) && !AppConst.DelCurrentBranch))
                {
                    sizeTotal += new FileInfo(path).Length;
                    continue;
                }
                var info = new FileInfo(path);
                list.Add(new FileTime
                {
                    path = path.Replace('\\', '/'),
                    size = info.Length,
                    time = info.LastAccessTime
                });
            }

            // Oldest access time first, so indices below needDel are the oldest files.
            list.Sort(new Comparison<FileTime>((a, b) => { return a.time.CompareTo(b.time); }));
            int needDel = 0;
            // Newest files are kept first; the first index that pushes the total over maxSize,
            // together with every older file, is marked for deletion.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var ft = list[i];
                sizeTotal += ft.size;
                if (sizeTotal > maxSize)
                {
                    needDel = i + 1;
                    break;
                }
            }

            sizeTotal = 0;
            var longNames = HashSetPool<string>.Pop(128);
            for (int i = 0; i < needDel; i++)
            {
                var ft = list[i];
                // Branch files are not removed from disk here; their file names go to each slot's
                // DelLongNames instead.
                if (ft.path.Contains(AppConst.BranchPath))
                {
                    longNames.Add(Path.GetFileName(ft.path));
                }
                else
                {
                    Core.FileStreamNI.fsni_remove(ft.path);
                }
                sizeTotal += ft.size;
            }
            foreach (var kv in slots)
            {
                var slot = kv.Value;
                slot.DelLongNames(longNames);
            }
            return sizeTotal;
        }

        internal List<string> GetDepended(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetDepended(abName);
        }

        internal string[] GetDepend(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetDepend(abName);
        }

        /// <summary>
        /// Fills the list only from slots that are downloaded (all of them, "common" or the current
        /// language); the other slots are repaired with null and add nothing.
        /// </summary>
        internal List<FileMeta> Repair()
        {
            var files = new List<FileMeta>();
            foreach (var kv in this.slots)
            {
                if (AppConst.DownLoadAllLang || kv.Key == "common" ||
                    kv.Key == GetCurrentLanguage())
                {
                    kv.Value.Repair(files);
                }
                else
                {
                    kv.Value.Repair(null);
                }
            }
            return files;
        }

        public FileMeta GetFileMeta(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetFileMeta(abName);
        }

        internal uint GetCrc(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetCrc(abName);
        }

        internal ulong GetOffset(string abName)
        {
            var slot = GetSlotByABName(abName);
            return slot.GetOffset(abName);
        }

        /// <summary>
        /// Replaces any existing file and lets every slot append its rows to the same stream.
        /// </summary>
        public void SaveCsv(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
            using (FileStream f = new FileStream(path,
                FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
            {
                foreach (var kv in this.slots)
                {
                    kv.Value.SaveCsv(f);
                }
                f.Flush(); f.Close();
            }
        }

        /// <summary>
        /// The returned list comes from ListPool, so the caller owns it.
        /// </summary>
        public List<FileMeta> DownLoadLang(string lang)
        {
            Logger.Assert(this.slots.ContainsKey(lang), "lang {0} not exist", lang);
            var metas = ListPool<FileMeta>.Pop(16);
            var slot = this.slots[lang];
            slot.DownLoad(metas);
            return metas;
        }

        /// <summary>
        /// Each line is sorted by whether the "common" slot holds it, and only the names found in
        /// "common" are passed to that slot's Adapt.
        /// </summary>
        public void Adapt(string[] lines)
        {
            var common = this.slots["common"];

            var commonNames = new List<string>();
            var sceneNames = new List<string>();
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if (common.Contains(line))
                    commonNames.Add(line);
                else sceneNames.Add(line);
            }
            foreach (var kv in slots)
            {
                if (kv.Key == "common")
                {
                    kv.Value.Adapt(commonNames);
                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by the caller affect this manifest.
        /// </summary>
        public Dictionary<string, IManifestSlot> GetSlots()
        {
            return this.slots;
        }
    }

}
