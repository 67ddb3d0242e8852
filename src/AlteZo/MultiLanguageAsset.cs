/*
 * Holds localized text as a base dictionary plus one MultiLanguageNation per language;
 * currentLanguage picks which nation lookups use. load and save convert the whole set to and from
 * JSON with LitJson, and init fills the dictionaries from prefab data. The add and remove methods
 * grow or shrink the nation array by copying it. Lookups fall back from the current nation to the
 * base dictionary, while item edits and saves go to the base dictionary and then to each nation in
 * turn.
 */
using System;
using System.IO;
using UnityEngine;

namespace AlteZo
{
    public class MultiLanguageAsset
    {
        public MultiLanguageNation[] multiLanguageSets = new MultiLanguageNation[0];

        public string currentLanguage = "";

        public MultiLanguageNation baseDictionary = new MultiLanguageNation
        {
            languageName = "LanguageEditor"
        };

        /// <summary>
        /// Kept private so instances are created through the JSON constructor.
        /// </summary>
        private MultiLanguageAsset() { }

        public MultiLanguageAsset(string json)
        {
            load(json);
        }

        /// <summary>
        /// Empty input keeps the existing data and only makes sure the array is not null; input
        /// that is not a JSON object is ignored. Each field is applied only when it has the
        /// expected type. Any exception is logged with the raw json, and fields assigned before it
        /// keep their new values.
        /// </summary>
        public void load(string json)
        {
            try
            {
                if (json.IsNullOrEmpty())
                {
                    if (multiLanguageSets == null)
                        multiLanguageSets = new MultiLanguageNation[0];
                    return;
                }

                LitJson.JsonData jsonData = JsonUtils.Load(json);
                if (!jsonData.IsObject)
                {
                    return;
                }

                if (jsonData["currentLanguage"].IsString)
                    currentLanguage = jsonData["currentLanguage"].ToString();

                if (jsonData["baseDictionary"].IsObject)
                    baseDictionary.load(jsonData["baseDictionary"]);

                // 加载json数据
                if (jsonData["multiLanguageSets"].IsArray)
                {
                    LitJson.JsonData setsJsonData = jsonData["multiLanguageSets"];
                    // When the array is present, it replaces the nation list entirely instead of
                    // merging with it.
                    multiLanguageSets = new MultiLanguageNation[setsJsonData.Count];
                    for (int i = 0; i < setsJsonData.Count; i++)
                    {
                        multiLanguageSets[i] = new MultiLanguageNation();
                        multiLanguageSets[i].load(setsJsonData[i]);
                    }
                }
            }
            catch (Exception)
            {
                Logger.LogError($"Failed to parse json from multilanguage:{json}");
            }
        }

        public string save()
        {
            LitJson.JsonData multiLanguageAssetJsonData = new LitJson.JsonData();

            multiLanguageAssetJsonData["currentLanguage"] = currentLanguage;
            multiLanguageAssetJsonData["baseDictionary"] = baseDictionary.save();

            LitJson.JsonData setsJsonData = new LitJson.JsonData();
            // The type is set explicitly so an empty nation list is still written as an array.
            setsJsonData.SetJsonType(LitJson.JsonType.Array);

            foreach (MultiLanguageNation multiLanguageSet in multiLanguageSets)
            {
                setsJsonData.Add(multiLanguageSet.save());
            }

            multiLanguageAssetJsonData["multiLanguageSets"] = setsJsonData;

            // format to pretty json
            StringWriter sb = new StringWriter();
            LitJson.JsonWriter jw = new LitJson.JsonWriter(sb);
            jw.Validate = false;
            // PrettyPrint produces indented output.
            jw.PrettyPrint = true;
            multiLanguageAssetJsonData.ToJson(jw);
            return sb.ToString();
        }

        /// <summary>
        /// In play mode, currentLanguage is set to the argument even when it is null, and only the
        /// matching nation is loaded, or every nation when language is null. In edit mode every
        /// nation is loaded, but only on the call that finds the base dictionary empty.
        /// </summary>
        public void init(string language = null)
        {
            if (baseDictionary.getItemCount() == 0)
            {
                baseDictionary.loadPrefabDictionary(true);

                if (!Application.isPlaying)
                {
                    foreach (MultiLanguageNation i_nation in multiLanguageSets)
                    {
                        i_nation.loadPrefabDictionary(false);
                    }
                }
            }

            if (Application.isPlaying)
            {
                currentLanguage = language;
                foreach (MultiLanguageNation i_nation in multiLanguageSets)
                {
                    if (language == null || i_nation.languageName == language)
                    {
                        i_nation.loadPrefabDictionary(false);
                    }
                }
            }

        }

