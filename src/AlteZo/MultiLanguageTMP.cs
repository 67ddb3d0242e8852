/*
 * Localized TextMeshPro label that, after the base text refresh, swaps in the font asset and
 * material named by fontKey in the current language's TMP font table. Font and material load
 * asynchronously through two ResHandles. When a material file is named, whichever load finishes
 * second applies it. GrayStrength, GrayOverlay and Edge go into an effect material copy. That copy
 * is cached in a static table shared by all instances, keyed by material name plus an effect
 * suffix.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using EasyAssetStreaming;
using TMPro;
using System.Linq;

namespace AlteZo
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class MultiLanguageTMP : MultiLanguageTextBase
    {
        ResHandle _fontHandle, _matHandle;
        private float _grayStrength = 0.0f;
        public float GrayStrength
        {
            get { return _grayStrength; }
            // Each setter reruns refresh so the effect is applied again; setting several in a row
            // runs refresh once per setter.
            set { _grayStrength = value; refresh(); }
        }
        public Color GrayOverlay
        {
            get => _grayOverlay;
            set
            {
                _grayOverlay = value;
                refresh();
            }
        }
        private float _edge = 0.0f;
        public float Edge
        {
            get { return _edge; }
            set { _edge = value; refresh(); }
        }

        protected override string getText()
        {
            return GetComponent<TextMeshProUGUI>().text;
        }
        protected override void setText(string value)
        {
            GetComponent<TextMeshProUGUI>().text = value;
        }

        Color _grayOverlay = Color.gray;

        private void OnDestroy()
        {
            _fontHandle?.Dispose();
            _matHandle?.Dispose();
            var text = GetComponent<TextMeshProUGUI>();
            if (text != null && text.isActiveAndEnabled)
            {
                text.fontMaterial = null;
            }

            // The dictionary is static and shared, so this prunes dead entries left by any
            // instance, not just this one. ToList copies the matches before removal because the
            // dictionary can't change during enumeration.
            _grayMaterials.Where(kv => !kv.Value.IsAlive || kv.Value.Target == null).ToList().ForEach(kv => { _grayMaterials.Remove(kv.Key); });
        }

        private void OnValidate()
        {

        }

        public override void refresh()
        {
            base.refresh();
            if (!fontKey.IsNullOrEmpty())
            {
                var fonts = MultiLanguageManager.Instance.getAsset().getCurrentNation()?.getfontsTMP();
                if (fonts != null && fonts.ContainsKey(fontKey))
                {
                    var fontAssetName = Path.GetFileName(fonts[fontKey].sdf).ToLower();
                    if (!fontAssetName.IsNullOrEmpty())
                    {
                        // Appends ".asset" unless the name already ends with it; for example an
                        // sdf path ending "Main_SDF" becomes "main_sdf.asset".
                        if (fontAssetName.Length < 6 || fontAssetName.Substring(fontAssetName.Length - 6) != ".asset") { fontAssetName += ".asset"; }
                        var loadFont = ResourceManager.Instance.manifest.GetPath(fontAssetName);
                        // A new load starts only when no font is held or the held handle points
                        // elsewhere, and the old handle is released first.
                        if (_fontHandle == null || !_fontHandle.IsSame(loadFont))
                        {
                            if (_fontHandle != null)
                            {
                                _fontHandle.Dispose();
                            }
                            _fontHandle = ResourceManager.Instance.AsyncLoadAsset(fontAssetName, (fontHandle) =>
                            {
                                TextMeshProUGUI tmproText = GetComponent<TextMeshProUGUI>();
                                tmproText.font = fontHandle.obj as TMP_FontAsset;
                                // The suffix encodes the effect settings into the cache key.
                                // Example: Edge 2.7 and GrayStrength 0.5 give " E:2!G:127C:"
                                // followed by the overlay as RGBA hex. With GrayStrength at or
                                // below 0.005 it is just " E:2".
                                string effectSuffix = " E:" + ((int)_edge).ToString() + (_grayStrength > 0.005f ? "!G:" + ((int)(_grayStrength * 255.0f)).ToString() + "C:" + ColorUtility.ToHtmlStringRGBA(_grayOverlay) : "");
                                if (fonts[fontKey].mat.IsNullOrEmpty())
                                {
                                    var sdfName = Path.GetFileName(fonts[fontKey].sdf).ToLower();
                                    // With no material file named, the effect copy is derived from
                                    // the material the text currently uses and cached under the
                                    // sdf name plus the suffix.
                                    tmproText.fontMaterial = getGrayMaterial(sdfName + effectSuffix, GetComponent<TextMeshProUGUI>().fontMaterial);
                                }
                                else
                                {
                                    var matName = Path.GetFileName(fonts[fontKey].mat).ToLower();
                                    // With a material file named, it is applied here only if the
                                    // material has already loaded; otherwise the material's own
                                    // callback applies it once the font is ready.
                                    if (_matHandle != null && _matHandle.Ready())
                                    {
                                        if (_grayStrength < 0.005f)
                                        {
                                            tmproText.fontMaterial = _matHandle.obj as Material;
                                        }
                                        else
                                        {
                                            tmproText.fontMaterial = getGrayMaterial(matName + effectSuffix, _matHandle.obj as Material);
                                        }
                                    }
                                }
                            });
                        }
                    }

                    // Material handling runs on every refresh, whether or not the font was
                    // reloaded, so a changed effect setting can switch materials while the font
                    // stays.
                    if (!fonts[fontKey].mat.IsNullOrEmpty())
                    {
                        var tmproText = this.GetComponent<TextMeshProUGUI>();
                        var matName = Path.GetFileName(fonts[fontKey].mat).ToLower();
                        var effectSuffix = " E:" + ((int)_edge).ToString() + (_grayStrength > 0.005f ? "!G:" + ((int)(_grayStrength * 255.0f)).ToString() + "C:"+ColorUtility.ToHtmlStringRGBA(_grayOverlay) : "");
                        // Appends ".mat" unless present. The resulting key matches the one the
                        // material callback below passes to getGrayMaterial, so a cached copy can
                        // be reused without loading.
                        if (matName.Length < 4 || matName.Substring(matName.Length - 4) != ".mat") { matName += ".mat"; }
                        string matKey = matName + effectSuffix;
                        // A live cached copy is applied directly, and refresh ends without loading
                        // the material.
                        if (_grayMaterials.ContainsKey(matKey) && _grayMaterials[matKey].IsAlive)
                        {
                            if (_grayMaterials[matKey].Target is Material m && m != null )
                            {
                                tmproText.fontMaterial = m;
                                return;
                            }
                        }
                        ResourceManager.Instance.manifest.GetPath(matName);
                        if (_matHandle != null)
                        {
                            // A ready handle for the same material is kept, and nothing else
                            // happens.
                            if (_matHandle.IsSame(matName) && _matHandle.Ready())
                            {
                                return;
                            }
                            _matHandle.Dispose();
                        }
                        _matHandle = ResourceManager.Instance.AsyncLoadAsset(matName, (mtResHandle) =>
                        {
                            // Applies nothing unless the font has also finished loading; in that
                            // case the font callback applies the material instead.
                            if (mtResHandle.obj != null && _fontHandle != null && _fontHandle.Ready())
                            {
                                if (_grayStrength < 0.005f)
                                {
                                    tmproText.fontMaterial = mtResHandle.obj as Material;
                                }
                                else
                                {
                                    tmproText.fontMaterial = getGrayMaterial(matKey, mtResHandle.obj as Material);
                                }
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached copy for matKey while its WeakReference is alive. Otherwise it clones
        /// source, writes _GrayStrength, _GrayOverlay and _Edge into the clone, and caches it.
        /// Because the key encodes the settings, instances with equal settings share one material.
        /// </summary>
        private Material getGrayMaterial(string matKey, Material source)
        {
            if (_grayMaterials.ContainsKey(matKey) && _grayMaterials[matKey].IsAlive)
            {
                return _grayMaterials[matKey].Target as Material;
            }
            var grayOverlayMaterial = UnityEngine.Material.Instantiate(source);
            grayOverlayMaterial.SetFloat("_GrayStrength", _grayStrength);
            grayOverlayMaterial.SetColor("_GrayOverlay", _grayOverlay);
            grayOverlayMaterial.SetFloat("_Edge", _edge);
            _grayMaterials[matKey] = new WeakReference(grayOverlayMaterial);
            return grayOverlayMaterial;
        }

        /// <summary>
        /// Static, so the cache is shared across every MultiLanguageTMP instance and outlives any
        /// one of them.
        /// </summary>
        private static Dictionary<string, WeakReference> _grayMaterials = new Dictionary<string, WeakReference>();

        public override MultiLanguageItem.TYPE getType()
        {
            return MultiLanguageItem.TYPE.TEXT;
        }
    }
}
