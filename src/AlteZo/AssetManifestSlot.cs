/*
 * Holds one language's bundle manifest: a list of FileMeta entries plus lookup tables built from
 * it. name2path maps lower-case file names, and stripped bundle names, to a stored path.
 * resAbNames maps file paths and bundle names to an index into fileMetas, so reordering fileMetas
 * (Adapt) or replacing it (Merge) must rebuild or replace that table as well. depends and
 * dependeds hold forward and reverse bundle dependencies, and atlas maps each atlas member name to
 * its atlas name. The loaded flag on each FileMeta is cleared when files are deleted or found
 * missing, set by LoadFinish, and read by the size and download helpers.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AlteZo
{
    public class AssetManifestSlot : IManifestSlot
	{
        /// <summary>
        /// Language folder name under AppConst.ABPath; the value "common" turns off suffix
        /// stripping of bundle names.
        /// </summary>
        string lang;
        public List<FileMeta> fileMetas;
        /// <summary>
        /// Filled only for bundles that had at least one file at construction.
        /// </summary>
        private Dictionary<string, string[]> depends;
        /// <summary>
        /// Reverse map from a bundle to the bundles that list it as a dependency, built from the
        /// full depends argument rather than the filtered copy.
        /// </summary>
        private Dictionary<string, List<string>> dependeds;
        /// <summary>
        /// Inverted from the constructor's atlas argument: each member name maps to the atlas key
        /// it was listed under.
        /// </summary>
        private Dictionary<string, string> atlas;
        /// <summary>
        /// Values are positions in fileMetas, valid only for the current order of that list.
        /// </summary>
        private Dictionary<string, int> resAbNames;
        private Dictionary<string, string> name2path;

        /// <summary>
        /// Looks the bundle up by name, clears its loaded flag and deletes its file under the
        /// meta's own language folder if the file exists.
        /// </summary>
        public void DelAB(string abName)
        {
            FileMeta meta = fileMetas[resAbNames[abName]];
            meta.loaded = false;
            string fullPath = AppConst.ABPath + "/" + meta.GetLanguage() + "/" + meta.GetLongName();
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
        }
        /// <summary>
        /// Clears loaded and deletes the file for every meta whose long name is in the set.
        /// </summary>
        public void DelLongNames(HashSet<string> longName)
        {
            for(int i = 0;i < fileMetas.Count;i++)
            {
                var meta = fileMetas[i];
                if (longName.Contains(meta.GetLongName()))
                {
                    meta.loaded = false;
                    File.Delete(AppConst.ABPath + "/" + meta.GetLanguage() + "/" + meta.GetLongName());
                    fileMetas[i] = meta;
                }
            }
        }

        /// <summary>
        /// Builds the lookup tables from fileMetas. File names are lower-cased for name2path; on a
        /// clash the first path wins and a warning is logged. resAbNames.Add throws if the same
        /// file path appears twice.
        /// </summary>
        public AssetManifestSlot(string lang,List<FileMeta> fileMetas, Dictionary<string, string[]> depends, Dictionary<string, string[]> atlas)
        {
            this.lang = lang;

            this.fileMetas = fileMetas;
            this.resAbNames = DictionaryPool<string , int>.Pop();
            this.name2path = DictionaryPool<string, string>.Pop();
            this.depends = DictionaryPool<string, string[]>.Pop();
            string suffix = "_" + lang;
            for (int i = 0; i < fileMetas.Count; i++)
            {
                var meta = fileMetas[i];
                string[] files = meta.files;
                for(int j = 0;j < files.Length;j++)
                {
                    string filePath = files[j];
                    var name = Path.GetFileName(filePath).ToLower();
                    if (!name2path.ContainsKey(name))
                    {
                        name2path.Add(name,filePath);
                    }
                    else
                    {
                        Logger.LogWarning("Index {0} , Duplicate File {1}|{2}" , i, name2path[name], filePath);
                    }
                    resAbNames.Add(filePath,i);
                }
                {
                    // For a language other than common, the "_lang" suffix is cut from the bundle
                    // name before its extension. With lang "en", "ui_en.ab" becomes "ui" plus
                    // ".ab", giving name2path["ui.ab"] = "ui_en.ab". resAbNames is keyed by the
                    // unstripped name.
                    string abName = meta.name;
                    if (!name2path.ContainsKey(abName))
                    {
                        string fixAbName = abName;
                        if(lang != "common")
                        {
                            var ext = Path.GetExtension(abName);
                            abName = Path.GetFileNameWithoutExtension(abName);
                            abName = abName.Substring(0 , abName.Length - suffix.Length) + ext;
                        }
                        if (!name2path.ContainsKey(abName))
                        {
                            name2path.Add(abName, fixAbName);
                        }
                        resAbNames.Add(fixAbName, i);
                    }
                }
 
                // Bundles with no files get no forward dependency entry.
                if (files.Length > 0 && depends.ContainsKey(meta.name))
                {
                    this.depends.Add(meta.name, depends[meta.name]);
                }
            }
            dependeds = new Dictionary<string, List<string>>();
            foreach (var kr in depends)
            {
                var deps = kr.Value;
                var self = kr.Key;
                for(int i = 0;i < deps.Length;i++ )
                {
                    var dep = deps[i];
                    List<string> parents;
                    if(!dependeds.TryGetValue(dep,out parents))
                    {
                        parents = new List<string>();
                        dependeds.Add(dep, parents);
                    }
                    parents.Add(self);
                }
            }
            // Dictionary.Add throws if one member name is listed under two atlases.
            this.atlas = new Dictionary<string , string>();
            foreach (var kr in atlas)
            {
                string key = kr.Key;
                string[] values = kr.Value;
                for(int i = 0;i< values.Length;i++)
                {
                    this.atlas.Add(values[i], key);
                }
            }
        }

        /// <summary>
        /// Reorders fileMetas so the bundles the given names need come first. For each name, its
        /// bundle is added, then that bundle's listed dependencies, skipping any already placed.
        /// For example, names [a.prefab] in bundle X with dependencies Y and Z give X, Y, Z first.
        /// All other metas follow, and resAbNames is rebuilt for the new positions.
        /// </summary>
        public void Adapt(List<string> names)
        {
            
            List<string> orders = ListPool<string>.Pop();
            var infos = DictionaryPool<string, FileMeta>.Pop();
            var allOrders = DictionaryPool<string, int>.Pop();
            ulong size = 0;
            for (int i = 0; i < names.Count; i++)
            {
                var name = names[i];
                {
                    var path = GetPath(name);
                    Logger.Assert(path != null , "ResourceManager:GetFilePath not have:{0}" , name);

                    var abName = GetABNameByPath(path);
                    Logger.Assert(abName != null , "ResourceManager:Adapt ab not have:{0}" , name);
                    Logger.Assert(abName.Trim() != "" , "ResourceManager:Adapt ab can not be null:{0}" , name);
                    if (!allOrders.ContainsKey(abName))
                    {
                        orders.Add(abName);
                        allOrders.Add(abName,1);
                    }

                    var abDepends = GetDepend(abName);
                    if (abDepends != null)
                    {
                        foreach(var abDepend in abDepends)
                        {
                            if (!allOrders.ContainsKey(abDepend))
                            {
                                Logger.Assert(abDepend.Trim() != "" , "{0} depend can not be empty" , abName);
                                orders.Add(abDepend);
                                allOrders.Add(abDepend , 1);
                            }
                        }
                    }
                }
            }
            DictionaryPool<string, int>.Push(allOrders);
            var ordFileMetas = new List<FileMeta>();
            for (int i = 0; i < this.fileMetas.Count; i++)
            {
                var meta = this.fileMetas[i];
                {
                    var name = meta.name;
                    infos.Add(name, meta);
                }
            }

            for (int i = 0; i < orders.Count; i++)
            {
                var name = orders[i];
                // Throws KeyNotFoundException if an ordered bundle name has no FileMeta.
                var file = infos[name];
                ordFileMetas.Add(file);
                infos.Remove(name);
                size += file.len;
            }

            Logger.Info("有序大小" , size);

            // The unneeded bundles are appended in the dictionary's enumeration order.
            foreach (var kv in infos)
            {
                ordFileMetas.Add(kv.Value);
            }
            this.fileMetas = ordFileMetas;

            DictionaryPool<string , FileMeta>.Push(infos);
            ListPool<string>.Push(orders);

            //重新構建資源映射表
            resAbNames.Clear();
            string suffix = "_" + lang;
            for (int i = 0; i < this.fileMetas.Count; i++)
            {
                var meta = this.fileMetas[i];
                for (int j = 0; j < meta.files.Length; j++)
                {
                    resAbNames.Add(meta.files[j], i);
                }
                {
                    string filePath = meta.name;
                    string fixPath = filePath;
                    if(lang != "common")
                    {
                        var ext = Path.GetExtension(filePath);
                        filePath = Path.GetFileNameWithoutExtension(filePath);
                        filePath = filePath.Substring(0, filePath.Length - suffix.Length) + ext;
                    }
                    // The bundle name itself is indexed unless it is already present as a file
                    // path. name2path holds paths, not indexes, so it needs no rebuild.
                    if (!resAbNames.ContainsKey(fixPath))
                    {
                        resAbNames.Add(fixPath, i);
                    }
                }
            }
        }

        public string GetLanguage()
        {
            return lang;
        }

        /// <summary>
        /// Writes the language, the meta count and one line per meta. Then come the dependency
        /// count and one "index:depIndex*depIndex" line per entry, using positions from resAbNames.
        /// For example, the bundle at 3 depending on those at 0 and 5 writes "3:0*5", and unknown
        /// dependencies are warned about and dropped. Last comes the atlas count and one
        /// "atlas:member*member" line per atlas.
        /// </summary>
        public void ToString(StringBuilder sb)
        {
            sb.AppendLine(lang);
            sb.AppendLine(this.fileMetas.Count.ToString());
            for (int i = 0; i < fileMetas.Count; i++)
            {
                sb.AppendLine(fileMetas[i].ToString());
            }
            sb.AppendLine(this.depends.Count.ToString());
            foreach (var kr in depends)
            {
                var values = ListPool<string>.Pop();
                foreach(var dep in kr.Value)
                {
                    if (!resAbNames.ContainsKey(dep))
                    {
                        Logger.LogWarning("Loss {0}" , dep);
                        continue;
                    }
                    values.Add(resAbNames[dep].ToString());
                }
                sb.AppendLine(resAbNames[kr.Key] + ":" + string.Join("*", values.ToArray()));
                ListPool<string>.Push(values);
            }
            var atlasNamesByAB = new Dictionary<string, List<string>>();
            foreach (var kr in atlas)
            {
                var atName = kr.Key;
                var abName = kr.Value;
                if (!atlasNamesByAB.ContainsKey(abName))
                {
                    var atlasNames = new List<string>();
                    atlasNames.Add(atName);
                    atlasNamesByAB.Add(abName , atlasNames);
                }
                else
                {
                    atlasNamesByAB[abName].Add(atName);
                }
            }
            sb.AppendLine(atlasNamesByAB.Count.ToString());
            foreach (var kr in atlasNamesByAB)
            {
                sb.AppendLine(kr.Key + ":" + string.Join("*", kr.Value.ToArray()));
            }
        }

        /// <summary>
        /// True when every dependency of the dependency is either abName itself or already in
        /// abName's own list.
        /// </summary>
        private bool Contains(string abName , string[] abDepends,string[] depDepends)
        {
            var dict = DictionaryPool<string , bool>.Pop();
            foreach(var dep in abDepends)
            {
                dict.Add(dep, true);
            }
            dict.Add(abName, true);
            foreach (var depDepend in depDepends)
            {
                if (!dict.ContainsKey(depDepend))
                {
                    return false;
                }
            }
            return true;
        }
        private bool Contains(string[] arr, string s)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i] == s)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each direct dependency that has its own list, asserts that list is covered by the
        /// depending bundle's list.
        /// </summary>
        private void CheckDepend()
        {
            foreach (var kr in depends)
            {
                foreach (var dep in kr.Value)
                {
                    if (depends.ContainsKey(dep))
                    {
                        Logger.Assert(Contains(kr.Key , kr.Value, depends[dep]) , "Depend Error:{0}->{1}" , kr.Key , dep);
                    }
                }
            }
        }
        /// <summary>
        /// Asserts that no two bundles list each other as direct dependencies.
        /// </summary>
        private void CheckCircleDepend()
        {
            foreach (var kr in depends)
            {
                foreach (var dep in kr.Value)
                {
                    if (depends.ContainsKey(dep))
                    {
                        Logger.Assert(!Contains(depends[dep], kr.Key) , "CircleDepend Error:{0}<->{1}" , kr.Key , dep);
                    }
                }
            }
        }
        /// <summary>
        /// Compares the incoming slot's metas with this slot's by bundle name. A changed md5, an
        /// unloaded bundle or a new bundle is added to files, which may be null. For an unchanged
        /// md5, the loaded flag is carried over onto the incoming meta. Bundles that were loaded
        /// here and not kept loaded are then deleted from disk. Finally every table is taken from
        /// the incoming slot, but lang stays as it was.
        /// </summary>
        public void Merge(IManifestSlot slot, List<FileMeta> files)
        {
            AssetManifestSlot manifest = slot as AssetManifestSlot;
            var fileMetas = manifest.fileMetas;

            Dictionary<string , int> oldAbNames = new Dictionary<string, int>();
            for(int i = 0;i < this.fileMetas.Count;i++)
            {
                var meta = this.fileMetas[i];
                if (meta.loaded)
                {
                    // Starts as every loaded bundle; entries are removed only when the incoming
                    // meta keeps it loaded with the same md5.
                    oldAbNames.Add(meta.name , 1);
                }
            }
            for (int i = 0; i < fileMetas.Count; i++)
            {
                var meta = fileMetas[i];
                var abName = meta.name;
                if (ContainsAB(abName))
                {
                    var oldMeta = this.fileMetas[resAbNames[abName]];
                    // For example, X loaded with md5 m1 and incoming m2: X goes into files, loaded
                    // becomes false, and X stays in oldAbNames, so its old file is deleted below.
                    if (oldMeta.md5 != meta.md5)
                    {
                        files?.Add(meta);
                        meta.loaded = false;
                    }
                    else
                    {
                        meta.loaded = oldMeta.loaded;
                        if (!meta.loaded)
                        {
                            files?.Add(meta);
                        }
                        else
                        {
                            oldAbNames.Remove(abName);
                        }
                    }
                }
                else
                {
                    Logger.Info("New Resource {0}" , abName);
                    files?.Add(meta);
                }
            }
            // Must run before the tables are replaced, because GetLongName resolves through this
            // slot's current resAbNames and fileMetas.
            foreach(var kv in oldAbNames)
            {
                string longName = AppConst.ABPath + "/" + lang + "/" + GetLongName(kv.Key);
                Logger.Info("Delete old Resource {0}" , longName);
                File.Delete(longName);
            }
            this.fileMetas = manifest.fileMetas;
            this.depends = manifest.depends;
            this.dependeds = manifest.dependeds;
            this.name2path = manifest.name2path;
            this.resAbNames = manifest.resAbNames;
            this.atlas = manifest.atlas;
        }
        /// <summary>
        /// Sums in uint, which wraps in an unchecked context once the total passes uint.MaxValue.
        /// </summary>
        public uint GetTotalSize()
        {
            uint size = 0;
            var files = fileMetas;
            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i];
                size += file.len;
            }
            return size;
        }

        /// <summary>
        /// Deletes every top-level file in the language folder, including the manifest files that
        /// CheckLocal skips; Directory.GetFiles throws if the folder does not exist.
        /// </summary>
        public void Del()
        {
            var files = Directory.GetFiles(AppConst.ABPath + "/" + lang , "*.*",SearchOption.TopDirectoryOnly);
            for (int i = 0; i < files.Length; i++)
            {
                File.Delete(files[i]);
            }
        }

        public uint GetFinishedSize()
        {
            uint size = 0;
            var files = fileMetas;
            for (int i = 0; i < files.Count; i++)
            {
                var file = files[i];
                if (file.loaded) size += file.len;
            }
            return size;
        }
        /// <summary>
        /// Writes one "name,len" line per meta, sorted with the default string comparer.
        /// ASCIIEncoding replaces non-ASCII characters with '?', and lenDict.Add throws on a
        /// duplicate bundle name.
        /// </summary>
        public void SaveCsv(FileStream f)
        {
            List<string> names = ListPool<string>.Pop(fileMetas.Count);
            Dictionary<string , uint> lenDict = DictionaryPool<string , uint>.Pop();
            for(int i = 0;i < fileMetas.Count;i++)
            {
                var file = fileMetas[i];
                names.Add(file.name);
                lenDict.Add(file.name, file.len);
            }

            names.Sort();

            for(int i = 0;i < names.Count;i++)
            {
                ASCIIEncoding asciiEncode = new ASCIIEncoding();
                byte[] byteArray = asciiEncode.GetBytes(names[i]);
                f.Write(byteArray, 0, byteArray.Length);
                byteArray = asciiEncode.GetBytes(",");
                f.Write(byteArray, 0, byteArray.Length);
                byteArray = asciiEncode.GetBytes(lenDict[names[i]].ToString());
                f.Write(byteArray, 0, byteArray.Length);
                byteArray = asciiEncode.GetBytes("\n");
                f.Write(byteArray, 0, byteArray.Length);
            }
            ListPool<string>.Push(names);
            DictionaryPool<string, uint>.Push(lenDict);

        }
        /// <summary>
        /// Reconciles the folder with the metas. Loaded metas whose long name is on disk are ticked
        /// off, and loaded metas whose file is absent lose their flag. Every other file except the
        /// manifest and its temp copy is removed.
        /// </summary>
        public void CheckLocal()
        {
            string path = AppConst.ABPath + "/" + lang;
            var files = Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly);
            var allFiles = DictionaryPool<string, int>.Pop();
            for (int i = 0; i < files.Length; i++)
            {
                string fileName = Path.GetFileName(files[i]);
                if (fileName != AppConst.ManifestName && fileName != AppConst.ManifestTmp)
                {
                    allFiles.Add(fileName, 1);
                }
            }

            //删除残留文件
            for (int i = 0; i < fileMetas.Count; i++)
            {
                var file = fileMetas[i];
                string longName = file.GetLongName();
                if (file.loaded)
                {
                    if (allFiles.ContainsKey(longName))
                    {
                        allFiles.Remove(longName);
                    }
                    else
                    {
                        //文件不在本地
                        file.loaded = false;
                    }
                }
            }
            foreach (var kv in allFiles)
            {
                Core.FileStreamNI.fsni_remove(path + "/" + kv.Key);
            }
            DictionaryPool<string, int>.Push(allFiles);
        }
        /// <summary>
        /// Empties the language folder, or creates it, and appends every meta to res when res is
        /// given; loaded flags are left unchanged.
        /// </summary>
        public void Repair(List<FileMeta> res)
        {
            string path = AppConst.ABPath + "/" + lang;
            if (Directory.Exists(path))
            {
                var files = Directory.GetFiles(path , "*.*",SearchOption.TopDirectoryOnly);
                for(int i = 0;i < files.Length;i++)
                {
                    Core.FileStreamNI.fsni_remove(files[i]);
                }
            }
            else
            {
                Directory.CreateDirectory(path);
            }
            if (res != null)
            {
                for (int i = 0; i < fileMetas.Count; i++)
                {
                    res.Add(fileMetas[i]);
                }
            }
        }
        public void LoadFinish(string abName)
        {
            // Accepts either a bundle name or a file path, since resAbNames holds both.
            fileMetas[this.resAbNames[abName]].loaded = true;
        }
        public bool IsAtlas(string name)
        {
            return atlas.ContainsKey(name);
        }
        /// <summary>
        /// Returns the lua entries among name2path keys, which are lower-case file names and
        /// stripped bundle names, not full paths.
        /// </summary>
        public string[] GetCodes()
        {
            List<string> codes = ListPool<string>.Pop(256);
            foreach (var kv in name2path)
            {
                var name = kv.Key;
                if(name.EndsWith(".lua"))
                {
                    codes.Add(name);
                }
            }
            string[] realcodes = codes.ToArray();
            ListPool<string>.Push(codes);
            return realcodes;
        }
        /// <summary>
        /// True when the name is an atlas member or a name2path key.
        /// </summary>
        public bool Contains(string name)
        {
            Logger.Assert(name == name.ToLower() , "argument name {0} must be lower case" , name);
            string atlasReal;
            if(null != atlas && atlas.TryGetValue(name , out atlasReal))
            {
                return true;
            }
            return name2path.ContainsKey(name);
        }
        public bool ContainsAB(string abName)
        {
            return resAbNames.ContainsKey(abName);
        }
        public bool ContainsPath(string path)
        {
            return resAbNames.ContainsKey(path);
        }
        /// <summary>
        /// An atlas member name is first replaced by its atlas name, and that name is resolved
        /// through name2path; an unknown name returns null.
        /// </summary>
        public string GetPath(string name)
        {
            Logger.Assert(name == name.ToLower() , "argument name {0} must be lower case" , name);
            string realpath;
            if (atlas != null && atlas.TryGetValue(name, out realpath))
            {
                name = realpath;
            }
            if(!name2path.ContainsKey(name)) return null;
            return name2path[name];
        }
        /// <summary>
        /// files.Add throws if a matching name is already present in the caller's dictionary.
        /// </summary>
        public void GetNames(string pattern, Dictionary<string, int> files)
        {
            foreach (var kv in name2path)
            {
				var name = kv.Key;
                if (name.EndsWith(pattern))
                {
                    files.Add(name , 1);
                }
            }
        }
        public uint GetCrc(string abName)
        {
            return fileMetas[resAbNames[abName]].crc;
        }
        public ulong GetOffset(string abName)
        {
            return fileMetas[resAbNames[abName]].offset;
        }
        /// <summary>
        /// Resolves either a file path or a bundle name to the name of the bundle that owns it.
        /// </summary>
        public string GetABNameByPath(string path)
        {
            Logger.Assert(resAbNames.ContainsKey(path), "can not find path {0}", path);

            return fileMetas[resAbNames[path]].name;
        }

        /// <summary>
        /// Adds the bundle and its direct dependencies, keyed by long name, only if they are not
        /// loaded and not already present. Repeated calls therefore accumulate a download total
        /// without counting any bundle twice.
        /// </summary>
        public void GetDownSize(string path , Dictionary<string , uint> sizes)
        {
            string abName = GetABNameByPath(path);
            var fileMeta = GetFileMeta(abName);
            if(!fileMeta.loaded && !sizes.ContainsKey(fileMeta.GetLongName()))
            {
                sizes.Add(fileMeta.GetLongName(), fileMeta.len);
            }
            var allDepends = GetDepend(abName);
            if (allDepends != null)
            {
                for(int i = 0;i < allDepends.Length;i++)
                {
                    fileMeta = GetFileMeta(allDepends[i]);
                    if(!fileMeta.loaded && !sizes.ContainsKey(fileMeta.GetLongName()))
                    {
                        sizes.Add(fileMeta.GetLongName(), fileMeta.len);
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 when AppConst.UseResources is set, because no bundle sizes apply then.
        /// </summary>
        public long GetSizeByPath(string path)
        {
            if(AppConst.UseResources)
            {
                return 0;
            }
            return fileMetas[resAbNames[path]].len;
        }
        /// <summary>
        /// With AppConst.UseResources set, the resolved path is returned in place of a bundle name.
        /// </summary>
        public string GetABName(string name)
        {
            string path = GetPath(name);
            if(AppConst.UseResources)
            {
                return path;
            }
            return GetABNameByPath(path);
        }
        public FileMeta GetFileMeta(string abName)
        {
            return fileMetas[resAbNames[abName]];
        }
        public string GetLongName(string abName)
        {
            return fileMetas[resAbNames[abName]].GetLongName();
        }
        /// <summary>
        /// Returns null, not an empty array, for bundles with no dependency entry; callers check
        /// for null.
        /// </summary>
        public string[] GetDepend(string abName)
        {
            if (!depends.ContainsKey(abName)) return null;
            return depends[abName];
        }
        /// <summary>
        /// Returns null when no bundle depends on abName; the returned list is the stored one, not
        /// a copy.
        /// </summary>
        public List<string> GetDepended(string abName)
        {
            
            if (!dependeds.ContainsKey(abName))
            {
                return null;
            }
            return dependeds[abName];
        }

        public bool IsAssetBundleLoaded(string abName)
        {
            return fileMetas[resAbNames[abName]].loaded;
        }

        public bool IsLoadedByPath(string path)
        {
            return fileMetas[resAbNames[path]].loaded;
        }

        /// <summary>
        /// Appends every meta not yet loaded; files is not cleared first.
        /// </summary>
        public void DownLoad(List<FileMeta> files)
        {
            for(int i = 0;i < fileMetas.Count;i++)
            {
                if(!fileMetas[i].loaded)
                {
                    files.Add(fileMetas[i]);
                }
            }
        }

        /// <summary>
        /// Returns the live list, which Adapt and Merge replace wholesale, so a held reference can
        /// go stale.
        /// </summary>
        public List<FileMeta> GetFileMetas()
        {
            return fileMetas;
        }
    }
}
