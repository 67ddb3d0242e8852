// Stand-in for the game's resource server (CDN), written from the client's manifest parser and download code.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ResourceServer
{
    /// <summary>
    /// Serves a content folder: each top folder is a language slot ("common", "en", ...) of raw files and
    /// "*.ab" bundle folders (served as zips). GET /branch/abfiles answers the LZ4 block of the version and
    /// manifest JSON; GET /lang/md5name answers that file; any other path answers the file under the folder.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const string ManifestName = "abfiles";
        readonly HttpListener listener = new HttpListener();
        readonly string folder;
        Dictionary<string, Func<byte[]>> files = new Dictionary<string, Func<byte[]>>();
        public int Requests;

        [DllImport("lz4")] static extern int LZ4_compressBound(int size);
        [DllImport("lz4")] static extern int LZ4_compress_default(byte[] src, byte[] dst, int srcSize, int dstCapacity);

        Server(int port, string folder)
        {
            this.folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Starts serving folder on 127.0.0.1:port in the background until disposed.</summary>
        public static Server Start(int port, string folder) => new Server(port, folder);

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ResourceServer <port> <content folder>");
                Environment.Exit(2);
            }
            using (Start(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("ResourceServer: http://127.0.0.1:" + args[0] + "/ serving " + Path.GetFullPath(args[1]));
                var quit = new System.Threading.ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
                AppDomain.CurrentDomain.ProcessExit += (s, e) => quit.Set();
                quit.WaitOne();
            }
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(ctx));
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            System.Threading.Interlocked.Increment(ref Requests);
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).Trim('/');
            byte[] body = null;
            try
            {
                var segs = path.Split('/');
                if (segs.Length == 2 && segs[1] == ManifestName)
                    body = Manifest();
                else
                    body = (segs.Length == 2 ? Lookup(path) : null) ?? Plain(path);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("ResourceServer: " + path + ": " + e.Message);
            }
            Console.WriteLine("ResourceServer: GET " + ctx.Request.Url.PathAndQuery + (body == null ? " 404" : " " + body.Length));
            try
            {
                ctx.Response.StatusCode = body == null ? 404 : 200;
                if (body != null)
                {
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                }
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        byte[] Lookup(string path)
        {
            Func<byte[]> read;
            lock (this)
            {
                if (!files.TryGetValue(path, out read))
                {
                    BuildManifestText();
                    files.TryGetValue(path, out read);
                }
            }
            return read?.Invoke();
        }

        byte[] Plain(string path)
        {
            string full = Path.GetFullPath(Path.Combine(folder, path));
            if (!full.StartsWith(folder))
                return null;
            if (Directory.Exists(full) && full.EndsWith(".ab"))
                return Zip(full, path.Split('/')[0]);
            return File.Exists(full) ? File.ReadAllBytes(full) : null;
        }

        /// <summary>The LZ4 block of {"version":{...},"abfiles":"manifest text"}.</summary>
        byte[] Manifest()
        {
            var version = ReadVersion();
            string text;
            lock (this)
                text = BuildManifestText();
            var json = new JsonObject
            {
                ["version"] = new JsonObject { ["FullVersion"] = (string)version["FullVersion"], ["AppUrl"] = (string)version["AppUrl"] },
                ["abfiles"] = text
            };
            var src = Encoding.UTF8.GetBytes(json.ToJsonString());
            var dst = new byte[LZ4_compressBound(src.Length)];
            int n = LZ4_compress_default(src, dst, src.Length, dst.Length);
            return dst.Take(n).ToArray();
        }

        /// <summary>version.json in the folder, if any: FullVersion "A.B.D.E.F", AppUrl, MaxFileSize (cache limit).</summary>
        JsonObject ReadVersion()
        {
            string file = Path.Combine(folder, "version.json");
            var v = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
            v["FullVersion"] ??= "1.0.0.1.0";
            v["AppUrl"] ??= "";
            v["MaxFileSize"] ??= 1L << 30;
            return v;
        }

        class Meta
        {
            public string name, path, lang;
            public bool bundle;
            public string[] assets = new string[0], depends = new string[0];
            public byte[] Read() => bundle ? Zip(path, lang) : File.ReadAllBytes(path);
        }

        /// <summary>
        /// The manifest text as ResourceManifest.ParseString reads it: "ABFILES|1|version|maxFileSize", the ui.ab
        /// line, then per slot: lang, file count, "name|md5|len|raw|loaded|offset|asset*asset" lines, depend count,
        /// "index:index*index" lines, atlas count, "atlasfile:sprite*sprite" lines. Refreshes the file table.
        /// </summary>
        string BuildManifestText()
        {
            var version = ReadVersion();
            var table = new Dictionary<string, Func<byte[]>>();
            var sb = new StringBuilder();
            string splash = null;
            var slots = new StringBuilder();
            foreach (var dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal))
            {
                string lang = Path.GetFileName(dir);
                var metas = new List<Meta>();
                Walk(dir, lang, metas);
                metas.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
                var atlas = new List<string>();
                var lines = new List<string>();
                foreach (var m in metas)
                {
                    var data = m.Read();
                    string md5 = Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant();
                    string line = m.name + "|" + md5 + "|" + data.Length + "|" + (m.bundle ? "0" : "1") + "|0|0|" + string.Join("*", m.assets);
                    lines.Add(line);
                    if (lang == "common" && m.name == "ui.ab")
                        splash = line;
                    table[lang + "/" + md5 + m.name] = m.Read;
                    if (m.bundle)
                        foreach (var f in Directory.GetFiles(m.path, "*.spriteatlas", SearchOption.AllDirectories))
                        {
                            var sprites = JsonNode.Parse(File.ReadAllText(f)).AsArray().Select(s => (string)s).Select(s => Path.HasExtension(s) ? s : s + ".png");
                            atlas.Add(Path.GetFileName(f).ToLowerInvariant() + ":" + string.Join("*", sprites).ToLowerInvariant());
                        }
                }
                var deps = new List<string>();
                for (int i = 0; i < metas.Count; i++)
                    if (metas[i].depends.Length > 0)
                        deps.Add(i + ":" + string.Join("*", metas[i].depends.Select(d => metas.FindIndex(x => x.name == SlotName(d.ToLowerInvariant(), lang)))));
                slots.Append(lang).Append('\n').Append(metas.Count).Append('\n');
                foreach (var l in lines)
                    slots.Append(l).Append('\n');
                slots.Append(deps.Count).Append('\n');
                foreach (var l in deps)
                    slots.Append(l).Append('\n');
                slots.Append(atlas.Count).Append('\n');
                foreach (var l in atlas)
                    slots.Append(l).Append('\n');
            }
            string build = ((string)version["FullVersion"]).Split('.')[3];
            sb.Append("ABFILES|1|").Append(build).Append('|').Append((long)version["MaxFileSize"]).Append('\n');
            if (splash != null)
                sb.Append(splash).Append('\n');
            sb.Append(slots);
            files = table;
            return sb.ToString();
        }

        /// <summary>Names outside "common" carry the slot's suffix before the extension (the client strips it).</summary>
        static string SlotName(string name, string lang)
        {
            string stem = Path.GetFileNameWithoutExtension(name), sfx = "_" + lang;
            if (lang == "common" || stem.EndsWith(sfx))
                return name;
            return stem + sfx + Path.GetExtension(name);
        }

        /// <summary>Raw files and *.ab folders at any depth of a slot; a bundle's ".depends" lists bundle names.</summary>
        static void Walk(string dir, string lang, List<Meta> metas)
        {
            foreach (var f in Directory.GetFiles(dir))
                if (!Path.GetFileName(f).StartsWith("."))
                    metas.Add(new Meta { name = SlotName(Path.GetFileName(f).ToLowerInvariant(), lang), path = f });
            foreach (var d in Directory.GetDirectories(dir))
            {
                if (!d.EndsWith(".ab"))
                {
                    Walk(d, lang, metas);
                    continue;
                }
                string deps = Path.Combine(d, ".depends");
                metas.Add(new Meta
                {
                    name = SlotName(Path.GetFileName(d).ToLowerInvariant(), lang),
                    path = d,
                    lang = lang,
                    bundle = true,
                    assets = Entries(d, lang).Select(e => e.Key).ToArray(),
                    depends = File.Exists(deps) ? File.ReadAllText(deps).Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0]
                });
            }
        }

        /// <summary>A bundle's assets: "assets/slot/bundle/relative/path" (lower case) to the file; each slot has its own paths.</summary>
        static List<KeyValuePair<string, string>> Entries(string bundleDir, string lang)
        {
            string prefix = ("assets/" + lang + "/" + Path.GetFileNameWithoutExtension(bundleDir) + "/").ToLowerInvariant();
            return Directory.GetFiles(bundleDir, "*", SearchOption.AllDirectories)
                .Where(f => !Path.GetFileName(f).StartsWith("."))
                .Select(f => new KeyValuePair<string, string>(prefix + Path.GetRelativePath(bundleDir, f).Replace('\\', '/').ToLowerInvariant(), f))
                .OrderBy(e => e.Key, StringComparer.Ordinal).ToList();
        }

        /// <summary>The bundle zip, the same bytes for the same files (fixed entry times).</summary>
        static byte[] Zip(string bundleDir, string lang)
        {
            var ms = new MemoryStream();
            using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                foreach (var e in Entries(bundleDir, lang))
                {
                    var entry = zip.CreateEntry(e.Key, CompressionLevel.Optimal);
                    entry.LastWriteTime = new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using var s = entry.Open();
                    var data = File.ReadAllBytes(e.Value);
                    s.Write(data, 0, data.Length);
                }
            return ms.ToArray();
        }
    }
}
