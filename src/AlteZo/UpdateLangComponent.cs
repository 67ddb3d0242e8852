/*
 * Serves localized strings from LangInfo entries stored on the object, keyed by country plus
 * langkey. GetLang tries the current language from MultiLanguageManager first, then English, and
 * returns an empty string when neither has the key.
 */
using System.Collections.Generic;
using UnityEngine;
namespace AlteZo
{
    public class UpdateLangComponent : MonoBehaviour
    {

        public LangInfo[] LangInfos = new LangInfo[]{};

        private string mLanguage;
        
        private string mDefaultLanguage;

        private Dictionary<string,LangInfo> mLangMapping;
        
        private void Awake()
        {
            mLangMapping = new Dictionary<string,LangInfo>(LangInfos.Length);
            mLanguage = MultiLanguageManager.Instance.getLanguage();

            mDefaultLanguage = SystemLanguage.English.ToString();
            
            foreach (var langInfo in LangInfos)
            {
                // For example, country "French" with langkey "title" gives the key "Frenchtitle";
                // a repeated pair makes Add throw.
                mLangMapping.Add(langInfo.country + langInfo.langkey,langInfo);
            }
        }

        public string GetLang(string key)
        {

            var realKey = mLanguage + key;
            
            if (mLangMapping.ContainsKey(realKey))
            {
                return mLangMapping[realKey].content;
            }

            realKey = mDefaultLanguage + key;
            if (mLangMapping.ContainsKey(realKey))
            {
                return mLangMapping[realKey].content;
            }

            return "";
        }

        public string GetLang(string key, params object[] values)
        {
            string content = GetLang(key);
            // Formatting through StringReplaceEx is skipped when the content is empty or no values
            // are given.
            if (content.IsNullOrEmpty() || values.Length == 0)
            {
                return content;
            }

            return content.StringReplaceEx(values);
        }


    }
}
