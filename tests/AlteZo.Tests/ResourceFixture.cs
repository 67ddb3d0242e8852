using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace AlteZo.Tests
{
    /// <summary>
    /// A content folder served by the stand-in resource server on a free loopback port, a fresh persistent
    /// folder, and the ResourceManager that the program makes (Singleton Instance, ready on onReady).
    /// Dispose tears all of it down.
    /// </summary>
    sealed class ResourceFixture : IDisposable
    {
        public readonly string Content, Persistent, Url;
        public ResourceServer.Server Server;
        readonly string oldPersistent = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
        readonly int port;

        /// <summary>files: content-relative path, text ("common/launch.lua", "--") pairs.</summary>
        public ResourceFixture(params string[] files)
        {
            string dir = Path.Combine(TestEnv.Root, "res-" + Guid.NewGuid().ToString("N"));
            Content = Path.Combine(dir, "content");
            Persistent = Path.Combine(dir, "persistent");
            Directory.CreateDirectory(Path.Combine(Content, "common"));
            Directory.CreateDirectory(Path.Combine(Content, AppConst.DefaultLanguage));
            for (int i = 0; i + 1 < files.Length; i += 2)
                Write(files[i], files[i + 1]);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
            port = FreePort();
            Url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", Url);
            Server = ResourceServer.Server.Start(port, Content);
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Write(string path, string text)
        {
            string full = Path.Combine(Content, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        /// <summary>Boot's scene pieces the manager needs: CoroutineManager (on Root) and Hidden.</summary>
        void Scene()
        {
            if (CoroutineManager.Instance == null)
                new GameObject("Root").AddComponent<CoroutineManager>();
            if (GameObject.Find("Hidden") == null)
                new GameObject("Hidden");
        }

        /// <summary>Gets the manager as GamePrecedure does and, if ready is set, runs frames until onReady.</summary>
        public ResourceManager Start(bool ready = true)
        {
            Scene();
            var rm = Singleton<ResourceManager>.Instance;
            bool done = rm.IsReady();
            rm.onReady += () => done = true;
            if (ready)
                Pump(() => done);
            return rm;
        }

        /// <summary>One frame as Boot runs it: the engine loop, then JobManager and ResourceManager updates.</summary>
        public void Frame()
        {
            EngineLoop.RunFrame();
            JobManager.Instance.Update();
            if (ResourceManager.HasInstance())
                ResourceManager.Instance.Update(Time.deltaTime * 1000);
        }

        public void Pump(Func<bool> done, int seconds = 10) => TestEnv.Pump(done, Frame, seconds);

        /// <summary>Ends the run as Boot's OnApplicationQuit does, keeping the persistent folder for a next start.</summary>
        public void Stop()
        {
            Singleton<JobManager>.DestroyInstance();
            Singleton<ResourceManager>.DestroyInstance();
            Singleton<VersionManager>.DestroyInstance();
            Singleton<ResourceProfile>.DestroyInstance();
            Core.FileStreamNI.Destroy();
            EngineLoop.Reset();
        }

        /// <summary>The error ErrorSystem holds ("Option: message"), or null; clears it.</summary>
        public static string TakeError()
        {
            var t = typeof(ErrorSystem);
            var f = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            var opt = (ErrorSystemOption)t.GetField("option", f).GetValue(null);
            string text = opt == ErrorSystemOption.None ? null : opt + ": " + t.GetField("message", f).GetValue(null);
            t.GetField("option", f).SetValue(null, ErrorSystemOption.None);
            return text;
        }

        public void Dispose()
        {
            Stop();
            Server?.Dispose();
            TakeError();
            Environment.SetEnvironmentVariable("ALTEZO_RESOURCE_SERVER", null);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", oldPersistent);
            Core.FileStreamNI.Destroy();
            try { Directory.Delete(Path.GetDirectoryName(Content), true); } catch (IOException) { }
        }
    }
}