        /// <summary>
        /// Names are not checked for duplicates; with a repeated name, getCurrentNation returns the
        /// first match. The null branch creates the new nation without calling saveAllDictionary.
        /// </summary>
        public void addLanguage(string name)
        {
            if (multiLanguageSets == null)
            {
                multiLanguageSets = new MultiLanguageNation[1];
                multiLanguageSets[0] = new MultiLanguageNation
                {
                    languageName = name
                };
            }
            else
            {
                MultiLanguageNation[] newSets = new MultiLanguageNation[multiLanguageSets.Length + 1];
                for (int i = 0; i < multiLanguageSets.Length; i++)
                {
                    newSets[i] = multiLanguageSets[i];
                }

                MultiLanguageNation newMultiLanguageNation = new MultiLanguageNation
                {
                    languageName = name
                };
                newMultiLanguageNation.saveAllDictionary(true, false);

                newSets[multiLanguageSets.Length] = newMultiLanguageNation;
                multiLanguageSets = newSets;
            }
        }
        
        public void removeLanguage(string name)
        {
            if (multiLanguageSets == null)
            {
                return;
            }

            // Only the first nation with a matching name is removed.
            int removeIndex = -1;
            for (int i = 0; i < multiLanguageSets.Length; i++)
            {
                if (multiLanguageSets[i].languageName == name)
                {
                    removeIndex = i;
                    break;
                }
            }
            if (removeIndex == -1)
            {
                return;
            }
            else
            {
                MultiLanguageNation[] newSets = new MultiLanguageNation[multiLanguageSets.Length - 1];
                // Entries after removeIndex move down one place. For example, three nations with
                // removeIndex 1 give newSets [old0, old2].
                for (int i = 0; i < multiLanguageSets.Length - 1; i++)
                {
                    if (i < removeIndex)
                    {
                        newSets[i] = multiLanguageSets[i];
                    } else
                    {
                        newSets[i] = multiLanguageSets[i + 1];
                    }
                }
                multiLanguageSets = newSets;
            }

        }
        
        // 获取当前多语言
        public MultiLanguageNation getCurrentNation()
        {
            foreach (MultiLanguageNation nation in multiLanguageSets)
            {
                if (nation.languageName == currentLanguage)
                    return nation;
            }

            return null;
        }

        // 获取条目
        public MultiLanguageItem getItem(string lang_id)
        {
            MultiLanguageNation nation = getCurrentNation();
            MultiLanguageItem item = nation?.getItem(lang_id);
            // An item missing from the current nation, or any item when there is no current
            // nation, comes from the base dictionary.
            return item != null ? item : baseDictionary.getItem(lang_id);
        }

        public void setItem(string lang_id, MultiLanguageItem.TYPE type, string value = null, string plusInfo = null, string hierarchy = null)
        {
            MultiLanguageNation nation = getCurrentNation();
            if (nation != null)
            {
                nation.setItem(lang_id, type, value, plusInfo);
            }

            // The base dictionary gets an empty-valued entry only when it lacks the id, so it ends
            // up holding every id set through this method. hierarchy is passed only to that base
            // entry.
            if (baseDictionary.getItem(lang_id) == null)
            {
                baseDictionary.setItem(lang_id, type, "", hierarchy);
            }
        }

        public void removeItem(string lang_id)
        {
            baseDictionary.removeItem(lang_id);
            foreach (MultiLanguageNation nation in multiLanguageSets)
            {
                nation.removeItem(lang_id);
            }
        }

        public void removeItem(MultiLanguageItem.TYPE type)
        {
            baseDictionary.removeItem(type);
            foreach (MultiLanguageNation nation in multiLanguageSets)
            {
                nation.removeItem(type);
            }
        }

        public void saveAllDictionary(bool forceSave = false)
        {
            // The base dictionary is saved with the second flag true; nations use their default.
            baseDictionary.saveAllDictionary(forceSave, true);
            foreach (MultiLanguageNation nation in multiLanguageSets)
            {
                nation.saveAllDictionary(forceSave);
            }
        }

        public void saveDictionary(MultiLanguageItem.TYPE type, bool forceSave = false)
        {
            baseDictionary.saveDictionary(type, forceSave, true);
            foreach (MultiLanguageNation nation in multiLanguageSets)
            {
                nation.saveDictionary(type, forceSave);
            }
        }

        /// <summary>
        /// After this, multiLanguageSets is null. Methods that loop over it without a null check,
        /// such as getCurrentNation and removeItem, need load or addLanguage to refill it first.
        /// </summary>
        public void Dispose()
        {
            foreach (var nation in multiLanguageSets)
            {
                nation.Dispose();
            }

            multiLanguageSets = null;
        }
    }
}
