/*
 * Base for components that show a localized entry keyed by LID. Awake calls the subclass's
 * refresh, and ExecuteAlways makes that happen in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;
using EasyAssetStreaming;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace AlteZo
{
    [ExecuteAlways]
    public abstract class MultiLanguageBehaviour : MonoBehaviour
    {
        public string LID = "";               //多语言包中的Key  
        public string hierachy = "";

        public abstract string getValue();
        public abstract string getPlusInfo();
        public abstract void refresh();
        public abstract MultiLanguageItem.TYPE getType();

        protected void Awake()
        {
            refresh();
        }
    }
}
