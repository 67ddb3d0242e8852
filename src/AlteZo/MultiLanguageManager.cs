/*
 * Singleton that owns the runtime language data and the chosen language. The asset is built lazily
 * from languageSettings.txt on the first getAsset call, which then reloads the current language
 * into it. getLanguage resolves that language from PlayerPrefs, the OS language or the asset's
 * first set. setLanguage checks a name against the asset's sets, stores it, reinitialises the
 * asset in play mode and refreshes every MultiLanguageBehaviour in all open scenes, including
 * inactive ones.
 */
using UnityEngine;
using System;
using LitJson;
using System.Linq;
using EasyAssetStreaming;

namespace AlteZo
{
    //playerprefab存储的key
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MultiLanguageManager : Singleton<MultiLanguageManager>
    {
        /// <summary>
        /// PlayerPrefs key under which setLanguage stores the chosen language name; getLanguage and
        /// getLanguageAvaliable read it back.
        /// </summary>
        public const string SETTINT_PLAYERPRFAB_CURRENTLANGUAGE = "AlteZo.currentLanguage";
        //资源文件所在位置  
        public const string SETTINT_PATH = "Assets/AlteZo/Editor/Lang/Resources/";
        //编辑器资源文件所在位置  
        public const string EDITOR_PATH = "Assets/Editor/";
        public const string CONFIG_PATH = "Assets/AlteZo/Editor/Resources/Languages/";

        //配置文件的名称  
        public const string SETTINT_NAME = "languageSettings";
        /// <summary>
        /// Used by MultiLanguageNation in place of the language name when it builds the base
        /// dictionary file names.
        /// </summary>
        public const string SETTINT_DICT_BASE = "languageDictBase";

        private MultiLanguageAsset assetInPlay;    //运行时使用的语言资源
        private MultiLanguageAsset assetInEditor;    //编辑器中使用

        //当前的语言  
        private volatile string currentLanguage;

        /// <summary>
        /// Built on the first GetSupportedLanguages call and returned as is afterwards.
        /// </summary>
        private string[] m_SupportedLanguages;


        public MultiLanguageAsset getAsset()
        {
            return getInPlay();
        }

        private MultiLanguageAsset getInPlay()
        {
            if(assetInPlay != null)
            {
                return assetInPlay;
            }

            string asset = ResourceManager.Instance.LoadStringFromFile(SETTINT_NAME + ".txt");
            // assetInPlay is assigned before reload runs because reload calls getLanguage, which
            // calls getAsset again; that nested call returns this instance instead of reading the
            // file a second time.
            assetInPlay = new MultiLanguageAsset(asset);
            if (assetInPlay == null)
            {
                Logger.LogError("Failed to load multi-language asset!");
            }
            else
            {
                reload();
            }
            return assetInPlay;
        }

        public void reload()
        {
            string language = this.getLanguage();
            if (!language.IsNullOrEmpty())
            {
                assetInPlay.init(language);
                Logger.Log("Load language in asset:" + language);
            }
            else
            {
                Logger.LogError("Critical ERROR!!! No language loaded.");
            }
        }

        public MultiLanguageAsset getAssetInEditor()
        {
            return null;
        }

        /// <summary>
        /// Returns a name that exists in the asset: the saved value if a set carries it, else the
        /// OS language if a set matches, else the first set's name with a warning, or "" when there
        /// are no sets. Example: saved "French" absent, OS "English" present gives "English".
        /// </summary>
        public string getLanguageAvaliable()
        {
            string curlanguage = "";
            if (PlayerPrefs.HasKey(SETTINT_PLAYERPRFAB_CURRENTLANGUAGE))
            {
                curlanguage = PlayerPrefs.GetString(SETTINT_PLAYERPRFAB_CURRENTLANGUAGE, "");
            }

            var items = getAsset().multiLanguageSets.Where((lang)=> { return lang != null && lang.languageName == curlanguage; });
            if(items.Count() == 0)
            {
                curlanguage = DeviceUtils.GetOSLanguage();
                items = getAsset().multiLanguageSets.Where((lang) => { return lang.languageName == curlanguage; });
            }

            if (items.Count() > 0)
            {
                return items.First().languageName;
            }
            else
            {
                if(getAsset().multiLanguageSets.Length > 0)
                {
                    Logger.LogWarning("NO default language in asset. Use first");
                    return getAsset().multiLanguageSets[0].languageName;
                }
                return "";
            }
        }

        //取得当前所使用的語言  
        public string getLanguage()
        {
            // The first getAsset call itself runs reload, which comes back here and fills
            // currentLanguage, so the cached value is normally set once this line returns.
            getAsset();
            if (currentLanguage != null)
            {
                return currentLanguage;
            }

            // Falls back to the OS language when nothing is saved; if the asset has any sets,
            // getLanguageAvaliable replaces it with a name those sets contain.
            currentLanguage = PlayerPrefs.GetString(SETTINT_PLAYERPRFAB_CURRENTLANGUAGE, DeviceUtils.GetOSLanguage());//读取之前保存在缓存的语言名称(游戏里面切换的语言，未保存至语言包文件存在那边)
            if (getAsset().multiLanguageSets.Length > 0)
                currentLanguage = getLanguageAvaliable();

            return currentLanguage;
        }

        public void save()
        {
        }

        //设置当前所使用的语言  
        public void setLanguage(string language)
        {
            // Returns early when the asset already reports this language, so a repeated call does
            // no scene refresh.
            if (getAsset().currentLanguage == language)
            {
                return;
            }

            for (int i = 0; i < getAsset().multiLanguageSets.Length; i++)
            {
                MultiLanguageNation set = getAsset().multiLanguageSets[i];
                if (set.languageName == language)
                {
                    getAsset().currentLanguage = language;
                    currentLanguage = language;

                    // Persisted so that getLanguage picks the same language on the next run.
                    PlayerPrefs.SetString(SETTINT_PLAYERPRFAB_CURRENTLANGUAGE, language);
                    if (Application.isPlaying)
                    {
                        assetInPlay.init(language);
                    }
                    else
                    {
                        save();
                    }

                    //refresh all scene
                    int sceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;
                    for (int c = 0; c < sceneCount; c++)
                    {
                        UnityEngine.SceneManagement.Scene scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(c);
                        var golist = scene.GetRootGameObjects();
                        foreach (GameObject obj in golist)
                        {
                            // Passing true includes inactive objects, so hidden UI already shows
                            // the new language when it is enabled.
                            var behs = obj.GetComponentsInChildren<MultiLanguageBehaviour>(true);
                            foreach (MultiLanguageBehaviour beh in behs)
                            {
                                beh.refresh();
                            }
                        }
                    }

                    return;
                }
            }

            // Reached only when no set carries the given name; nothing is changed then.
            Logger.LogError("Failed to change language! language:" + language + " not exist!");
        }

        /// <summary>
        /// Returns null for an empty id or a missing entry. Passing log as false silences the
        /// warning, as the editor validation in MultiLanguageTextBase does.
        /// </summary>
        public MultiLanguageItem getItem(string lang_id, bool log = true)
        {
            if (lang_id.IsNullOrEmpty())
            {
                return null;
            }
            else
            {
                MultiLanguageItem ret = getAsset().getItem(lang_id);  //得到对应的 item
                if (ret == null && log)
                {
                    Logger.LogWarning("Failed to get Language ID:" + lang_id);
                }
                return ret;
            }
        }
        #region
        /// <summary>
        /// 获取支持的语言列表
        /// </summary>
        /// <returns></returns>
        public string[] GetSupportedLanguages()
        {
            if (m_SupportedLanguages == null)
            {
                MultiLanguageNation[] nations = getAsset().multiLanguageSets;
                m_SupportedLanguages = new string[nations.Length];
                for (int i = 0; i < nations.Length; i++)
                {
                    m_SupportedLanguages[i] = nations[i].languageName;
                }
            }
            return m_SupportedLanguages;
        }
        #endregion
        
        /// <summary>
        /// Releases the asset's data and clears the reference, so a later getAsset rebuilds it from
        /// the file.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            assetInPlay?.Dispose();
            assetInPlay = null;
        }
    }
}
