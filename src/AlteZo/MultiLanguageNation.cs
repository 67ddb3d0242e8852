/*
 * Holds one language's data: its name, the localized items keyed by LID, and two font tables. One
 * table maps a font key to a normal font file, the other to a TextMeshPro sdf and material pair.
 * load and save move the name and font tables to and from JSON. Items come separately from
 * per-type dictionary files that loadPrefabDictionary reads and saveDictionary writes. Item edits
 * mark the data dirty, and the constructor creates every collection, so the accessors never meet a
 * null one.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;
using System.Linq;

namespace AlteZo
{
    /// <summary>
    /// 多语言包
    /// </summary>
    [System.Serializable]
    public class MultiLanguageNation
    {
        public string languageName;    //语言名                
        /// <summary>
        /// Maps each item type to the middle part of its dictionary file name. loadPrefabDictionary
        /// loops over this map, so a type missing here is never loaded.
        /// </summary>
        private Dictionary<MultiLanguageItem.TYPE, string> dictionaryFiles;
        public struct TMPSetting
        {
            public string sdf;
            public string mat;
        }

        private Dictionary<string, MultiLanguageItem> items;      //中英文对照
        private Dictionary<string, string> fontsNormal;
        private Dictionary<string, TMPSetting> fontsTMP;

        /// <summary>
        /// Set by item edits and cleared by loadPrefabDictionary; saveDictionary writes only when
        /// it is set or forceSave is passed.
        /// </summary>
        private bool saveDirty = false;

        public void load(JsonData json)
        {
            // The name is replaced only when the field holds a string; otherwise the previous name
            // stays.
            if (json["languageName"].IsString)
            {
                this.languageName = json["languageName"].ToString();
            }
            if (json.ContainsKey("fontNormalValues"))
            {
                var listfonts = json["fontNormalValues"];
                if (listfonts.IsArray)
                {
                    for (int i = 0; i < listfonts.Count; ++i)
                    {
                        // Each entry is parsed on its own, so a malformed one, such as one lacking
                        // key or ttf, is logged and skipped while the rest still load. A repeated
                        // key overwrites the earlier value.
                        try
                        {
                            var jsonItem = listfonts[i];
                            fontsNormal[jsonItem["key"].ToString()] = jsonItem["ttf"].ToString();
                        }
                        catch
                        {
                            Logger.LogError("failed to parse json:" + listfonts[i].ToJson());
                        }
                    }
                }
            }
            if (json.ContainsKey("fontTMPValues"))
            {
                var listfonts = json["fontTMPValues"];
                if (listfonts.IsArray)
                {
                    for (int i = 0; i < listfonts.Count; ++i)
                    {
                        try
                        {
                            var jsonItem = listfonts[i];
                            // sdf and mat default to empty, so an entry with only a key still
                            // stores a setting. An empty mat later makes MultiLanguageTMP derive
                            // the material from the text's current one.
                            TMPSetting setting = new TMPSetting() { sdf = "", mat = "" };
                            if (jsonItem.ContainsKey("sdf"))
                            {
                                setting.sdf = listfonts[i]["sdf"].ToString();
                            }
                            if (jsonItem.ContainsKey("mat"))
                            {
                                setting.mat = listfonts[i]["mat"].ToString();
                            }
                            fontsTMP[jsonItem["key"].ToString()] = setting;
                        }
                        catch
                        {
                            Logger.LogError("failed to parse json:" + listfonts[i].ToJson());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the name and the font tables, not the items. Each font table is added only
        /// when it is non-empty, which load accepts because it treats both keys as optional.
        /// </summary>
        public JsonData save()
        {
            var ret = new JsonData();
            ret["languageName"] = this.languageName;

            if (fontsNormal != null)
            {
                var listfonts = new JsonData();
                listfonts.SetJsonType(JsonType.Array);
                foreach (var item in this.fontsNormal)
                {
                    var jsonItem = new JsonData();
                    jsonItem["key"] = item.Key;
                    jsonItem["ttf"] = item.Value;
                    listfonts.Add(jsonItem);
                }
                if (listfonts.Count > 0)
                {
                    ret["fontNormalValues"] = listfonts;
                }
            }
            if (fontsTMP != null)
            {
                var listfonts = new JsonData();
                listfonts.SetJsonType(JsonType.Array);
                foreach (var item in this.fontsTMP)
                {
                    var jsonItem = new JsonData();
                    jsonItem["key"] = item.Key;
                    jsonItem["sdf"] = item.Value.sdf;
                    jsonItem["mat"] = item.Value.mat;
                    listfonts.Add(jsonItem);
                }
                if (listfonts.Count > 0)
                {
                    ret["fontTMPValues"] = listfonts;
                }
            }
            return ret;
        }

        /// <summary>
        /// 文本字库的操作
        /// </summary>
        public Dictionary<string, string> getfontsNormal()
        {
            return fontsNormal;
        }
        /// <summary>
        /// addFontNormal and changeFontNormal both add or overwrite the key's file.
        /// </summary>
        public void addFontNormal(string font, string value)
        {
            fontsNormal[font] = value;
        }
        public void removeFontNormal(string font)
        {
            if (fontsNormal.ContainsKey(font))
            {
                fontsNormal.Remove(font);
            }
        }
        public void changeFontNormal(string font, string value)
        {
            fontsNormal[font] = value;
        }

        /// <summary>
        /// 文本字库的操作
        /// </summary>
        public Dictionary<string, TMPSetting> getfontsTMP()
        {
            return fontsTMP;
        }
        public void addFontTMP(string font, string sdf, string mat)
        {
            changeFontTMP(font, sdf, mat);
        }
        public void removeFontTMP(string font)
        {
            if (fontsTMP.ContainsKey(font))
            {
                fontsTMP.Remove(font);
            }
        }
        /// <summary>
        /// Skips the write when the key already holds the same sdf and mat; otherwise it stores a
        /// new setting, which addFontTMP relies on for both adding and replacing.
        /// </summary>
        public void changeFontTMP(string font, string sdf, string mat)
        {
            if (fontsTMP.ContainsKey(font) && fontsTMP[font].sdf == sdf && fontsTMP[font].mat == mat)
            {
                return;
            }
            this.fontsTMP[font] = new TMPSetting() { sdf = sdf, mat = mat };
        }

        /// <summary>
        /// 对应文本字典的操作  
        /// </summary>
        public int getItemCount()
        {
            return this.items.Count;
        }


        /// <summary>
        /// Returns null rather than throwing for an unknown uid; MultiLanguageManager.getItem
        /// builds on this.
        /// </summary>
        public MultiLanguageItem getItem(string uid)
        {
            if (items.ContainsKey(uid))
            {
                return items[uid];
            }
            else
            {
                return null;
            }
        }

        public Dictionary<string, MultiLanguageItem> getItems()
        {
            return items;
        }

        /// <summary>
        /// An existing entry is replaced by a new object that keeps the old type when type is
        /// UNKNOWN, and the old plusInfo or value when those are null. New entries get "" for null
        /// text. Example: setItem("a", UNKNOWN, "Hi") on {TEXT, plus "x"} yields {TEXT, "x", "Hi"}.
        /// </summary>
        public void setItem(string uid, MultiLanguageItem.TYPE type, string value = null, string plus = null)
        {
            if (uid.IsNullOrEmpty())
            {
                return;
            }
            if (items.ContainsKey(uid))
            {
                items[uid] = new MultiLanguageItem()
                {
                    LID = uid,
                    type = type == MultiLanguageItem.TYPE.UNKNOWN ? items[uid].type : type,
                    plusInfo = plus == null ? items[uid].plusInfo : plus,
                    value = value == null ? items[uid].value : value,
                };
            }
            else
            {
                items.Add(uid, new MultiLanguageItem()
                {
                    LID = uid,
                    type = type,
                    plusInfo = plus == null ? "" : plus,
                    value = value == null ? "" : value,
                });
            }

            saveDirty = true;
        }

        public void removeItem(string uid)
        {
            if (items.ContainsKey(uid))
            {
                items.Remove(uid);
            }
            saveDirty = true;
        }

        public void removeItem(MultiLanguageItem.TYPE type)
        {
            // Keys are collected first and removed afterwards because a Dictionary can't be
            // changed while it is being enumerated.
            List<string> lidlist = new List<string>();
            foreach (var item in items)
            {
                if (item.Value.type == type)
                {
                    lidlist.Add(item.Key);
                }
            }

            foreach (var lid in lidlist)
            {
                items.Remove(lid);
            }
            saveDirty = true;
        }

        public void setDirty()
        {
            saveDirty = true;
        }

        /// <summary>
        /// Rebuilds items from each type's dictionary file, or from the base files when isBase is
        /// true, and skips files absent from the manifest. It ends with saveDirty cleared because
        /// the items now match the files.
        /// </summary>
        public void loadPrefabDictionary(bool isBase = false)
        {
            // A nation with no name has no file names to build, so its items are left as they are.
            if (this.languageName == "")
            {
                return;
            }

            // Clearing first drops entries that are missing from the files instead of keeping them
            // from an earlier load.
            items.Clear();
            foreach (var kv in dictionaryFiles)
            {
                string file = getDictionaryFile(kv.Key, isBase);
                if (!ResourceManager.Instance.manifest.Contains(file))
                    continue;
                // Each entry's type comes from the file it was read from, passed as kv.Key, not
                // from the entry itself.
                foreach (var item in JsonMapper.ToObject<MultiLanguageItem[]>(ResourceManager.Instance.LoadStringFromFile(file)))
                    setItem(item.LID, kv.Key, item.value, item.plusInfo);
            }
            saveDirty = false;
        }

        /// <summary>A dictionary's file: "english_textdict.txt", the base's "languagedictbase_textdict.txt".</summary>
        private string getDictionaryFile(MultiLanguageItem.TYPE type, bool isBase)
        {
            return ((isBase ? MultiLanguageManager.SETTINT_DICT_BASE : languageName) + "_" + dictionaryFiles[type] + ".txt").ToLower();
        }

        public void saveAllDictionary(bool forceSave = false, bool isBase = false)
        {
            saveDictionary(MultiLanguageItem.TYPE.TEXT, forceSave, isBase);
            saveDictionary(MultiLanguageItem.TYPE.RESOURCE, forceSave, isBase);
            saveDictionary(MultiLanguageItem.TYPE.CODE, forceSave, isBase);
        }

        /// <summary>Writes the items of a type, in the form loadPrefabDictionary reads, under SETTINT_PATH.</summary>
        public void saveDictionary(MultiLanguageItem.TYPE type, bool forceSave = false, bool isBase = false)
        {
            if (!saveDirty && !forceSave)
                return;
            // Application.dataPath + "/../" leads to the project root, so the file lands in the
            // SETTINT_PATH folder. The directory is created before writing.
            string path = Application.dataPath + "/../" + MultiLanguageManager.SETTINT_PATH + getDictionaryFile(type, isBase);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            // Only items of this type are written, and saveDirty is left set, so the later types
            // in saveAllDictionary are written too.
            items.Values.Where(i => i.type == type).ToArray().SaveToFile(path);
        }


        /// <summary>
        /// A memberwise copy shares its dictionaries with the original, so edits to items or fonts
        /// through the copy show up in both.
        /// </summary>
        public MultiLanguageNation CopyTo()
        {
            return this.MemberwiseClone() as MultiLanguageNation;
        }
        /// <summary>
        /// Empties every collection but keeps the instances, so the object afterwards behaves as an
        /// empty nation.
        /// </summary>
        public void Dispose()
        {
            dictionaryFiles.Clear();
            items.Clear();
            fontsNormal.Clear();
            fontsTMP.Clear();
        }

        public MultiLanguageNation()
        {
            languageName = "";
            dictionaryFiles = new Dictionary<MultiLanguageItem.TYPE, string>()
                {
                    { MultiLanguageItem.TYPE.TEXT, "TextDict" },
                    { MultiLanguageItem.TYPE.CODE, "CodeDict" },
                    { MultiLanguageItem.TYPE.RESOURCE, "ResDict" },
                };
            items = new Dictionary<string, MultiLanguageItem>();
            this.fontsNormal = new Dictionary<string, string>();
            this.fontsTMP = new Dictionary<string, TMPSetting>();
        }
    }
}
