/*
 * Drives a ResourceManager started from a ResourceFixture by pumping frames, and checks what each
 * load path hands back: bundled assets by name, remote files by URL, Loader batches and Resources
 * mode. Fixture lays out files under fx.Content, the folder whose files the tests also reach
 * through fx.Url. Started waits for the manifest to finish, and most tests end by disposing their
 * handles and pumping until no bundle stays loaded. Tests that change statics such as
 * AppConst.AsyncNum, AppConst.UseResources or UNITY_DATA_PATH put them back in finally blocks,
 * since later tests read the same values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Loading by name through ResHandle, remote assets by URL, and Loader batches.</summary>
    public class AssetLoadingTests
    {
        /// <summary>
        /// Builds only the head of a PNG: the 8 signature bytes, the IHDR length and type, then
        /// width and height big-endian at offsets 16 and 20, where the PNG format puts them. 33 = 8
        /// + 4 + 4 + 13 + 4, so the rest of the IHDR data and its CRC stay zero and no image data
        /// follows. The tests read only texture.width, e.g. Png(16, 8) gives a sprite 16 wide.
        /// </summary>
        internal static byte[] Png(int w, int h)
        {
            var d = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(d, 0);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(d.AsSpan(16), w);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(d.AsSpan(20), h);
            return d;
        }

        /// <summary>A bundle of each kind: hero.ab (a prefab whose Image shows a sprite of its dependency icons.ab), icons.ab, misc.ab.</summary>
        static ResourceFixture Fixture(params string[] more)
        {
            // ResourceFixture takes alternating path and content strings, so each pair in more
            // adds one file. Files under a *.ab folder are looked up by that bundle name, and
            // .depends names hero.ab's dependency, which the prefab's Image sprite comes from.
            var fx = new ResourceFixture(new[]
            {
                "common/launch.lua", "return 1",
                "common/notes.txt", "notes",
                "common/hero.ab/hero.prefab", "{\"name\":\"hero\",\"components\":[{\"type\":\"UnityEngine.UI.Image\",\"sprite\":\"icon\"}]}",
                "common/hero.ab/.depends", "icons.ab",
                "common/icons.ab/icons.spriteatlas", "[\"sword\",\"shield\"]",
                "common/misc.ab/red.mat", "{\"shader\":\"Standard\",\"properties\":{\"_Color\":[1,0,0,1]}}",
                "common/misc.ab/body.ttf", "font",
                "common/misc.ab/data.bytes", "\u0001\u0002\u0003",
                "common/misc.ab/click.mp3", "mp3",
                "common/misc.ab/arena.unity", "[{\"name\":\"ArenaRoot\"}]",
            }.Concat(more).ToArray());
            // Pictures are written into the content folder after the fixture is built, each w wide
            // and w / 2 high: icon 16x8, sword 8x4, shield 9x4 (integer division), coins_atlas
            // 64x32. Only sword and shield are named in icons.spriteatlas.
            foreach (var (name, w) in new[] { ("icon", 16), ("sword", 8), ("shield", 9), ("coins_atlas", 64) })
                File.WriteAllBytes(Path.Combine(fx.Content, "common/icons.ab/" + name + ".png"), Png(w, w / 2));
            return fx;
        }

        /// <summary>
        /// Pumps until the manifest's finished size reaches its total, so every test starts with
        /// the startup download done.
        /// </summary>
        static ResourceManager Started(ResourceFixture fx)
        {
            var rm = fx.Start();
            fx.Pump(() => rm.manifest.GetFinishedSize() == rm.manifest.GetTotalSize());
            return rm;
        }

        /// <summary>
        /// Bundles unload some frames after their last handle goes, so the pump waits until the
        /// manager lists none.
        /// </summary>
        static void DisposeAll(ResourceFixture fx, ResourceManager rm, IEnumerable<ResHandle> handles)
        {
            foreach (var h in handles)
                h.Dispose();
            fx.Pump(() => rm.GetAllAssetBundles().Length == 0);
        }

        [Fact]
        public void LoadsEveryKindByNameAsynchronouslyCountingReferences()
        {
            // gold.ab is loaded only at the end, queued behind prefab handles that are disposed
            // while they wait.
            using var fx = Fixture("common/gold.ab/gold.mat", "{\"shader\":\"Standard\"}");
            var rm = Started(fx);
            var called = new List<string>();
            // Records names in the order the callbacks run; notes.txt below is loaded without a
            // callback.
            Action<ResHandle> cb = h => called.Add(h.GetName());
            var hs = new[]
            {
                rm.LoadPrefab("hero.prefab", cb), rm.LoadSprite("icon.png", cb), rm.LoadSprite("coins_atlas.png", cb),
                rm.AsyncLoadAsset("sword.png", LoadType.Sprite, cb), rm.AsyncLoadAsset("red.mat", cb), rm.LoadFont("body.ttf", cb),
                rm.AsyncLoadAsset("notes.txt"), rm.AsyncLoadAsset("data.bytes", cb), rm.LoadAudioClip("click.mp3", cb), rm.AsyncLoadAsset("arena.unity", cb),
            };
            // A name the manifest does not know completes inside the call: its callback runs
            // before any of the ten real loads finish, and the handle is ready with a null obj.
            var missing = rm.AsyncLoadAsset("nothing.png", cb);
            Assert.Equal(new[] { "nothing.png" }, called);
            Assert.True(missing.Ready());
            Assert.Null(missing.obj);
            fx.Pump(() => hs.All(h => h.Ready()));
            // Nine of the ten loads passed cb, plus the missing one: 9 + 1 = 10.
            Assert.Equal(10, called.Count);

            // A prefab handle holds an instance, inactive and parented under the manager's hidden
            // object, with its Image sprite taken from the dependency bundle.
            var hero = (GameObject)hs[0].obj;
            Assert.Equal(("hero", false), (hero.name, hero.activeSelf));
            Assert.Same(rm.GetHidden(), hero.transform.parent);
            Assert.Equal("icon", hero.GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(16, ((Sprite)hs[1].obj).texture.width);
            Assert.Equal((64, "coins_atlas"), (((Sprite)hs[2].obj).texture.width, ((Sprite)hs[2].obj).name));
            // sword is in the sprite atlas, so it comes back as a clone named sword(Clone), as
            // Unity's SpriteAtlas.GetSprite returns; coins_atlas is not in the atlas and keeps its
            // name.
            Assert.Equal(("sword(Clone)", 8), (((Sprite)hs[3].obj).name, ((Sprite)hs[3].obj).texture.width));
            Assert.Equal(new Color(1, 0, 0, 1), ((Material)hs[4].obj).GetColor("_Color"));
            Assert.IsType<Font>(hs[5].obj);
            Assert.Equal("txt", hs[6].obj);
            Assert.Equal(new byte[] { 1, 2, 3 }, hs[7].obj);
            Assert.IsType<AudioClip>(hs[8].obj);
            // A scene handle's obj is the scene name, and loading it creates the ArenaRoot object
            // listed in arena.unity.
            Assert.Equal("arena", hs[9].obj);
            Assert.NotNull(GameObject.Find("ArenaRoot"));

            // a second handle shares the loaded asset; the bundle stays until the last handle goes
            var again = rm.LoadPrefab("hero.prefab", null);
            fx.Pump(() => again.Ready());
            // Each prefab handle gets its own instance of the shared asset.
            Assert.NotSame(hero, again.obj);
            // Disposing the first handle destroys its instance (Unity's == reports a destroyed
            // object as null), while again still keeps hero.ab loaded.
            hs[0].Dispose();
            fx.Frame();
            Assert.Contains("hero.ab", rm.GetAllAssetBundles());
            Assert.True(hero == null);
            // handles disposed while they wait for the frame's instantiate budget: the next callback in line is read again
            rm.loadNum = AppConst.FrameInstantiateNum;
            var waiting = rm.LoadPrefab("hero.prefab", null);
            var copy = waiting.Clone();
            var next = rm.LoadPrefab("hero.prefab", null);
            copy.Dispose();
            next.Dispose();
            object gold = null;
            var other = rm.AsyncLoadAsset("gold.mat", h => gold = h.obj);
            fx.Pump(() => gold != null && waiting.Ready());
            Assert.IsType<Material>(gold);
            // Once every handle is released, including the missing one and the scene handle, no
            // bundle info is left and ArenaRoot is gone.
            DisposeAll(fx, rm, hs.Append(again).Append(missing).Append(waiting).Append(other));
            Assert.Empty(rm.GetAllAssetBundlesFromInfos());
            Assert.Null(GameObject.Find("ArenaRoot"));
        }

        [Fact]
        public void LoadsOnTheMainThreadWhenMainLoadIsSet()
        {
            using var fx = Fixture();
            var rm = Started(fx);
            // With mainLoad set, assets are read on the main thread, and two plain frames are
            // enough for all five handles.
            rm.mainLoad = 100;
            var hs = new[] { rm.LoadPrefab("hero.prefab", null), rm.LoadSprite("coins_atlas.png", null), rm.LoadSprite("shield.png", null), rm.AsyncLoadAsset("data.bytes"), rm.AsyncLoadAsset("arena.unity") };
            fx.Frame();
            fx.Frame();
            Assert.All(hs, h => Assert.True(h.Ready()));
            Assert.Equal("icon", ((GameObject)hs[0].obj).GetComponent<UnityEngine.UI.Image>().sprite.name);
            // coins_atlas is a separate picture and keeps its name; shield comes from the atlas as
            // a clone.
            Assert.Equal(("coins_atlas", "shield(Clone)"), (((Sprite)hs[1].obj).name, ((Sprite)hs[2].obj).name));
            Assert.Equal(new byte[] { 1, 2, 3 }, hs[3].obj);
            // the scene is added: the scene objects stay
            Assert.Equal(("arena", true), (hs[4].obj, GameObject.Find("Hidden") != null && GameObject.Find("ArenaRoot") != null));
            // a remote clip, once downloaded, is read on the main thread too
            File.WriteAllText(Path.Combine(fx.Content, "voice.ogg"), "ogg");
            // A URL instead of a name loads a remote file; voice.ogg has just been written to the
            // folder fx.Url answers from.
            var voice = rm.LoadAudioClip(fx.Url + "/voice.ogg", null);
            // Once the remote manifest lists the URL, a single frame reads the clip.
            fx.Pump(() => rm.remotemanifest.IsLoaded(fx.Url + "/voice.ogg"));
            fx.Frame();
            Assert.IsType<AudioClip>(voice.obj);
            DisposeAll(fx, rm, hs.Append(voice));
            // an atlas asked for a sprite it does not have
            var icons = AssetBundle.LoadFromFile(rm.manifest.GetFullPathByABName("icons.ab"));
            Assert.Null(new ABInfo("icons.ab") { ab = icons }.LoadAtlas<Sprite>("nothing"));
            icons.Unload(true);
        }

        [Fact]
        public void ABundleThatFailsToOpenIsFetchedAgainOrRetried()
        {
            using var fx = Fixture();
            var rm = Started(fx);
            string file = rm.manifest.GetFullPathByABName("misc.ab");
            var good = File.ReadAllBytes(file);
            // AsyncNum is static and shared by every test, so its value is saved here and restored
            // in finally.
            int oldAsync = AppConst.AsyncNum;
            AppConst.AsyncNum = 1;
            try
            {
                // async: the failed load is counted off, the bundle downloaded again and loaded
                File.WriteAllText(file, "broken");
                // Overwriting the cached bundle makes it fail to open; the request count shows
                // exactly one new download, after which red.mat loads from the fetched file.
                int before = fx.Server.Requests;
                var mat = rm.AsyncLoadAsset("red.mat");
                fx.Pump(() => mat.Ready());
                Assert.Equal(1, fx.Server.Requests - before);
                Assert.IsType<Material>(mat.obj);
                var font = rm.LoadFont("body.ttf", null);
                fx.Pump(() => font.Ready());
                DisposeAll(fx, rm, new[] { mat, font });

                // sync: a bundle that failed to open is opened again when its asset loads
                File.WriteAllText(file, "broken");
                // mainLoad 1 sends the clip down the main-thread path. The first frame meets the
                // broken file. The clip only becomes ready after the good bytes are written back,
                // so the bundle is opened again on a later attempt.
                rm.mainLoad = 1;
                var clip = rm.LoadAudioClip("click.mp3", null);
                fx.Frame();
                File.WriteAllBytes(file, good);
                fx.Pump(() => clip.Ready());
                Assert.IsType<AudioClip>(clip.obj);
                DisposeAll(fx, rm, new[] { clip });
            }
            finally
            {
                AppConst.AsyncNum = oldAsync;
            }
        }

        [Fact]
        public void RemoteAssetsAreDownloadedOnceAndAgainWhenExpired()
        {
            // A fixture without bundles: pic.png and clip.mp3 sit in the content folder and are
            // reached only by URL.
            using var fx = new ResourceFixture("common/launch.lua", "return 1");
            File.WriteAllBytes(Path.Combine(fx.Content, "pic.png"), Png(32, 8));
            File.WriteAllText(Path.Combine(fx.Content, "clip.mp3"), "mp3");
            string pic = fx.Url + "/pic.png", clip = fx.Url + "/clip.mp3";
            int oldAsync = AppConst.AsyncNum;
            AppConst.AsyncNum = 1;
            try
            {
                var rm = Started(fx);
                var sprite = rm.LoadSprite(pic, null);
                fx.Pump(() => sprite.Ready());
                Assert.Equal(32, ((Sprite)sprite.obj).texture.width);
                var audio = rm.LoadAudioClip(clip, null);
                fx.Pump(() => audio.Ready());
                Assert.IsType<AudioClip>(audio.obj);
                // Each downloaded URL is kept as one file in AppConst.remotePath, hence 2; the
                // remote manifest is not written yet.
                Assert.Equal(2, Directory.GetFiles(AppConst.remotePath).Length);
                sprite.Dispose();
                audio.Dispose();

                // Update's save, once both manifests have waited their save time (1 s, so short sessions keep their downloads), writes both
                System.Threading.Thread.Sleep(1300);
                // The 1.3 s sleep is past the 1 s save time. The pump waits for the remote
                // manifest file and for launch.lua's entry in the main manifest, whose length
                // field 8 is the length of "return 1".
                rm.Update(1001);
                fx.Pump(() => File.Exists(AppConst.RemoteManifestPath) && File.ReadAllText(AppConst.ManifestPath).Contains("launch.lua|" + rm.manifest.GetFileMeta("launch.lua").md5 + "|8|1|1|"), 3);
                // Skip(1) drops the first line; the other lines start with the URL, and ordering
                // by length puts the picture (pic.png, one character shorter) before the clip.
                Assert.Equal(new[] { pic, clip }, File.ReadAllLines(AppConst.RemoteManifestPath).Skip(1).Select(l => l.Split('|')[0]).OrderBy(u => u.Length));
                fx.Stop();

                // After a restart the picture comes from the cache, and no request reaches the
                // server.
                rm = fx.Start();
                int before = fx.Server.Requests;
                sprite = rm.LoadSprite(pic, null);
                fx.Pump(() => sprite.Ready());
                Assert.Equal(0, fx.Server.Requests - before);
                sprite.Dispose();
                // a file that the cache limit evicted is downloaded again
                File.SetLastAccessTime(AppConst.remotePath + "/" + rm.remotemanifest.GetFileName(clip), DateTime.Now.AddDays(-3));
                rm.manifest.DelExceed(Directory.GetFiles(fx.Persistent, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) - 1);
                audio = rm.LoadAudioClip(clip, null);
                fx.Pump(() => audio.Ready());
                // before still holds the count taken after the restart, so the 1 covers both
                // loads: 0 for the cached picture and 1 for the clip.
                Assert.Equal((1, typeof(AudioClip)), (fx.Server.Requests - before, audio.obj?.GetType()));
                audio.Dispose();
                fx.Stop();

                var lines = File.ReadAllLines(AppConst.RemoteManifestPath);
                // Rewrites each entry as URL|time eight days ago and keeps lines without '|'.
                // After the next start the picture is downloaded again, and only one downloaded
                // file is left beside the remote manifest.
                File.WriteAllLines(AppConst.RemoteManifestPath, lines.Select(l => l.Contains('|') ? l.Split('|')[0] + "|" + DateTime.Now.AddDays(-8) : l));
                rm = fx.Start();
                before = fx.Server.Requests;
                sprite = rm.LoadSprite(pic, null);
                fx.Pump(() => sprite.Ready());
                Assert.Equal(1, fx.Server.Requests - before);
                Assert.Single(Directory.GetFiles(AppConst.remotePath), f => !f.EndsWith(AppConst.RemoteManifestName));
                sprite.Dispose();
            }
            finally
            {
                AppConst.AsyncNum = oldAsync;
            }
        }

        [Fact]
        public void LoaderTracksABatchAndRecordsLoads()
        {
            using var fx = Fixture();
            // A picture under fr/ is the French group member; the manifest names its bundle
            // flags_fr.ab.
            Directory.CreateDirectory(Path.Combine(fx.Content, "fr/flags.ab"));
            File.WriteAllBytes(Path.Combine(fx.Content, "fr/flags.ab/flag.png"), Png(4, 4));
            // Deleting coins_atlas.png leaves icon, sword and shield in icons.ab, the three group
            // members checked below.
            File.Delete(Path.Combine(fx.Content, "common/icons.ab/coins_atlas.png"));
            var rm = Started(fx);
            var hs = new List<ResHandle>();
            var ls = new List<Loader>();
            // Every Loader is kept in ls, so finally disposes each one even when an assertion
            // throws.
            Loader New() { ls.Add(new Loader("batch")); return ls[^1]; }
            try
            {
                var batch = New();
                // While recording, loads made through rm itself are counted too: the icon loaded
                // with rm.LoadSprite appears in GetResources beside the batch's own handles.
                batch.BeginRecord(true);
                var group = batch.LoadGroup(".png");
                hs.AddRange(group);
                hs.Add(batch.Load("red.mat"));
                hs.Add(rm.LoadSprite("icon.png", null));
                Assert.Equal(hs.Select(h => h.GetPath()).Distinct(), batch.GetResources());
                batch.EndRecord();
                Assert.Equal(new[] { "icon.png", "shield.png", "sword.png" }, group.Select(h => h.GetName()).OrderBy(n => n));
                // Five handles: three group pictures, red.mat and the direct icon load; none has
                // finished yet.
                Assert.Equal((5, 0, 0.0), (batch.GetTotalCount(), batch.GetFinishedCount(), batch.GetProgress()));
                long icons = rm.manifest.GetFileMeta("icons.ab").len, misc = rm.manifest.GetFileMeta("misc.ab").len;
                Assert.Equal(2 * icons + misc, batch.GetSize());
                fx.Pump(() => hs.All(h => h.Ready()));
                // The same size, icons.ab's length twice and misc.ab's once, is reported as
                // finished once every handle is ready.
                Assert.Equal((5, 1.0, 2 * icons + misc), (batch.GetFinishedCount(), batch.GetProgress(), batch.GetFinishedSize()));
                int finished = 0;
                // OnFinish on a batch that is already done calls back at once and empties the
                // batch, so the total falls to 0.
                batch.OnFinish(() => finished++);
                Assert.Equal((1, 0), (finished, batch.GetTotalCount()));
                // recording a group that is ready already
                var ready = New();
                // Recording a group whose pictures are already loaded counts them as finished
                // straight away: 3 of 3.
                ready.BeginRecord(false);
                hs.AddRange(ready.LoadGroup(".png"));
                ready.EndRecord();
                Assert.Equal((3, 3), (ready.GetTotalCount(), ready.GetFinishedCount()));

                // a handle taken out of the batch before it is ready, or disposed, no longer holds it back
                var rest = New();
                var font = rest.Load("body.ttf");
                hs.Add(font);
                hs.Add(rest.Load("nothing.png"));
                var shield = rest.Load("shield.png");
                // font is taken out with UnLoad and shield is disposed, leaving a total of 1.
                // Progress is already 1, so OnFinish fires inside the call and finished becomes 2.
                rest.UnLoad(font);
                shield.Dispose();
                Assert.Equal((1, 2, 1.0), (rest.GetTotalCount(), rest.GetFinishedCount(), rest.GetProgress()));
                rest.OnFinish(() => finished++);
                Assert.Equal(2, finished);

                // a group in another language: its bundle downloads, the current language stays
                rm.DownLoadLang("fr");
                var fr = New();
                fr.BeginRecord(false);
                // A group with a language adds fr's picture to the three common ones: 3 + 1 = 4
                // handles. GetDownSize is flags_fr.ab's length still to fetch, and it is 0 once
                // the pump has seen the third OnFinish.
                var frs = fr.LoadGroup(".png", "fr");
                fr.EndRecord();
                hs.AddRange(frs);
                var flag = frs.Single(h => h.GetName() == "flag.png");
                Assert.Equal(("fr", "en", 4), (flag.language, rm.GetCurrentLanguage(), frs.Length));
                Assert.Equal(rm.manifest.GetFileMeta("flags_fr.ab").len, fr.GetDownSize());
                fr.OnFinish(() => finished++);
                fx.Pump(() => finished == 3);
                Assert.Equal(4, ((Sprite)flag.obj).texture.width);
                Assert.Equal(0, fr.GetDownSize());
            }
            finally
            {
                // Loaders go before handles; the pump after finally then waits for every bundle to
                // unload.
                foreach (var l in ls)
                    l.Dispose();
                foreach (var h in hs)
                    h.Dispose();
            }
            fx.Pump(() => rm.GetAllAssetBundles().Length == 0);
        }

        [Fact]
        public void ResourcesModeUnloadsReleasedAssetsAndReadsBytesOnTheMainThread()
        {
            using var fx = new ResourceFixture();
            string oldData = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
            // abfiles.txt, with three name=path entries under ui/, is written into the Resources
            // folder next to the files it points at.
            fx.Write("../Assets/Resources/abfiles.txt", "ABFILES|1|7|0\ncommon\n3\nhero.prefab=ui/hero.prefab\nred.mat=ui/red.mat\ndata.bytes=ui/data.bytes\n0\nen\n0\n0\n");
            fx.Write("../Assets/Resources/ui/hero.prefab", "{\"name\":\"hero\"}");
            fx.Write("../Assets/Resources/ui/red.mat", "{\"shader\":\"Standard\"}");
            fx.Write("../Assets/Resources/ui/data.bytes", "\u0001\u0002");
            // UNITY_DATA_PATH points at the Assets folder written above and UseResources is
            // switched on; finally puts both back, along with the log hook.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(fx.Persistent, "..", "Assets"));
            AppConst.UseResources = true;
            var errors = new List<string>();
            // Errors logged during the test are collected so the test can check that reloading
            // logs none.
            Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onLog;
            try
            {
                var rm = fx.Start(false);
                var hs = new[] { rm.LoadPrefab("hero.prefab", null), rm.AsyncLoadAsset("red.mat") };
                fx.Pump(() => hs.All(h => h.Ready()));
                var mat = hs[1].obj;
                foreach (var h in hs)
                    h.Dispose();
                // the released material is unloaded, so it is read again; the prefab is left alone
                var again = rm.AsyncLoadAsset("red.mat");
                fx.Pump(() => again.Ready());
                Assert.NotSame(mat, again.obj);
                Assert.Empty(errors);
                // With mainLoad set, one frame reads the bytes on the main thread.
                rm.mainLoad = 100;
                var bytes = rm.AsyncLoadAsset("data.bytes");
                fx.Frame();
                Assert.Equal(new byte[] { 1, 2 }, bytes.obj);
                again.Dispose();
                bytes.Dispose();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                AppConst.UseResources = false;
                Environment.SetEnvironmentVariable("UNITY_DATA_PATH", oldData);
            }
        }
    }
}
