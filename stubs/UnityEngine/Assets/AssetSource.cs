// Stand-in for Unity's asset import (Unity engine): turns asset files into objects by extension, for asset bundles and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine.U2D;
namespace UnityEngine
{
    /// <summary>Asset files by path (a bundle's entries or the Resources folder), decoded once and cached.</summary>
    internal abstract class AssetSource
    {
        readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The asset paths that name matches.</summary>
        internal abstract IEnumerable<string> Find(string name);
        internal abstract byte[] Read(string path);

        /// <summary>The type an asset file becomes when want is asked for.</summary>
        internal static Type Kind(string path, Type want)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".prefab": return typeof(GameObject);
                case ".png": case ".jpg": case ".jpeg": return want == typeof(Sprite) ? typeof(Sprite) : typeof(Texture2D);
                case ".txt": case ".json": case ".bytes": case ".lua": case ".pb": case ".xml": case ".csv": return typeof(TextAsset);
                case ".mat": return typeof(Material);
                case ".asset": return typeof(TMPro.TMP_FontAsset);
                case ".ttf": case ".otf": return typeof(Font);
                case ".spriteatlas": return typeof(SpriteAtlas);
                case ".mp3": case ".wav": case ".ogg": return typeof(AudioClip);
            }
            return null;
        }

        internal Object Load(string name, Type want)
        {
            foreach (string path in Find(name))
            {
                Object o = LoadPath(path, want);
                if (o != null)
                    return o;
            }
            return null;
        }

        /// <summary>The asset at path as want (or null when it cannot be one), the same object on every call.</summary>
        internal Object LoadPath(string path, Type want)
        {
            want ??= typeof(Object);
            Type kind = Kind(path, want);
            if (kind == null || !want.IsAssignableFrom(kind))
                return null;
            string key = path + "|" + kind.Name;
            if (cache.TryGetValue(key, out Object o) && o != null)
                return o;
            o = Decode(path, Read(path), kind);
            if (o != null)
            {
                o.name = Path.GetFileNameWithoutExtension(path);
                cache[key] = o;
            }
            return o;
        }

        internal IEnumerable<Object> Loaded => cache.Values;

        internal void Forget(Object o)
        {
            foreach (var kv in cache)
                if (ReferenceEquals(kv.Value, o))
                {
                    cache.Remove(kv.Key);
                    return;
                }
        }

        /// <summary>Another asset named from inside this one: first beside it, then by its own name, then (bundles) in the other loaded bundles.</summary>
        internal Object LoadRelated(string from, string name, Type want)
        {
            string dir = Path.GetDirectoryName(from)?.Replace('\\', '/');
            return (string.IsNullOrEmpty(dir) ? null : Load(dir + "/" + name, want)) ?? Load(name, want)
                ?? (this is AssetBundle.BundleSource ? AssetBundle.FindLoaded(name, want) : null);
        }

        Object Decode(string path, byte[] data, Type kind)
        {
            if (data == null)
                return null;
            if (kind == typeof(GameObject))
                return PrefabLoader.Load(Encoding.UTF8.GetString(data), this, path);
            if (kind == typeof(Texture2D))
            {
                var tex = new Texture2D(0, 0);
                return tex.LoadImage(data) ? tex : null;
            }
            if (kind == typeof(Sprite))
            {
                var tex = (Texture2D)LoadPath(path, typeof(Texture2D));
                // The sprite always spans the whole texture with a centre pivot, while in Unity a
                // bundled sprite keeps the rect, pivot and pixels-per-unit from its import
                // settings.
                return tex == null ? null : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            if (kind == typeof(TextAsset))
                return new TextAsset(data);
            // Fonts and audio clips come out empty here because their file bytes are never read,
            // while in Unity the loaded Font and AudioClip carry the imported font and sound data.
            if (kind == typeof(Font))
                return new Font();
            if (kind == typeof(AudioClip))
                return new AudioClip();
            using var doc = JsonDocument.Parse(data);
            // .asset: a TextMeshPro font asset, {"material":"its atlas material .mat"}
            if (kind == typeof(TMPro.TMP_FontAsset))
                return new TMPro.TMP_FontAsset { material = doc.RootElement.TryGetProperty("material", out var fm) ? LoadRelated(path, fm.GetString(), typeof(Material)) as Material : null };
            if (kind == typeof(SpriteAtlas))
            {
                var sprites = new List<Sprite>();
                foreach (var e in doc.RootElement.EnumerateArray())
                {
                    var s = LoadRelated(path, e.GetString(), typeof(Sprite)) as Sprite;
                    if (s == null)
                        Debug.LogWarning("SpriteAtlas " + path + ": sprite " + e.GetString() + " not found");
                    else
                        sprites.Add(s);
                }
                return new SpriteAtlas { sprites = sprites.ToArray() };
            }
            // .mat: {"shader":"name","passes":1,"properties":{"_Color":[1,1,1,1],"_Glossiness":0.5,"_MainTex":"texture name"}}
            var root = doc.RootElement;
            var mat = new Material(root.TryGetProperty("shader", out var sh) ? Shader.Get(sh.GetString()) : null);
            if (mat.shader != null && root.TryGetProperty("passes", out var passes))
                mat.shader.passCount = passes.GetInt32();
            if (root.TryGetProperty("properties", out var ps))
                foreach (var p in ps.EnumerateObject())
                {
                    mat.shader?.properties.Add(p.Name);
                    var v = p.Value;
                    if (v.ValueKind == JsonValueKind.Number)
                        mat.SetFloat(p.Name, v.GetSingle());
                    else if (v.ValueKind == JsonValueKind.String)
                        mat.SetTexture(p.Name, LoadRelated(path, v.GetString(), typeof(Texture2D)) as Texture);
                    else if (v.ValueKind == JsonValueKind.Array)
                    {
                        var f = new float[4];
                        int i = 0;
                        foreach (var n in v.EnumerateArray())
                            if (i < 4)
                                f[i++] = n.GetSingle();
                        mat.SetVector(p.Name, new Vector4(f[0], f[1], f[2], f[3]));
                    }
                }
            return mat;
        }
    }
}
