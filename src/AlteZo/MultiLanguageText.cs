/*
 * Localized UI Text label. After the base class sets the text, refresh looks up fontKey in the
 * current language's normal font table and loads that font through the resource manager, releasing
 * the previous handle when the path changes. When no localized font applies and the Text has none
 * assigned, Unity's built-in Arial is used.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EasyAssetStreaming;

namespace AlteZo
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [RequireComponent(typeof(Text))]
    public class MultiLanguageText : MultiLanguageTextBase
    {
        ResHandle _fontHandle;

        protected override string getText()
        {
            return GetComponent<Text>().text;
        }
        protected override void setText(string value)
        {
            GetComponent<Text>().text = value;
        }

        private void OnDestroy()
        {
            _fontHandle?.Dispose();
        }

        /// <summary>
        /// Manifest path of the font held by _fontHandle; refresh compares it to avoid reloading
        /// the same file.
        /// </summary>
        string _loadFont;
        public override void refresh()
        {
            base.refresh();
            // Starts true when the Text already has a font, so an existing font is kept when no
            // localized font applies.
            bool needLoadFont = GetComponent<Text>().font != null;
            if (!fontKey.IsNullOrEmpty())
            {
                var fonts = MultiLanguageManager.Instance.getAsset().getCurrentNation()?.getfontsNormal();
                if (fonts != null && fonts.ContainsKey(fontKey))
                {
                    var fontName = Path.GetFileName(fonts[fontKey]).ToLower();
                    if (!fontName.IsNullOrEmpty())
                    {
                        needLoadFont = true;
                        var loadFont = ResourceManager.Instance.manifest.GetPath(fontName);
                        if (_fontHandle == null || _loadFont != loadFont)
                        {
                            if (_fontHandle != null)
                            {
                                _fontHandle.Dispose();
                            }
                            _loadFont = loadFont;
                            _fontHandle = ResourceManager.Instance.LoadFont(fontName, (resHandle) =>
                            {
                                GetComponent<Text>().font = resHandle.obj as Font;
                            });
                        }
                    }
                }
            }
            if (needLoadFont == false)
            {
                GetComponent<Text>().font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
            }
        }

        public override MultiLanguageItem.TYPE getType()
        {
            return MultiLanguageItem.TYPE.TEXT;
        }
    }
}
