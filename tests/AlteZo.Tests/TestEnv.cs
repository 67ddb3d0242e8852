/*
 * Runs once when the test assembly loads and gives the process its own temporary tree, named after
 * the process id, as the persistent and data folders through environment variables. Pump is the
 * loop every test uses to advance frames until a condition holds. Tests run one at a time because
 * they share static engine state.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AlteZo.Tests
{
    /// <summary>Points the engine stand-in's folders at a fresh temporary tree before any test runs.</summary>
    static class TestEnv
    {
        public static string Root;

        [ModuleInitializer]
        internal static void Init()
        {
            // Deletes a tree left behind by an earlier process that had the same id.
            Root = Path.Combine(Path.GetTempPath(), "altezo-tests-" + Environment.ProcessId);
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Root, "persistent"));
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Root, "data"));
            Directory.CreateDirectory(Path.Combine(Root, "data", "StreamingAssets"));
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>Runs main-thread updates until done() holds, failing after a few seconds.</summary>
        public static void Pump(Func<bool> done, Action update, int seconds = 10)
        {
            // The deadline is wall-clock time. done is checked before each update, so a condition
            // that already holds runs no frame. The short sleep gives worker threads time to
            // progress between frames.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not reached");
                update();
                System.Threading.Thread.Sleep(2);
            }
        }
    }
}
