// Plays Unity's part for the game: makes the scene objects the code finds by name, adds Boot, runs the frame loop, quits.
using System;
using System.Diagnostics;
using System.Threading;
using AlteZo;
using HedgehogTeam.EasyTouch;
using UnityEngine;

static class Program
{
    const double FrameTime = 1.0 / 60;

    /// <summary>Player [--frames N]: runs until N frames, Ctrl-C or Application.Quit, then sends OnApplicationQuit.</summary>
    static int Main(string[] args)
    {
        int frames = int.MaxValue;
        int at = Array.IndexOf(args, "--frames");
        if (at >= 0 && (at + 1 >= args.Length || !int.TryParse(args[at + 1], out frames)))
        {
            Console.Error.WriteLine("usage: Player [--frames N]");
            return 2;
        }
        bool stop = false;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop = true; };

        BuildScene();
        var clock = Stopwatch.StartNew();
        for (int i = 0; i < frames && !stop && !Application.QuitRequested; i++)
        {
            EngineLoop.RunFrame();
            if (Time.frameCount % 60 == 0)
                Console.WriteLine("Player: frame {0}, {1:F1} s", Time.frameCount, Time.realtimeSinceStartup);
            double wait = (i + 1) * FrameTime - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        Console.WriteLine("Player: quit after {0} frames", Time.frameCount);
        EngineLoop.Quit();
        return 0;
    }

    /// <summary>The scene: PlatformManager, MaskCamera, Hidden, the main camera, and Root with EasyTouch and Boot (Root set before Awake).</summary>
    static void BuildScene()
    {
        new GameObject("PlatformManager").AddComponent<PlatformManager>();
        new GameObject("MaskCamera").AddComponent<Camera>();
        new GameObject("Hidden");
        var cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        var root = new GameObject("Root");
        root.SetActive(false);
        root.AddComponent<EasyTouch>();
        var boot = root.AddComponent<Boot>();
        boot.Root = root.transform;
        root.SetActive(true);
    }
}
