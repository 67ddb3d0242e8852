/*
 * Exercises the core utilities through their public calls. Logging and profiling are observed by
 * hooking Application.logMessageReceived and Console.Out. Compression, RC4, the converters, JSON,
 * hashing and manifest lines are checked by round trips and known values. JobManager is driven by
 * pumping its Update until the finish callbacks fire. Tests that touch disk write into fresh
 * GUID-named folders from NewDir. The JobManager singleton is destroyed in a finally block, and
 * EngineLoop.Reset stands in for a restart so LocalDB must read back persisted values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;
using Xunit;

namespace AlteZo.Tests
{
    public class CoreJobsTests
    {
        /// <summary>
        /// Makes a new empty folder named by a GUID under TestEnv.Root, so each caller writes where
        /// no other test does.
        /// </summary>
        static string NewDir()
        {
            var dir = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void LoggerWritesThroughDebugAndToTheLogFile()
        {
            var seen = new List<string>();
            // Each message is recorded as "type:text" so the assertion checks both the level
            // Logger chose and the formatted text.
            Application.LogCallback onLog = (text, stack, type) => seen.Add(type + ":" + text);
            Application.logMessageReceived += onLog;
            var console = new StringWriter();
            // Console output goes to a StringWriter to prove Logger also writes to the console;
            // the finally block restores the old writer so a throwing call cannot leave later
            // output captured.
            var stdout = Console.Out;
            Console.SetOut(console);
            try
            {
                Logger.Info("value {0}", 42);
                Logger.LogError("broken {0}", "disk");
                // ColorLog is expected to wrap the formatted text in a rich-text color tag and log
                // it at the plain Log level.
                Logger.ColorLog("red", "hp {0}", 5);
            }
            finally
            {
                Console.SetOut(stdout);
                Application.logMessageReceived -= onLog;
            }
            Assert.Equal(new[] { "Log:value 42", "Error:broken disk", "Log:<color=red>hp 5</color>" }, seen);
            Assert.Contains("value 42", console.ToString());
            var logFile = File.ReadAllText(Application.persistentDataPath + "/log.txt");
            Assert.Contains("value 42", logFile);
            Assert.Contains("broken disk", logFile);
            // A false condition makes Logger.Assert throw a plain Exception carrying the formatted
            // message.
            Assert.Throws<Exception>(() => Logger.Assert(false, "bad {0}", 1));
        }

        [Fact]
        public void TimeProfilerMeasuresOncePerNameAndDumps()
        {
            var seen = new List<string>();
            Application.LogCallback onLog = (text, stack, type) => seen.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                TimeProfiler.Start("profiled");
                // The 30 ms sleep lets the measured time clear the 25 ms lower bound checked
                // below; the 5000 ms ceiling leaves room for slow machines.
                System.Threading.Thread.Sleep(30);
                TimeProfiler.End("profiled");
                // Ending a name that was never started must add nothing to the dump, as the last
                // assertion checks.
                TimeProfiler.End("never-started");
                TimeProfiler.Dump();
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            // The dump is the last message logged; its line for "profiled" is found by prefix.
            var dump = seen.Last();
            var line = dump.Split('\n').Single(l => l.StartsWith("profiled"));
            // The number is the text after "=>" with trailing m and s characters trimmed, parsed
            // with the invariant culture so a comma-decimal locale does not break it.
            var ms = double.Parse(line.Split("=>")[1].Trim().TrimEnd('m', 's'), System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(ms, 25, 5000);
            Assert.DoesNotContain("never-started", dump);
        }

        [Fact]
        public void CompressUtilsGzipAndLz4RoundTripFiles()
        {
            var words = new[] { "alpha", "beta", "gamma", "delta", "epsilon", "zeta", "eta", "theta" };
            var rnd = new System.Random(7);
            // The fixed seed 7 makes the text repeatable: 4000 words drawn from eight, each with a
            // number below 100, repetitive enough that LZ4 must shrink it.
            var text = string.Join(" ", Enumerable.Range(0, 4000).Select(_ => words[rnd.Next(words.Length)] + rnd.Next(100)));
            var original = Encoding.UTF8.GetBytes(text);
            var path = Path.Combine(NewDir(), "data.bin");

            File.WriteAllBytes(path, original);
            // ZipFile rewrites the file in place; 0x1f 0x8b is the gzip magic number, so the first
            // two bytes prove the output is gzip.
            CompressUtils.ZipFile(path);
            var zipped = File.ReadAllBytes(path);
            Assert.Equal(new byte[] { 0x1f, 0x8b }, zipped.Take(2));
            CompressUtils.UnzipFile(path);
            Assert.Equal(original, File.ReadAllBytes(path));

            // LZ4_CompressFile also rewrites in place and returns the new length, which must be
            // smaller than the input and equal the size on disk.
            var len = CompressUtils.LZ4_CompressFile(path);
            Assert.InRange(len, 1, original.Length - 1);
            Assert.Equal(len, new FileInfo(path).Length);
            CompressUtils.LZ4_DecompressFile(path);
            Assert.Equal(original, File.ReadAllBytes(path));

            // A block that holds more than three times its size, as a manifest's text does.
            var manifest = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Range(0, 300).Select(i => "file" + i + ".ab|0123456789abcdef0123456789abcdef|1024|0|1|0|\n")));
            File.WriteAllBytes(path, manifest);
            // The 300 lines differ only in their index, so the block must shrink to at most a
            // quarter of its length.
            Assert.InRange(CompressUtils.LZ4_CompressFile(path), 1, manifest.Length / 4);
            CompressUtils.LZ4_DecompressFile(path);
            Assert.Equal(manifest, File.ReadAllBytes(path));

            // A block that is not LZ4 is refused, and the file stays as it was.
            Assert.Null(CompressUtils.LZ4_Decompress(new byte[] { 0xff, 0xff, 0xff, 0xff }));
        }

        [Fact]
        public void Rc4EncryptsWithTheStandardKeystreamAndDecryptsAgain()
        {
            // RC4 XORs the buffer in place with a keystream built from the key.
            var data = Encoding.ASCII.GetBytes("Plaintext");
            RC4.Encrypt(data, "Key");
            // The expected hex is the known keystream output for key "Key" over "Plaintext".
            Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(data));
            // Encrypting again with the same key XORs the same keystream a second time and
            // restores the plaintext.
            RC4.Encrypt(data, "Key");
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(data));
        }

        [Fact]
        public void DataConverterRoundTripsEachType()
        {
            // Each value goes through GetString and back through the matching To* call, and must
            // come back exactly, including float components and non-ASCII text.
            Assert.True(DataConverter.ToBoolean(DataConverter.GetString(true)));
            Assert.Equal(3.25f, DataConverter.ToSingle(DataConverter.GetString(3.25f)));
            Assert.Equal(-17, DataConverter.ToInt32(DataConverter.GetString(-17)));
            Assert.Equal("héllo", DataConverter.ToString(DataConverter.GetString("héllo")));
            // A null string reads back as an empty string, not null.
            Assert.Equal("", DataConverter.ToString(DataConverter.GetString((string)null)));
            Assert.Equal(new Color(0.1f, 0.2f, 0.3f, 0.4f), DataConverter.ToColor(DataConverter.GetString(new Color(0.1f, 0.2f, 0.3f, 0.4f))));
            Assert.Equal(new Vector2(1, 2), DataConverter.ToVector2(DataConverter.GetString(new Vector2(1, 2))));
            Assert.Equal(new Vector3(1, 2, 3), DataConverter.ToVector3(DataConverter.GetString(new Vector3(1, 2, 3))));
            Assert.Equal(new Vector4(1, 2, 3, 4), DataConverter.ToVector4(DataConverter.GetString(new Vector4(1, 2, 3, 4))));
            // Empty strings give the defaults.
            Assert.Equal(Color.white, DataConverter.ToColor(""));
            // A null input to ToInt32 gives 0 rather than throwing.
            Assert.Equal(0, DataConverter.ToInt32(null));
        }

        [Fact]
        public void JsonUtilsLoadsSavesWalksAndReads()
        {
            var json = JsonUtils.Load("{\"a\":1,\"b\":\"two\",\"c\":2.5}");
            Assert.Equal(1, json.Get<int>("a"));
            Assert.Equal("two", json.Get<string>("b"));
            Assert.Equal(2.5f, json.Get<float>("c"));
            // A missing key, or an empty one, gives default(T), here 0.
            Assert.Equal(0, json.Get<int>("missing"));
            Assert.Equal(0, json.Get<int>(""));

            var keys = new List<string>();
            // ForEach visits keys in document order (a, b, c) and shows each value through its
            // string form.
            json.ForEach((key, value) => keys.Add(key + "=" + value));
            Assert.Equal(new[] { "a=1", "b=two", "c=2.5" }, keys);
            var strings = new List<string>();
            // The typed ForEach converts every value to string, so the number 1 arrives as "1".
            json.ForEach<string>((key, value) => strings.Add(value));
            Assert.Equal(new[] { "1", "two", "2.5" }, strings);

            var path = Path.Combine(NewDir(), "saved.json");
            // SaveToFile writes any object as JSON; LoadFromFile reads it back.
            new Dictionary<string, int> { { "x", 5 } }.SaveToFile(path);
            Assert.Equal(5, JsonUtils.LoadFromFile(path).Get<int>("x"));

            // Malformed text and null both give null instead of throwing.
            Assert.Null(JsonUtils.Load("{not json"));
            Assert.Null(JsonUtils.Load(null));
        }

        [Fact]
        public void UtilityHashesCrcAndPaths()
        {
            // md5("abc") = 900150983cd24fb0d6963f7d28e17f72; the 16-digit form is its middle.
            Assert.Equal("3cd24fb0d6963f7d", Utility.GetMD5_16Bits("abc"));
            var path = Path.Combine(NewDir(), "abc.txt");
            File.WriteAllText(path, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utility.BuildFileMD5(path));
            Assert.Equal("3cd24fb0d6963f7d", Utility.GetFileMD5_16Bits(path));
            // A missing file gives an empty MD5 string and a size of 0.
            Assert.Equal("", Utility.BuildFileMD5(path + ".missing"));
            Assert.Equal(3, Utility.GetFileSize(path));
            Assert.Equal(0, Utility.GetFileSize(path + ".missing"));

            // Even positions mix the byte in directly; odd positions take the complement.
            Assert.Equal(5, Utility.calcCRC(new byte[] { 5 }, 0, 1, 0));
            // Offset 1 is an odd position, so the byte 5 enters as its complement ~5.
            Assert.Equal(~5, Utility.calcCRC(new byte[] { 0, 5 }, 1, 1, 0));
            // A length of zero leaves the starting value 99 unchanged.
            Assert.Equal(99, Utility.calcCRC(new byte[] { 1, 2 }, 0, 0, 99));
            // UintMoveRight shifts -1 as an unsigned 32-bit value: 0xFFFFFFFF >> 28 is 15, where a
            // signed shift would stay -1.
            Assert.Equal(15, Utility.UintMoveRight(-1, 28));
            Assert.Equal(0x0201, Utility.byteReverse_ushort(0x0102));
            Assert.Equal(0x04030201, Utility.byteReverse_int(0x01020304));

            // GetPathNoExt removes only the last extension, so "a/b.c.txt" becomes "a/b.c".
            Assert.Equal("a/b.c", Utility.GetPathNoExt("a/b.c.txt"));
            // This variant gives back the platform separator, hence the Path.Combine expectation.
            Assert.Equal(Path.Combine("a", "b"), Utility.GetPathWithoutExtension("a/b.txt"));
        }

        [Fact]
        public void FileMetaParsesAndWritesAManifestLine()
        {
            // Fields split on '|' in the order name, md5, len, user, loaded, offset, files; the
            // flags are 1 or 0 and the file list is joined with '*'.
            var fm = FileMeta.ParseString("ui.ab|abc123|42|1|0|7|a.prefab*b.png");
            Assert.Equal("ui.ab", fm.name);
            Assert.Equal("abc123", fm.md5);
            Assert.Equal(42u, fm.len);
            Assert.True(fm.user);
            Assert.False(fm.loaded);
            Assert.Equal(7ul, fm.offset);
            Assert.Equal(new[] { "a.prefab", "b.png" }, fm.files);
            // GetLongName puts the md5 before the name.
            Assert.Equal("abc123ui.ab", fm.GetLongName());
            Assert.Equal("ui.ab|abc123|42|1|0|7|a.prefab*b.png", fm.ToString());

            // An empty last field gives an empty file list, and ToString still writes the trailing
            // '|'.
            var raw = FileMeta.ParseString("launch.lua|ffee|3|0|1|0|");
            Assert.Empty(raw.files);
            Assert.Equal("launch.lua|ffee|3|0|1|0|", raw.ToString());
        }

        [Fact]
        public void VersionManagerParsesTheServerVersionAndCompares()
        {
            var vm = new VersionManager();
            // FullVersion is split on dots into five numbers.
            vm.ParseServerVersion(JsonMapper.ToObject("{\"FullVersion\":\"1.2.3.4.5\",\"AppUrl\":\"http://127.0.0.1/app\"}"));
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, vm.GetRemoteVersion());
            // With remote "1.2.3.4.5", a local build of 3 needs a resource update and a local
            // build of 4 does not.
            vm.SetLocalBuildVersion(3);
            Assert.True(vm.NeedUpdateRes());
            vm.SetLocalBuildVersion(4);
            Assert.False(vm.NeedUpdateRes());
            Assert.True(vm.NeedUpdateApp());
            // UpdateApp opens AppUrl; Application.LastOpenedURL records what was opened.
            vm.UpdateApp();
            Assert.Equal("http://127.0.0.1/app", Application.LastOpenedURL);

            // Parts compare as numbers, so 10 beats 9; missing parts count as zero, so "1.2.0"
            // equals "1.2", and any version beats an empty one.
            Assert.Equal(1, new AppVersion("1.2.10").Compares("1.2.9"));
            Assert.Equal(-1, new AppVersion("1.2").Compares("1.2.1"));
            Assert.Equal(0, new AppVersion("1.2.0").Compares("1.2"));
            Assert.Equal(1, new AppVersion("1.0").Compares(""));
            // Extract pads with ".0" or cuts to the requested count of parts.
            Assert.Equal("1.2.0", new AppVersion("1.2").Extract(3));
            Assert.Equal("1.2", new AppVersion("1.2.7").Extract(2));
        }

        [Fact]
        public void JobManagerRunsJobsOnWorkersAndFinishesOnTheMainThread()
        {
            var dir = NewDir();
            var finished = new List<Job>();
            var jm = JobManager.Instance;
            // The callback is reached through jm.Update, which the test pumps on its own thread,
            // so the list needs no lock.
            jm.onfinish = job => finished.Add(job);
            try
            {
                var target = Path.Combine(dir, "saved.txt");
                jm.AddJob(Job.SaveFile(target, "hello jobs"));
                // TestEnv.Pump calls jm.Update until the condition holds.
                TestEnv.Pump(() => finished.Count == 1, jm.Update);
                Assert.Equal(JobKind.SAVEFILE, finished[0].kind);
                Assert.Equal("hello jobs", File.ReadAllText(target));

                byte[] read = null;
                // A ReadFile job leaves the file's bytes in job.result.
                jm.onfinish = job => read = (byte[])job.result;
                jm.AddJob(Job.ReadFile(target));
                TestEnv.Pump(() => read != null, jm.Update);
                Assert.Equal("hello jobs", Encoding.UTF8.GetString(read));

                // Two reads of one file in jobs that saves used before: each finishes.
                int saved = 0, reads = 0;
                jm.onfinish = job => saved++;
                jm.AddJob(Job.SaveFile(target, "hello jobs"));
                jm.AddJob(Job.SaveFile(target + "2", "two"));
                TestEnv.Pump(() => saved == 2, jm.Update);
                jm.onfinish = job => reads++;
                System.Threading.Thread.Sleep(50); // the workers wait for the next Update
                jm.AddJob(Job.ReadFile(target));
                jm.AddJob(Job.ReadFile(target));
                // Both reads of the same file must finish even though the workers sat idle after
                // the saves.
                TestEnv.Pump(() => reads == 2, jm.Update, 3);

                // A bundle shipped with the stream assets is copied into the bundle folder.
                Directory.CreateDirectory(AppConst.StreamABPath);
                Directory.CreateDirectory(AppConst.ABPath);
                // CopyAPK takes the named file from StreamABPath and writes it under the same name
                // in ABPath.
                File.WriteAllText(AppConst.StreamABPath + "/ff00ui.ab", "bundle");
                var copied = false;
                jm.onfinish = job => copied = job.kind == JobKind.COPYAPK;
                jm.AddJob(Job.CopyAPK("ff00ui.ab"));
                TestEnv.Pump(() => copied, jm.Update);
                Assert.Equal("bundle", File.ReadAllText(AppConst.ABPath + "/ff00ui.ab"));
            }
            finally
            {
                // Destroying the singleton in finally keeps a failed assertion from leaving it,
                // and its callback, to later tests.
                Singleton<JobManager>.DestroyInstance();
            }
            Assert.False(Singleton<JobManager>.HasInstance());
        }

        [Fact]
        public void LocalDbValuesPersistAcrossARestart()
        {
            LocalDB.SetInt("level", 7);
            LocalDB.SetString("name", "zed");
            LocalDB.SetFloat("volume", 0.5f);
            LocalDB.SetInt("gone", 1);
            // Deleting a key must survive the restart too, so "gone" stays absent afterwards.
            LocalDB.Delete("gone");
            LocalDB.SetInt("other", 2);
            // EngineLoop.Reset acts as a restart, so the values read next must come from what
            // LocalDB persisted.
            EngineLoop.Reset();
            Assert.Equal(7, LocalDB.GetInt("level"));
            Assert.Equal("zed", LocalDB.GetString("name"));
            Assert.Equal(0.5f, LocalDB.GetFloat("volume"));
            Assert.False(LocalDB.HasKey("gone"));
            // For a missing key GetInt returns the given default, -1.
            Assert.Equal(-1, LocalDB.GetInt("gone", -1));
            // ClearDB removes every stored key.
            LocalDB.ClearDB();
            Assert.False(LocalDB.HasKey("level"));
        }
    }
}
