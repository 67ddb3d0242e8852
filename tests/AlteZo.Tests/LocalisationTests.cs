/*
 * Checks multi-language support against the shipped assets folder, which each test copies into a
 * new ResourceFixture. The constructor then starts the resource manager and waits until the common
 * and default language slots are fully downloaded before any test reads
 * MultiLanguageManager.Instance. The UI culture is forced to en-US and PlayerPrefs cleared first.
 * Dispose restores both, destroys the manager, resets EngineLoop and deletes the editor output
 * folder, so no saved choice or table carries into the next test. Log messages are collected so
 * the manager's reported failures can be asserted, and UI objects are built from compact JSON
 * prefab text by Make and N.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Languages, texts, fonts, images, table editing and UpdateLangComponent over the shipped assets/,
    /// served by the stand-in resource server and loaded through ResourceManager.</summary>
    public class LocalisationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so each test gets its own fixture and
        /// content folder.
        /// </summary>
        readonly ResourceFixture fx = new ResourceFixture();
        /// <summary>
        /// The current UI culture is kept here so Dispose can put it back after the test changes
        /// it.
        /// </summary>
        readonly CultureInfo culture = CultureInfo.CurrentUICulture;
        readonly List<string> log = new List<string>();
        /// <summary>
        /// CallerFilePath fills in this source file's path at compile time, so assets/ is found two
        /// folders up from it whatever the working directory.
        /// </summary>
        static string Assets([CallerFilePath] string file = "") => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "..", "assets"));
        /// <summary>
        /// saveAllDictionary writes its files to this folder; Dispose deletes it.
        /// </summary>
        static string Editor => Path.Combine(Application.dataPath, "..", MultiLanguageManager.SETTINT_PATH);

        public LocalisationTests()
        {
            // Every shipped file is copied into the fixture content under the same relative path,
            // so the server sees the assets/ layout.
            foreach (var f in Directory.GetFiles(Assets(), "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(fx.Content, Path.GetRelativePath(Assets(), f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            // en-US makes the OS language English when no choice is saved.
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            PlayerPrefs.DeleteAll();
            Application.logMessageReceived += OnLog;
            Start();
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            EngineLoop.Reset();
            Singleton<MultiLanguageManager>.DestroyInstance();
            fx.Dispose();
            PlayerPrefs.DeleteAll();
            CultureInfo.CurrentUICulture = culture;
            if (Directory.Exists(Editor))
                Directory.Delete(Editor, true);
        }

        void OnLog(string text, string stack, LogType type) => log.Add(text);

        /// <summary>The resource manager ready with the common and default language slots downloaded, and a new MultiLanguageManager.</summary>
        void Start()
        {
            Singleton<MultiLanguageManager>.DestroyInstance();
            var rm = fx.Start();
            // A slot counts as downloaded once its finished size equals its total size.
            fx.Pump(() => new[] { "common", AppConst.DefaultLanguage }.All(l => rm.GetSlotByLang(l).GetFinishedSize() == rm.GetSlotByLang(l).GetTotalSize()));
        }

        static MultiLanguageManager Lang => MultiLanguageManager.Instance;

        /// <summary>An instance of a prefab node; ' stands for ", @ for "UnityEngine.", ~ for "AlteZo.MultiLanguage".</summary>
        static GameObject Make(string name, string comps, params string[] children) =>
            UnityEngine.Object.Instantiate(PrefabLoader.Load(N(name, comps, children)));
        static string N(string name, string comps, params string[] children) =>
            ("{'name':'" + name + "','components':[" + comps + "],'children':[" + string.Join(",", children) + "]}").Replace('\'', '"').Replace("@", "UnityEngine.").Replace("~", "AlteZo.MultiLanguage");
        /// <summary>
        /// Pairs a UI Text with the language Text component holding the ID and font key; an empty
        /// key keeps the Text's default font.
        /// </summary>
        static string Label(string lid, string font = "") => "{'type':'@UI.Text'},{'type':'~Text','LID':'" + lid + "','fontKey':'" + font + "'}";
        static string Tmp(string lid, string font = "") => "{'type':'TMPro.TextMeshProUGUI'},{'type':'~TMP','LID':'" + lid + "','fontKey':'" + font + "'}";
        /// <summary>
        /// Reads the displayed text of the child at the given path.
        /// </summary>
        static string Text(GameObject go, string path) => go.transform.Find(path).GetComponent<Text>().text;

        [Fact]
        public void LanguagesComeFromTheSettingsAndSetLanguageSavesAndRefreshesEveryScene()
        {
            Assert.Equal(new[] { "English", "ChineseSimplified" }, Lang.GetSupportedLanguages());
            Assert.Equal(("English", "English"), (Lang.getLanguage(), Lang.getLanguageAvaliable()));
            var ui = Make("ui", "", N("ok", Label("ui_ok")), "{'name':'off','active':false,'components':[" + Label("ui_hello") + "]}");
            // The inactive child "off" shows nothing yet; after setLanguage it shows its text, so
            // refresh reaches inactive objects too.
            Assert.Equal(("OK", ""), (Text(ui, "ok"), Text(ui, "off")));

            Lang.setLanguage("ChineseSimplified");
            Assert.Equal(("确定", "你好"), (Text(ui, "ok"), Text(ui, "off")));
            Assert.Equal("ChineseSimplified", PlayerPrefs.GetString(MultiLanguageManager.SETTINT_PLAYERPRFAB_CURRENTLANGUAGE));
            // An unknown language is logged and the current language and texts stay as they were.
            Lang.setLanguage("Klingon");
            Assert.Contains("Failed to change language! language:Klingon not exist!", log);
            Assert.Equal(("ChineseSimplified", "确定"), (Lang.getLanguage(), Text(ui, "ok")));

            // a new run takes the saved choice; with none, the OS language, and the first set when the OS one has none
            Singleton<MultiLanguageManager>.DestroyInstance();
            // A new manager reads the choice saved in PlayerPrefs.
            Assert.Equal(("ChineseSimplified", "ChineseSimplified"), (Lang.getLanguage(), Lang.getLanguageAvaliable()));
            PlayerPrefs.DeleteAll();
            // fr-FR has no language set, so the manager falls back to the first set and logs it.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            Singleton<MultiLanguageManager>.DestroyInstance();
            Assert.Equal(("English", "English", "Retry"), (Lang.getLanguage(), Lang.getLanguageAvaliable(), Lang.getItem("code_retry")?.value));
            Assert.Contains("NO default language in asset. Use first", log);
        }

        [Fact]
        public void TextsShowTheCurrentLanguageThenTheBaseWithParametersDynamicValuesAndCallbacks()
        {
            Assert.Equal(("OK", MultiLanguageItem.TYPE.TEXT, "Retry", MultiLanguageItem.TYPE.CODE),
                (Lang.getItem("ui_ok").value, Lang.getItem("ui_ok").type, Lang.getItem("code_retry").value, Lang.getItem("code_retry").type));
            Lang.setLanguage("ChineseSimplified");
            var cancel = Lang.getItem("ui_cancel");
            // ui_cancel has no Chinese entry, so the English base value is used; plusInfo holds
            // the UI path.
            Assert.Equal(("确定", "Cancel", "UI/Common/m_Cancel"), (Lang.getItem("ui_ok").value, cancel.value, cancel.plusInfo));
            // An unknown ID gives null and a log line.
            Assert.Null(Lang.getItem("ui_none"));
            Assert.Contains("Failed to get Language ID:ui_none", log);

            var ui = Make("ui", Label("ui_greeting"), N("title", Tmp("ui_title")));
            var text = ui.GetComponent<MultiLanguageText>();
            var tmp = ui.transform.Find("title").GetComponent<TextMeshProUGUI>();
            // With no parameters the format placeholders show as they are.
            Assert.Equal(("{0}，{1}！", "AlteZo"), (ui.GetComponent<Text>().text, tmp.text));
            // setParameters switches the ID and fills {0} with "Bob".
            text.setParameters("ui_hello", "Bob");
            Assert.Equal("你好，Bob！", ui.GetComponent<Text>().text);
            // In the dynamic value {0} is the translated text and {1} the first parameter, so "{1}
            // & {0}" gives "Bob & 你好".
            text.setDynamicValue("{1} & {0}");
            Assert.Equal("Bob & 你好", ui.GetComponent<Text>().text);
            int calls = 0;
            // The callback runs again on each refresh, which is why the language switch shows
            // "call 2".
            text.setText(() => "call " + ++calls);
            Assert.Equal("call 1", ui.GetComponent<Text>().text);
            Lang.setLanguage("English");
            Assert.Equal(("call 2", "AlteZo"), (ui.GetComponent<Text>().text, tmp.text));
            text.setParameters("ui_hello", "Bob");
            Assert.Equal("Hello, Bob!", ui.GetComponent<Text>().text);
        }

        [Fact]
        public void FontKeysLoadTheLanguagesFontsAndGrayMaterials()
        {
            var ui = Make("ui", Label("ui_ok", "main"), N("plain", Label("ui_ok")), N("sdf", Tmp("ui_ok", "main")), N("title", Tmp("ui_title", "title")));
            var text = ui.GetComponent<Text>();
            var sdf = ui.transform.Find("sdf").GetComponent<TextMeshProUGUI>();
            var title = ui.transform.Find("title").GetComponent<TextMeshProUGUI>();
            // Fonts and materials load asynchronously, so the test pumps until all of them arrive.
            fx.Pump(() => text.font != null && sdf.font != null && title.fontMaterial?.name == "en_main_outline");
            Assert.Equal(("en_main", "Arial", "en_main_sdf"), (text.font.name, ui.transform.Find("plain").GetComponent<Text>().font.name, sdf.font.name));
            // Each TMP label gets its own material clone, starting with gray strength 0.
            Assert.Equal(("en_main_sdf(Clone)", 0f), (sdf.fontMaterial.name, sdf.fontMaterial.GetFloat("_GrayStrength")));

            // a refresh with the same settings keeps the loaded material
            var gray = title.GetComponent<MultiLanguageTMP>();
            int matReleases = 0;
            ResourceManager.Instance.onDelInfo += info => matReleases += info.GetPath().EndsWith("en_main_outline.mat") ? 1 : 0;
            // A refresh with unchanged settings must not release and reload the outline material.
            gray.refresh();
            Assert.Equal(0, matReleases);
            var red = new Color(1, 0, 0, 1);
            // Changing GrayOverlay or GrayStrength rebuilds the material asynchronously, keeping
            // the outline width taken from the loaded material.
            gray.GrayOverlay = red;
            gray.GrayStrength = 0.5f;
            fx.Pump(() => title.fontMaterial.GetFloat("_GrayStrength") == 0.5f);
            Assert.Equal(("en_main_outline(Clone)", 0.2f, red), (title.fontMaterial.name, title.fontMaterial.GetFloat("_OutlineWidth"), title.fontMaterial.GetColor("_GrayOverlay")));
            sdf.GetComponent<MultiLanguageTMP>().Edge = 2;
            fx.Pump(() => sdf.fontMaterial.GetFloat("_Edge") == 2);

            Lang.setLanguage("ChineseSimplified");
            // Switching language swaps in that language's fonts for both Text and TMP labels.
            fx.Pump(() => text.font.name == "zh_main" && sdf.font.name == "zh_main_sdf");
            Assert.Equal("确定", text.text);
        }

        [Fact]
        public void ImagesLoadTheirSpriteThroughTheResourceManager()
        {
            var go = Make("flag", "{'type':'@UI.Image'},{'type':'~Image','image':'banner'}");
            var image = go.GetComponent<Image>();
            fx.Pump(() => image.overrideSprite != null);
            // The "banner" key loads banner.png, an 8x4 texture, from the default language.
            Assert.Equal(("banner", 8, 4), (image.overrideSprite.texture.name, image.overrideSprite.texture.width, image.overrideSprite.texture.height));
            Assert.Equal(AppConst.DefaultLanguage, ResourceManager.Instance.GetLanguage("banner.png"));
        }

        [Fact]
        public void EditedTablesSaveToTheLayoutTheyLoadFrom()
        {
            var asset = Lang.getAsset();
            asset.addLanguage("French");
            asset.setItem("ui_new", MultiLanguageItem.TYPE.TEXT, "New", null, "UI/New/m_Text");
            asset.removeItem("ui_cancel");
            asset.removeLanguage("ChineseSimplified");
            // Removing a language that does not exist changes nothing.
            asset.removeLanguage("Klingon");
            Assert.Equal(new[] { "English", "French" }, asset.multiLanguageSets.Select(n => n.languageName));
            // A new ID gets its value in the current language only; the base keeps an empty value
            // but holds the plusInfo path.
            Assert.Equal(("New", "", "UI/New/m_Text"), (asset.getItem("ui_new").value, asset.baseDictionary.getItem("ui_new").value, asset.baseDictionary.getItem("ui_new").plusInfo));
            Assert.Null(asset.getItem("ui_cancel"));

            // save() output fed to the constructor rebuilds the same languages and font paths.
            var copy = new MultiLanguageAsset(asset.save());
            Assert.Equal(("English", "LanguageEditor"), (copy.currentLanguage, copy.baseDictionary.languageName));
            Assert.Equal(new[] { "English", "French" }, copy.multiLanguageSets.Select(n => n.languageName));
            var fonts = copy.multiLanguageSets[0];
            Assert.Equal(("Fonts/en_main.ttf", "Fonts/en_main_sdf", "Fonts/en_main_outline.mat"),
                (fonts.getfontsNormal()["main"], fonts.getfontsTMP()["title"].sdf, fonts.getfontsTMP()["title"].mat));

            // the saved settings and dictionaries, shipped, load in a new run
            asset.saveAllDictionary();
            // French has no entries, so its dictionary is saved as an empty JSON array.
            Assert.Equal("[]", File.ReadAllText(Path.Combine(Editor, "french_textdict.txt")));
            // Shipping the saved settings and dictionaries, then stopping and starting, proves a
            // new run loads the edited tables.
            fx.Write("common/languageSettings.txt", asset.save());
            foreach (var f in Directory.GetFiles(Editor))
                File.Copy(f, Path.Combine(fx.Content, "common", Path.GetFileName(f)), true);
            fx.Stop();
            Start();
            Assert.Equal(new[] { "English", "French" }, Lang.GetSupportedLanguages());
            Assert.Equal(("New", "OK", "Retry", "UI/New/m_Text"),
                (Lang.getItem("ui_new").value, Lang.getItem("ui_ok").value, Lang.getItem("code_retry").value, Lang.getAsset().baseDictionary.getItem("ui_new").plusInfo));
            Assert.Null(Lang.getItem("ui_cancel"));
        }

        [Fact]
        public void UpdateLangComponentGivesTheCurrentLanguageElseEnglishWithValues()
        {
            string popup = "{'type':'AlteZo.UpdateLangComponent','LangInfos':[{'country':'English','langkey':'size','content':'Download #v1# MB of #v2#?'},"
                + "{'country':'English','langkey':'ok','content':'OK'},{'country':'ChineseSimplified','langkey':'size','content':'下载 #v1# MB？'}]}";
            var en = Make("pop", popup).GetComponent<UpdateLangComponent>();
            // #v1# and #v2# are replaced by the arguments in order.
            Assert.Equal(("Download 12 MB of 3?", "OK"), (en.GetLang("size", 12, 3), en.GetLang("ok")));
            Lang.setLanguage("ChineseSimplified");
            var zh = Make("pop", popup).GetComponent<UpdateLangComponent>();
            // A key missing in Chinese falls back to English, surplus arguments are ignored, and
            // an unknown key gives an empty string.
            Assert.Equal(("下载 12 MB？", "OK", "", ""), (zh.GetLang("size", 12), zh.GetLang("ok", 1), zh.GetLang("none"), zh.GetLang("none", 1)));
            // The component made under English still answers in English after the switch, and with
            // no arguments the markers stay.
            Assert.Equal("Download #v1# MB of #v2#?", en.GetLang("size"));
        }
    }
}
