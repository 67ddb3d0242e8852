/*
 * Shared text logic for localized labels: subclasses supply getText and setText for their own text
 * component, and refresh chooses among three sources. A callback set by setText(Func) wins.
 * Otherwise parameter keys fill a template taken from dynamicValue or LID. Failing both, the LID
 * value is shown. Each setter clears the competing source and refreshes at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlteZo
{
    public abstract class MultiLanguageTextBase : MultiLanguageBehaviour
    {
        [HideInInspector] public string fontKey = "";

        private string dynamicValue;
        private Func<string> setTextFunc;
        private string[] parameterKeys;

        protected abstract string getText();
        protected abstract void setText(string value);

        void Start()
        {
        }

        private void OnDestroy()
        {
            setTextFunc = null;
        }

        public override string getValue()
        {
            return getText();
        }

        public override string getPlusInfo()
        {
            return "";
        }

        public override void refresh()
        {
            if (setTextFunc != null)
            {
                setText(setTextFunc());
                return;
            }
            if (parameterKeys != null)
            {
                string content = null;
                if (dynamicValue != null)
                {
                    // A dynamic value that is not a known LID is used as the template text itself.
                    content = MultiLanguageManager.Instance.getItem(dynamicValue)?.value;
                    if (content == null)
                    {
                        content = dynamicValue;
                    }
                }
                else
                {
                    content = MultiLanguageManager.Instance.getItem(LID)?.value;
                }
                if (!content.IsNullOrEmpty())
                {
                    // Replaces {0}, {1} and so on by position. Each key is looked up as a LID and
                    // inserted literally when missing or empty. Example: template "Hi {0}" with
                    // key "Bob" and no such LID gives "Hi Bob".
                    for (int i = 0; i < parameterKeys.Length; i++)
                    {
                        var parameterValue = MultiLanguageManager.Instance.getItem(parameterKeys[i])?.value;
                        if (!parameterValue.IsNullOrEmpty())
                        {
                            content = content?.Replace("{" + i + "}", parameterValue);
                        }
                        else
                        {
                            content = content?.Replace("{" + i + "}", parameterKeys[i]);
                        }
                    }
                    setText(content);
                }
            }
            else
            {
                var content = MultiLanguageManager.Instance.getItem(LID)?.value;
                // Empty or missing content leaves the current text unchanged rather than blanking
                // it.
                if (!content.IsNullOrEmpty())
                {
                    setText(content);
                }
            }
        }

        public void setText(Func<string> callback)
        {
            setTextFunc = callback;
            parameterKeys = null;
            dynamicValue = null;
            refresh();
        }
        public void setParameters(params string[] keys)
        {
            setTextFunc = null;
            // The keys are cloned, so later changes to the caller's array don't alter the label;
            // dynamicValue is kept and still supplies the template.
            parameterKeys = keys.Clone() as string[];
            refresh();
        }
        public void setDynamicValue(string dynamic)
        {
            setTextFunc = null;
            dynamicValue = dynamic;
            refresh();
        }
        /// <summary>
        /// Only logs when the LID has no entry; getItem's own warning is suppressed here.
        /// </summary>
        private void OnValidate()
        {
            if (!LID.IsNullOrEmpty())
            {
                if (MultiLanguageManager.Instance.getItem(LID, false) == null)
                {
                    Logger.Log("Fail get LID:" + LID);
                }
            }
        }
    }
}
