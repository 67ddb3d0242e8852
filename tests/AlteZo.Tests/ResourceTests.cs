/*
 * Tests ResourceManager against the fixture's resource server. Covered areas are startup updates
 * and the request counts they cause, error reports, raw loads, language packs, the manifest's text
 * round trip, Adapt, cache eviction, repair of a broken local manifest, failed downloads, local
 * Resources mode, and profiling. Most tests serve Content()'s standard set and wait through
 * Started until the common and en slots are complete. Tests that switch AppConst flags, FixedStep
 * or environment variables restore them in finally, because those are process-wide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using XLua.LuaDLL;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Update from the stand-in resource server, raw files, language packs, manifest upkeep, local resources, profile.</summary>
    public class ResourceTests
    {
        /// <summary>
        /// Prefab text with the name splashpage and no components, served inside ui.ab.
        /// </summary>
        const string Prefab = "{\"name\":\"splashpage\",\"components\":[]}";

        /// <summary>
        /// Path/text pairs. ui.ab's .depends file names dep.ab, and en/hello.txt is stored locally
        /// as hello_en.txt.
        /// </summary>
        static string[] Content(params string[] more) => new[]
        {
            "common/launch.lua", "return 1",
            "common/ui.ab/splashpage.prefab", Prefab,
            "common/dep.ab/b.txt", "b",
            "common/ui.ab/.depends", "dep.ab",
            "en/hello.txt", "hello",
        }.Concat(more).ToArray();

        /// <summary>
        /// The one downloaded file in a language folder whose name ends with name, or null. It
        /// throws if more than one matches.
        /// </summary>
        static string Local(string lang, string name) => Directory.GetFiles(AppConst.ABPath + "/" + lang).SingleOrDefault(f => f.EndsWith(name));

        [Fact]
        public void UpdateAtStartDownloadsWhatChangedAndReportsServerErrors()
        {
            // Start returns on onReady. At that point launch.lua is already local, while the other
            // files may still be downloading.
            using var fx = new ResourceFixture(Content());
            var rm = fx.Start();
            Assert.True(rm.IsReady());
            Assert.NotNull(Local("common", "launch.lua"));
            var all = new[] { "launch.lua", "ui.ab", "dep.ab", "hello_en.txt" };
            fx.Pump(() => all.All(n => rm.manifest.GetFileMeta(n).loaded));
            Assert.NotNull(Local("en", "hello_en.txt"));
            // the save that Update makes every ManifestSaveTime, with every counted file flagged loaded
            rm.manifest.Save(true);
            // Each counted file's line must carry its md5 and a 1 in the fifth field. The test
            // pumps until the written file matches.
            fx.Pump(() => File.Exists(AppConst.ManifestPath) && all.All(n => System.Text.RegularExpressions.Regex.IsMatch(
                File.ReadAllText(AppConst.ManifestPath), "(^|\n)" + n + "\\|" + rm.manifest.GetFileMeta(n).md5 + "\\|\\d+\\|\\d\\|1\\|")));
            fx.Stop();

            // A second start with nothing changed on the server asks only for the manifest.
            int before = fx.Server.Requests;
            rm = fx.Start();
            Assert.Equal(1, fx.Server.Requests - before); // the manifest only
            Assert.Equal("return 1", rm.LoadStringFromFile("launch.lua"));
            fx.Stop();

            // With the text changed on the server, the next start fetches launch.lua before it is
            // ready. Twenty more frames then bring no further requests.
            fx.Write("common/launch.lua", "return 2");
            before = fx.Server.Requests;
            rm = fx.Start();
            Assert.Equal("return 2", rm.LoadStringFromFile("launch.lua"));
            for (int i = 0; i < 20; i++)
                fx.Frame();
            Assert.Equal(2, fx.Server.Requests - before); // the manifest and launch.lua
            fx.Stop();

            // An unused free port has no server behind it, so the reported error must be a
            // NetWorkErr.
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", "http://127.0.0.1:" + ResourceFixture.FreePort());
            fx.Start(false);
            string err = null;
            fx.Pump(() => (err = ResourceFixture.TakeError()) != null);
            Assert.StartsWith("NetWorkErr", err);
            fx.Stop();

            // The server path /bad serves an abfiles body that is not an lz4 block. The parse
            // error is reported once, not retried, and the download manager never becomes ready.
            fx.Write("bad/main/abfiles", "not an lz4 block");
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", fx.Url + "/bad");
            before = fx.Server.Requests;
            rm = fx.Start(false);
            fx.Pump(() => (err = ResourceFixture.TakeError()) != null);
            Assert.StartsWith("ManifestParseErr", err);
            for (int i = 0; i < 30; i++)
                fx.Frame();
            Assert.False(rm.dmanager.IsReady());
            Assert.Equal(1, fx.Server.Requests - before); // asked for once, not again and again
        }

        /// <summary>
        /// Waits for the common and en slots only. Other language slots such as fr stay
        /// undownloaded until asked for.
        /// </summary>
        static ResourceManager Started(ResourceFixture fx)
        {
            var rm = fx.Start();
            fx.Pump(() => rm.manifest.GetSlotByLang("common").GetFinishedSize() == rm.manifest.GetSlotByLang("common").GetTotalSize()
                && rm.manifest.GetSlotByLang("en").GetFinishedSize() == rm.manifest.GetSlotByLang("en").GetTotalSize());
            return rm;
        }

        [Fact]
        public void RawFilesLoadAsStringDataAndLuaString()
        {
            using var fx = new ResourceFixture(Content("en/languageSettings.txt", "{\"currentLanguage\":\"en\"}"));
            var rm = Started(fx);
            Assert.Equal("{\"currentLanguage\":\"en\"}", rm.LoadStringFromFile("languageSettings.txt"));
            var view = rm.LoadDataFromFile("launch.lua");
            // The view points to unmanaged data and must be released with FreeFileData.
            Assert.Equal("return 1", Core.FileStreamNI.PtrToUTF8String(view.pointer, view.length));
            Core.FileStreamNI.FreeFileData(ref view);
            // A bare Lua state is enough for LoadLuaStringFromFile. The state is closed even if
            // the check fails.
            IntPtr L = Lua.luaL_newstate();
            try
            {
                var s = rm.LoadLuaStringFromFile(L, "launch.lua");
                Lua.lua_pushtstr(L, s.pointer);
                Assert.Equal("return 1", Lua.lua_tostring(L, -1));
            }
            finally
            {
                Lua.lua_close(L);
            }
        }

        [Fact]
        public void LanguagePackDownloadsOnRequest()
        {
            using var fx = new ResourceFixture(Content("fr/hello.txt", "bonjour", "en/images.ab/banner.bytes", "en", "fr/images.ab/banner.bytes", "fr"));
            var rm = Started(fx);
            // fr is in the manifest but has downloaded nothing yet, and de is absent, which gives
            // null.
            var fr = rm.GetSlotByLang("fr");
            Assert.Null(rm.GetSlotByLang("de"));
            // GetLanguage gives the slot that holds a name: common for launch.lua, the current
            // language for hello.txt.
            Assert.Equal(("en", "common", "en"), (rm.GetCurrentLanguage(), rm.GetLanguage("launch.lua"), rm.GetLanguage("hello.txt")));
            Assert.Equal(0u, fr.GetFinishedSize());
            rm.DownLoadLang("fr");
            fx.Pump(() => fr.GetFinishedSize() == fr.GetTotalSize());
            Assert.Equal("bonjour", File.ReadAllText(Local("fr", "hello_fr.txt")));
            // After the switch, hello.txt and banner.bytes resolve to the fr slot. The banner
            // asset is the raw bytes of "fr".
            rm.manifest.SetCurrentLanguage("fr");
            Assert.Equal(("fr", "fr", "bonjour"), (rm.GetCurrentLanguage(), rm.GetLanguage("hello.txt"), rm.LoadStringFromFile("hello.txt")));
            var banner = rm.AsyncLoadAsset("banner.bytes");
            fx.Pump(() => banner.Ready());
            Assert.Equal("fr"u8.ToArray(), banner.obj);
            banner.Dispose();
        }

        [Fact]
        public void ManifestUpkeepRepairsTrimsListsAndOrders()
        {
            // a depend that the slot cannot index (b.ab is also an asset's name) is left out of the saved text
            var text = "ABFILES|1|1|0\ncommon\n3\na.ab|aa|1|0|0|0|assets/common/a/b.ab\nb.ab|bb|1|0|0|0|x\nc.ab|cc|1|0|0|0|y\n2\n0:1*2\n2:1\n0\n";
            // Parse, write and parse again. Only c.ab remains as a.ab's depend, and c.ab's own
            // depend entry is gone.
            var saved = ResourceManifest.ParseString(ResourceManifest.ParseString(text).ToString());
            Assert.Equal(new[] { "c.ab" }, saved.GetSlotByLang("common").GetDepend("a.ab"));
            Assert.Empty(saved.GetSlotByLang("common").GetDepend("c.ab"));

            using var fx = new ResourceFixture(Content("fr/hello.txt", "bonjour", "common/zz.ab/c.txt", "c"));
            var rm = Started(fx);
            var m = rm.manifest;
            // One name,size line per file: common's names sorted, then each language's. launch.lua
            // is 8 bytes, the length of "return 1".
            string csv = Path.Combine(fx.Persistent, "sizes.csv");
            m.SaveCsv(csv);
            var sizes = File.ReadAllLines(csv);
            Assert.Equal(new[] { "dep.ab", "launch.lua", "ui.ab", "zz.ab", "hello_en.txt", "hello_fr.txt" }, sizes.Select(l => l.Split(',')[0]));
            Assert.Contains("launch.lua,8", sizes);

            // Expected order: zz.ab and ui.ab, the bundles holding the two names given, then
            // ui.ab's depend dep.ab, then launch.lua.
            m.Adapt(new[] { "c.txt", "splashpage.prefab" });
            Assert.Equal(new[] { "zz.ab", "ui.ab", "dep.ab", "launch.lua" }, m.GetSlotByLang("common").GetFileMetas().Select(f => f.name));
            Assert.Equal("dep.ab", m.GetFileMeta("dep.ab").name);
            // The asset's path inside its bundle's folder.
            Assert.Equal("assets/common/zz/c.txt", rm.GetPath("c.txt"));

            // cache limit: the oldest files outside the branch go first; with DelCurrentBranch, bundles too
            Directory.CreateDirectory(AppConst.remotePath);
            // Two files of 1000 bytes each, old.png last read two days ago and new.png one day
            // ago.
            File.WriteAllBytes(AppConst.remotePath + "/old.png", new byte[1000]);
            File.WriteAllBytes(AppConst.remotePath + "/new.png", new byte[1000]);
            File.SetLastAccessTime(AppConst.remotePath + "/old.png", DateTime.Now.AddDays(-2));
            File.SetLastAccessTime(AppConst.remotePath + "/new.png", DateTime.Now.AddDays(-1));
            // A limit one byte below the current total forces eviction. Only the oldest file
            // outside the branch, old.png, goes, freeing 1000.
            long total = Directory.GetFiles(fx.Persistent, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
            Assert.Equal(1000, m.DelExceed(total - 1));
            Assert.False(File.Exists(AppConst.remotePath + "/old.png"));
            Assert.True(File.Exists(AppConst.remotePath + "/new.png"));
            string dep = Local("common", "dep.ab");
            // dep.ab becomes the oldest file. The current size is now total − 1000, and the limit
            // is total − 1001 − dep + 1 = total − 1000 − dep. So exactly dep's bytes must go, and
            // with DelCurrentBranch on that is dep.ab alone.
            File.SetLastAccessTime(dep, DateTime.Now.AddDays(-3));
            AppConst.DelCurrentBranch = true;
            try
            {
                Assert.Equal(new FileInfo(dep).Length, m.DelExceed(total - 1001 - new FileInfo(dep).Length + 1));
            }
            finally
            {
                AppConst.DelCurrentBranch = false;
            }
            Assert.False(File.Exists(dep));
            // Its meta loses the loaded mark, so loading splashpage (ui.ab depends on dep.ab)
            // fetches it again.
            Assert.False(m.GetFileMeta("dep.ab").loaded);
            // an evicted bundle downloads again when next asked for
            var again = rm.LoadPrefab("splashpage.prefab", null);
            fx.Pump(() => again.Ready() && m.GetFileMeta("dep.ab").loaded);
            again.Dispose();

            // a local manifest that does not parse: the server's is taken whole, Repair clears the slots and all is fetched
            fx.Stop();
            // A manifest that does not parse, plus a stray file the repair must remove.
            File.WriteAllText(AppConst.ManifestPath, "garbage");
            File.WriteAllText(AppConst.ABPath + "/common/stale", "x");
            int before = fx.Server.Requests;
            rm = Started(fx);
            Assert.False(File.Exists(AppConst.ABPath + "/common/stale"));
            // Six requests: the manifest plus the five common and en files. fr still stays
            // undownloaded.
            Assert.Equal(6, fx.Server.Requests - before);
        }

        /// <summary>This process's open files at path (Linux).</summary>
        static int OpenHandles(string path) => Directory.GetFiles("/proc/self/fd").Count(f =>
        {
            // Each /proc/self/fd entry links to an open file. Entries that vanish or cannot be
            // read count as no match.
            try { return new FileInfo(f).LinkTarget == Path.GetFullPath(path); }
            catch (IOException) { return false; }
        });

        [Fact]
        public void FailedDownloadsKeepTheOldFileAndCloseTheirFiles()
        {
            using var fx = new ResourceFixture(Content());
            var rm = Started(fx);
            // the temporary file does not open: the old file stays and the job tries again
            var meta = new RemoteMeta(fx.Url + "/common/launch.lua", DateTime.Now, false);
            string path = AppConst.remotePath + "/" + meta.GetFileName();
            Directory.CreateDirectory(path + ".tmp");
            File.WriteAllText(path, "old");
            int before = fx.Server.Requests;
            JobManager.Instance.AddJob(Job.DownExtern(meta));
            fx.Pump(() => fx.Server.Requests - before >= 3 || Directory.Exists(path));
            Assert.Equal("old", File.ReadAllText(path));
            Directory.Delete(path + ".tmp");
            fx.Pump(() =>
            {
                try { return File.ReadAllText(path) == "return 1"; }
                catch (IOException) { return false; } // between the old file's removal and the rename
            });

            // the server breaks off each answer: every try closes its temporary file
            using var cut = new System.Net.HttpListener();
            string cutUrl = "http://127.0.0.1:" + ResourceFixture.FreePort();
            cut.Prefixes.Add(cutUrl + "/");
            cut.Start();
            int cuts = 0;
            System.Threading.Tasks.Task.Run(() =>
            {
                while (true)
                {
                    var c = cut.GetContext();
                    // Each answer promises 1 MiB, sends 10 bytes and aborts, so every download
                    // attempt ends early.
                    c.Response.ContentLength64 = 1 << 20;
                    c.Response.OutputStream.Write(new byte[10]);
                    c.Response.Abort();
                    cuts++;
                }
            });
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", cutUrl);
            var lua = rm.manifest.GetFileMeta("launch.lua");
            rm.dmanager.ReDownLoad(lua);
            fx.Pump(() => cuts >= 3);
            // At most one handle may be open, for the try in flight; earlier tries must have
            // closed theirs.
            Assert.InRange(OpenHandles(AppConst.ABPath + "/common/" + lua.GetLongName() + ".tmp"), 0, 1);
            // With the real server restored, the same ReDownLoad completes.
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", fx.Url);
            fx.Pump(() => rm.dmanager.IsLoaded(lua.GetLongName()));
            var remote = new RemoteMeta(cutUrl + "/cut.png", DateTime.Now, false);
            JobManager.Instance.AddJob(Job.DownExtern(remote));
            fx.Pump(() => cuts >= 6);
            Assert.InRange(OpenHandles(AppConst.remotePath + "/" + remote.GetFileName() + ".tmp"), 0, 1);
        }

        [Fact]
        public void LocalResourcesLoadFromTheIndexWithNoServer()
        {
            using var fx = new ResourceFixture();
            // Assets sits beside the persistent folder and stands as the data path. The server URL
            // is an unused port, so nothing can be fetched.
            string data = Path.Combine(fx.Persistent, "..", "Assets"), oldData = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            fx.Write("../Assets/Resources/abfiles.txt", "ABFILES|1|7|0\ncommon\n3\nlaunch.lua=launch.lua\nsplashpage.prefab=ui/splashpage.prefab\ncoins_atlas.png=ui/coins_atlas.png\n0\nen\n0\n0\n");
            fx.Write("../Assets/Resources/ui/splashpage.prefab", Prefab);
            File.WriteAllBytes(Path.Combine(data, "Resources/ui/coins_atlas.png"), AssetLoadingTests.Png(8, 8));
            fx.Write("../Assets/LuaScripts/launch.lua", "return 1");
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", data);
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", "http://127.0.0.1:" + ResourceFixture.FreePort());
            AppConst.UseResources = true;
            try
            {
                var rm = fx.Start(false);
                Assert.True(rm.IsReady());
                // The 7 in the index header is expected back as the second local version number.
                Assert.Equal(7, Singleton<VersionManager>.Instance.GetLocalVersions()[1]);
                Assert.Equal("return 1", rm.LoadStringFromFile("launch.lua"));
                UnityEngine.GameObject go = null;
                var h = rm.LoadPrefab("splashpage.prefab", h => go = h.obj as UnityEngine.GameObject);
                fx.Pump(() => go != null);
                // Loaded prefabs are parented under the manager's Hidden object.
                Assert.Same(rm.GetHidden(), go.transform.parent);
                var atlas = rm.LoadSprite("coins_atlas.png", null);
                fx.Pump(() => atlas.Ready());
                Assert.Equal("coins_atlas", ((UnityEngine.Sprite)atlas.obj).name);
                h.Dispose();
                atlas.Dispose();
            }
            finally
            {
                AppConst.UseResources = false;
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", oldData);
            }
        }

        [Fact]
        public void ProfileSamplesLoadsAndDownSpeedIsMeasured()
        {
            using var fx = new ResourceFixture(Content());
            AppConst.EnableProfile = true;
            // A tiny fixed step while the startup download runs. Then the step is 0.5 while the
            // test waits for a measured speed.
            UnityEngine.EngineLoop.FixedStep = 0.00001f;
            try
            {
                var rm = Started(fx);
                long bytes = new[] { "launch.lua", "ui.ab", "dep.ab", "hello_en.txt" }.Sum(n => (long)rm.manifest.GetFileMeta(n).len);
                UnityEngine.EngineLoop.FixedStep = 0.5f;
                fx.Pump(() => rm.GetDownSpeed() > 0);
                // The speed must fall between bytes × 1024 / 1050 and bytes × 1024 / 1000. It
                // drops to 0 after three frames with no download.
                Assert.InRange(rm.GetDownSpeed(), bytes * 1024 / 1050.0, bytes * 1024 / 1000.0);
                for (int i = 0; i < 3; i++)
                    fx.Frame();
                Assert.Equal(0, rm.GetDownSpeed());

                object prefab = null;
                var hp = rm.LoadPrefab("splashpage.prefab", h => prefab = h.obj);
                fx.Pump(() => prefab != null);
                // ResourceProfile's private map: kind, then name, then an info with a count field.
                // Count gives 0 for any missing level.
                var infos = (System.Collections.IDictionary)typeof(ResourceProfile).GetField("infos", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .GetValue(Singleton<ResourceProfile>.Instance);
                uint Count(string kind, string name)
                {
                    var d = (System.Collections.IDictionary)infos[kind];
                    var info = d?[name];
                    return info == null ? 0 : (uint)info.GetType().GetField("count").GetValue(info);
                }
                // One load each for the two bundles and for the prefab asset.
                Assert.Equal((1u, 1u, 1u), (Count("AssetBundle.LoadAsyn", "ui.ab"), Count("AssetBundle.LoadAsyn", "dep.ab"), Count("Asset.LoadAsyn", "assets/common/ui/splashpage.prefab")));
                // With profiling off, the next load must leave no count.
                AppConst.EnableProfile = false;
                object text = null;
                var ht = rm.AsyncLoadAsset("b.txt", h => text = h.obj);
                fx.Pump(() => text != null);
                Assert.Equal(0u, Count("Asset.LoadAsyn", "assets/common/dep/b.txt"));
                hp.Dispose();
                ht.Dispose();
            }
            finally
            {
                AppConst.EnableProfile = false;
                UnityEngine.EngineLoop.FixedStep = 0.02f;
            }
        }
    }
}
