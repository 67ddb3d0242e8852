/*
 * Tests that drive scene and graphics components through EngineLoop frames and direct calls, then
 * read back what they wrote to RenderSettings, LightmapSettings, renderers, materials,
 * Graphics.blits, GUI.labels or Lua tables. Each test builds its own objects from new GameObjects,
 * from prefab JSON loaded by PrefabLoader, or from text files written under Resources. The
 * constructor and Dispose both reset EngineLoop and restore a 0.02 s fixed step, so a test that
 * changes loop state cannot affect the next. Several worked numbers below assume 0.02 s per frame,
 * which is what the asserted positions and clock values agree with.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.UI;
using XLua;
using Xunit;

namespace AlteZo.Tests
{
    /// <summary>Scene and graphics components, checked by what they set on the render stand-in.</summary>
    public class SceneGraphicsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test.
        /// </summary>
        public SceneGraphicsTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>
        /// xUnit calls Dispose after each test, so state a test leaves behind, such as a changed
        /// fixed step, is cleared.
        /// </summary>
        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = 0.02f;
        }

        /// <summary>
        /// Runs n whole frames in order; zero or a negative n runs none.
        /// </summary>
        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                EngineLoop.RunFrame();
        }

        static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // A distance under 1e-3 is used instead of exact equality because rotations and curve
            // sampling carry float error; the message shows both vectors.
            Assert.True((expected - actual).magnitude < 1e-3f, $"expected {expected}, got {actual}");
        }

        /// <summary>Writes a file under the Resources folder and returns its Resources path.</summary>
        static string Resource(string name, string text)
        {
            // The file lands under dataPath/Resources/scenefx, and an existing file of the same
            // name is overwritten.
            var file = Path.Combine(Application.dataPath, "Resources", "scenefx", name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            // Resources paths drop the extension and use a forward slash, so "gray.mat" yields
            // "scenefx/gray".
            return "scenefx/" + Path.GetFileNameWithoutExtension(name);
        }

        /// <summary>
        /// Looks the type up by full name in the assembly that holds SceneData; Assembly.GetType
        /// returns null when no such type exists. SceneChunk and Decal are reached this way and
        /// used through reflection.
        /// </summary>
        static Type Internal(string name) => typeof(SceneData).Assembly.GetType("AlteZo." + name);

        static Mesh MakeMesh(Vector3[] v, int[] tris = null)
        {
            // A null index list becomes an empty one, so the mesh holds vertices only, which is
            // all the decal quads need.
            return new Mesh { vertices = v, triangles = tris ?? new int[0] };
        }

        /// <summary>
        /// JSON fragment for a MeshFilter and a MeshRenderer, spliced into each child's component
        /// list.
        /// </summary>
        const string MeshParts = @"{""type"":""UnityEngine.MeshFilter""},{""type"":""UnityEngine.MeshRenderer""}";
        const string ScenePrefab = @"{""name"":""scene"",""components"":[{""type"":""AlteZo.SceneData"",
            ""m_RendererInfo"":[{""renderer"":""rock"",""lightmapIndex"":0,""lightmapOffsetScale"":[0.5,0.5,0,0]},
                                {""renderer"":""door"",""lightmapIndex"":1,""lightmapOffsetScale"":[0.5,0.5,0.5,0]}],
            ""fog"":true,""fogMode"":1,""fogColor"":[0.2,0.3,0.4,1],""fogStartDistance"":10,""fogEndDistance"":80,
            ""ambientIntensity"":0.7,""ambientMode"":3,""reflectionBounces"":2,""lightMapModes"":0}],
          ""children"":[
            {""name"":""rock"",""components"":[" + MeshParts + @"]},
            {""name"":""water"",""layer"":4,""components"":[" + MeshParts + @"]},
            {""name"":""door"",""components"":[{""type"":""UnityEngine.Animator""}," + MeshParts + @"],
             ""children"":[{""name"":""leaf"",""components"":[" + MeshParts + @"]}]}]}";

        [Fact]
        public void SceneDataAppliesRenderSettingsLightmapsAndStaticBatching()
        {
            var prefab = PrefabLoader.Load(ScenePrefab);
            // The true argument includes inactive children, so every filter gets a mesh before
            // batching.
            foreach (var f in prefab.GetComponentsInChildren<MeshFilter>(true))
                f.sharedMesh = new Mesh();
            // Two colour maps, one for each lightmap index (0 and 1) used by the renderer info.
            var colors = new[] { new Texture2D(4, 4), new Texture2D(4, 4) };
            var data = prefab.GetComponent<SceneData>();
            data.lightmapColors = colors;
            // Direction and shadow-mask arrays match the colour count but hold null entries.
            data.lightmapDirs = new Texture2D[2];
            data.shadowMasks = new Texture2D[2];
            data.skybox = new Material((Shader)null);

            // The instance, not the prefab, is what the rest of the test works on.
            var scene = UnityEngine.Object.Instantiate(prefab);
            var sd = scene.GetComponent<SceneData>();
            Renderer rock = scene.transform.Find("rock").GetComponent<MeshRenderer>();
            Renderer door = scene.transform.Find("door").GetComponent<MeshRenderer>();
            // The copied RendererInfo structs point at the copy's renderers, not the prefab's.
            Assert.Same(rock, sd.m_RendererInfo[0].renderer);
            Assert.Same(door, sd.m_RendererInfo[1].renderer);

            // ApplyInfo copies the fog, ambient and skybox fields into RenderSettings and installs
            // the lightmaps starting at index 0.
            sd.ApplyInfo();
            Assert.True(RenderSettings.fog);
            Assert.Equal(FogMode.Linear, RenderSettings.fogMode);
            Assert.Equal(new Color(0.2f, 0.3f, 0.4f, 1f), RenderSettings.fogColor);
            Assert.Equal(0.7f, RenderSettings.ambientIntensity);
            Assert.Equal(UnityEngine.Rendering.AmbientMode.Flat, RenderSettings.ambientMode);
            Assert.Same(data.skybox, RenderSettings.skybox);
            // lightMapModes 0 is read back as NonDirectional.
            Assert.Equal(LightmapsMode.NonDirectional, LightmapSettings.lightmapsMode);
            Assert.Equal(colors, LightmapSettings.lightmaps.Select(l => l.lightmapColor));
            // With no earlier lightmaps each renderer gets its stored index unchanged, and door
            // gets its stored offset with z = 0.5.
            Assert.Equal(new[] { 0, 1 }, new[] { rock.lightmapIndex, door.lightmapIndex });
            Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 0f), door.lightmapScaleOffset);

            // With an animator below, the water layer and animated objects stay out of the batch.
            sd.Combine();
            Assert.Same(scene, StaticBatchingUtility.combinedRoots.Last());
            // Rock is batched. Water is excluded by its layer, and door and its child leaf are
            // excluded because door has an Animator.
            Assert.Equal(new[] { true, false, false, false }, new[] { "rock", "water", "door", "door/leaf" }
                .Select(p => scene.transform.Find(p).GetComponent<MeshRenderer>().isPartOfStaticBatch));

            // Added after a scene that holds one lightmap: indices shift, a batched renderer keeps its scale-offset.
            var earlier = new LightmapData();
            // One lightmap already loaded, as if another scene came first.
            LightmapSettings.lightmaps = new[] { earlier };
            // Both renderers are set to the identity scale-offset so the next call shows which one
            // gets its stored value back.
            rock.lightmapScaleOffset = door.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
            // Offset 1 plus the scene's two lightmaps gives the returned count 3, with the earlier
            // map kept in slot 0.
            Assert.Equal(3, sd.ApplyRendererInfo(1));
            Assert.Same(earlier, LightmapSettings.lightmaps[0]);
            Assert.Equal(colors, LightmapSettings.lightmaps.Skip(1).Select(l => l.lightmapColor));
            // Stored indices 0 and 1 each move up by the offset of 1.
            Assert.Equal(new[] { 1, 2 }, new[] { rock.lightmapIndex, door.lightmapIndex });
            // Rock is part of the static batch, so its scale-offset is left at the identity; door
            // is not, so it gets (0.5, 0.5, 0.5, 0) again.
            Assert.Equal(new Vector4(1, 1, 0, 0), rock.lightmapScaleOffset);
            Assert.Equal(new Vector4(0.5f, 0.5f, 0.5f, 0f), door.lightmapScaleOffset);

            // Without animators everything, water included, is batched.
            UnityEngine.Object.DestroyImmediate(scene.transform.Find("door").gameObject);
            sd.Combine();
            Assert.True(scene.transform.Find("water").GetComponent<MeshRenderer>().isPartOfStaticBatch);
            // Dispose clears the skybox reference held by the component.
            sd.Dispose();
            Assert.Null(sd.skybox);
        }

        [Fact]
        public void SceneChunkStoresLightmapInfoThatItsCopiesApplyOnAwake()
        {
            var root = new GameObject("chunk");
            // The component type comes from Internal and is used only through reflection, so it is
            // held as MonoBehaviour.
            var chunk = (MonoBehaviour)root.AddComponent(Internal("SceneChunk"));
            var names = new[] { "a", "b", "unlit" };
            foreach (var n in names)
            {
                var r = new GameObject(n).AddComponent<MeshRenderer>();
                r.transform.SetParent(root.transform, false);
                // "a" gets index 0, "b" index 3, and "unlit" gets -1, meaning no lightmap.
                r.lightmapIndex = n == "unlit" ? -1 : n == "a" ? 0 : 3;
                // Only "a" has z = 0; the others have 0.5, which tells the two lit renderers
                // apart.
                r.lightmapScaleOffset = new Vector4(0.25f, 0.25f, n == "a" ? 0 : 0.5f, 0);
            }
            // Invokes a one-argument method by name; GetMethod with only a name finds public
            // methods.
            void Call(Component c, string method, object arg) => c.GetType().GetMethod(method).Invoke(c, new[] { arg });
            // Records index and scale-offset for the lit renderers under root.
            Call(chunk, "GenerateLightmapInfo", root);

            var copy = UnityEngine.Object.Instantiate(root);
            // Wiping the originals after copying shows that the copy's values live on the copy's
            // own renderers and that nothing later writes back to the originals.
            foreach (var r in root.GetComponentsInChildren<MeshRenderer>())
            {
                r.lightmapIndex = -1;
                r.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
            }
            Renderer R(string n) => copy.transform.Find(n).GetComponent<MeshRenderer>();
            // Awake of the copy applied the stored info to the copy's own renderers; the unlit one was not stored.
            Assert.Equal(new[] { 0, 3 }, new[] { R("a").lightmapIndex, R("b").lightmapIndex });
            Assert.Equal(new Vector4(0.25f, 0.25f, 0.5f, 0), R("b").lightmapScaleOffset);
            Assert.All(root.GetComponentsInChildren<MeshRenderer>(), r => Assert.Equal(-1, r.lightmapIndex));
            // Index 7 on the unstored renderer must survive, since the chunk holds no entry for
            // it.
            R("unlit").lightmapIndex = 7;
            // With offset 2, stored indices 0 and 3 become 2 and 5, and "unlit" keeps 7.
            Call(copy.GetComponent(chunk.GetType()), "ApplyRendererInfo", 2);
            Assert.Equal(new[] { 2, 5, 7 }, names.Select(n => R(n).lightmapIndex));
        }

        [Fact]
        public void DecalsFollowTheHeightColliderAndAgainEachFrameWhileDecalUp()
        {
            // The global flag is saved and restored in finally, even if an assertion throws.
            bool decalUp = AppConst._isDecalUp;
            try
            {
                var root = new GameObject("scene");
                root.SetActive(false);
                var sd = root.AddComponent<SceneData>();
                // Empty lightmap arrays rather than nulls, since this test does not use lightmaps.
                sd.lightmapColors = sd.lightmapDirs = sd.shadowMasks = new Texture2D[0];
                // The ground rises along x: y = x / 2.
                var height = new GameObject("height");
                height.transform.SetParent(root.transform, false);
                // Two triangles span a plane from y = -5 at x = -10 to y = 5 at x = 10, that is y
                // = x / 2.
                height.AddComponent<MeshCollider>().sharedMesh = MakeMesh(new[]
                {
                    new Vector3(-10, -5, -10), new Vector3(-10, -5, 10), new Vector3(10, 5, 10), new Vector3(10, 5, -10)
                }, new[] { 0, 1, 2, 0, 2, 3 });
                // Decals lie flat: their local z is the world's up.
                var quad = new[] { new Vector3(-1, -1, 0), new Vector3(1, -1, 0), new Vector3(1, 1, 0.5f), new Vector3(-1, 1, 0) };
                GameObject Decal(string name, Vector3 at)
                {
                    var go = new GameObject(name);
                    go.transform.SetParent(root.transform, false);
                    go.transform.position = at;
                    // A -90 degree turn about x maps local z to world up, and local x stays world
                    // x.
                    go.transform.rotation = Quaternion.Euler(-90, 0, 0);
                    go.AddComponent<ParticleSystem>();
                    go.AddComponent(Internal("Decal"));
                    return go;
                }
                // The particle decal stands at (0,3,0), and its start size of 2 is its unit; the
                // mesh decal at (4,1,0) has unit 1.
                var particle = Decal("particle", new Vector3(0, 3, 0));
                var main = particle.GetComponent<ParticleSystem>().main;
                main.startSizeMultiplier = 2f;
                var psr = particle.AddComponent<ParticleSystemRenderer>();
                psr.renderMode = ParticleSystemRenderMode.Mesh;
                psr.mesh = MakeMesh(quad);
                var filter = Decal("mesh", new Vector3(4, 1, 0)).AddComponent<MeshFilter>();
                filter.sharedMesh = MakeMesh(quad);
                root.SetActive(true);

                // Fits every decal's vertices to the height collider once.
                sd.InitDecal();
                // Worked example for the mesh decal's vertex 0 (-1,-1,0): the ground at x = 3 is
                // 1.5, plus 0.1, minus the decal's y of 1, plus 0, divided by unit 1, gives z =
                // 0.6. For the particle's vertex 0: -0.5 + 0.1 - 3, divided by 2, gives -1.7.
                void Check(float lift)
                {
                    // Each vertex sits 0.1 above the ground under it, keeping its rise over the lowest vertex, in units of the size.
                    foreach (var (mesh, at, unit) in new[] { (psr.mesh, new Vector3(0, 3, 0), 2f), (filter.mesh, new Vector3(4, 1, 0), 1f) })
                        for (int i = 0; i < quad.Length; i++)
                            Assert.Equal(((at.x + quad[i].x) / 2 + 0.1f + lift - at.y + quad[i].z * unit) / unit, mesh.vertices[i].z, 3);
                }
                Check(0);

                // Raising the collider by 1 and running one frame re-fits the decals, so every
                // expected z shifts by lift 1 over the unit.
                height.transform.position = new Vector3(0, 1, 0);
                EngineLoop.RunFrame();
                Check(1);

                // Without decal-up the collider is dropped after adapting, so frames leave the decals alone.
                AppConst._isDecalUp = false;
                // With the flag off, InitDecal fits once more, still at lift 1, and then drops the
                // collider.
                sd.InitDecal();
                height.transform.position = Vector3.zero;
                // The collider moved back to 0 is no longer consulted, so the decals keep lift 1.
                EngineLoop.RunFrame();
                Check(1);
            }
            finally
            {
                AppConst._isDecalUp = decalUp;
            }
        }

        [Fact]
        public void PostEffectBlitsThroughItsShaderPassesKeepsAStaticFrameAndFadesOut()
        {
            Resource("postfx.mat", @"{""shader"":""Snapshot/Base"",""passes"":3,""properties"":{""_Alpha"":1,""_Black"":1,""_SrcTex"":0,
                ""_Count"":0,""_Strength"":0,""_Ramp"":0,""_Tint"":[0,0,0,0],""_Warp"":0}}");
            Assert.NotNull(Resources.Load<Material>("scenefx/postfx"));
            var ramp = new Texture2D(8, 1);
            // The effect picks up the camera tagged MainCamera, and its 64x32 target is where the
            // last pass must write.
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.targetTexture = new RenderTexture(64, 32, 24);
            var fx = cam.gameObject.AddComponent<AlteZoPostEffect>();
            fx.alpha = 0.9f;
            fx.parameters = new[]
            {
                new FilterParameter { name = "_Count", type = FilterParameter.ParaType.INT, numberValue = 3.7f },
                new FilterParameter { name = "_Strength", type = FilterParameter.ParaType.FLOAT, numberValue = 0.25f },
                new FilterParameter { name = "_Ramp", type = FilterParameter.ParaType.TEXTURE, textureValue = ramp },
                new FilterParameter { name = "_Tint", type = FilterParameter.ParaType.VECTOR, array = new[] { 1f, 2f, 3f, 4f, 5f } },
                new FilterParameter { name = "_Warp", type = FilterParameter.ParaType.MATRIX, array = Enumerable.Range(1, 16).Select(i => (float)i).ToArray() },
                new FilterParameter { name = "_Missing", type = FilterParameter.ParaType.FLOAT, numberValue = 5f },
            };
            // One frame lets the component start before the first render.
            EngineLoop.RunFrame();
            cam.Render();

            // Three passes ping-pong through two temporaries; the last writes the camera's target.
            var b = Graphics.blits;
            Assert.Equal(new[] { 0, 1, 2 }, b.Select(x => x.pass));
            var mat = b[0].material;
            Assert.Same(b[0].dest, b[1].source);
            Assert.Same(b[1].dest, b[2].source);
            Assert.NotSame(b[0].dest, b[1].dest);
            Assert.Same(cam.targetTexture, b[2].dest);
            // The first pass's source is also bound as _SrcTex on the material.
            Assert.Same(b[0].source, mat.GetTexture("_SrcTex"));
            Assert.Equal(0.9f, mat.GetFloat("_Alpha"));
            Assert.Equal(3, mat.GetInt("_Count"));
            Assert.Equal(0.25f, mat.GetFloat("_Strength"));
            Assert.Same(ramp, mat.GetTexture("_Ramp"));
            Assert.Equal(new Vector4(1, 2, 3, 4), mat.GetVector("_Tint"));
            Assert.Equal(new[] { 5f, 6f, 7f, 8f }, Enumerable.Range(0, 4).Select(r => mat.GetMatrix("_Warp")[r, 1]));
            Assert.False(mat.HasProperty("_Missing"));
            // Setting Black writes _Black at once, without waiting for a render.
            fx.Black = 0.4f;
            Assert.Equal(0.4f, mat.GetFloat("_Black"));

            // Static: the effect runs once into a kept frame, later renders only copy that frame.
            fx.isStatic = true;
            b.Clear();
            cam.Render();
            var kept = b[2].dest;
            Assert.Equal(new[] { 0, 1, 2 }, b.Take(3).Select(x => x.pass));
            Assert.All(b.Skip(3), x => Assert.Same(kept, x.source));
            b.Clear();
            cam.Render();
            // Later renders make a single blit from the kept frame.
            Assert.Single(b);
            Assert.Same(kept, b[0].source);
            // Turning static off, or disabling the component, releases the kept frame.
            fx.isStatic = false;
            cam.Render();
            // Leaving static mode releases the kept texture on the next render.
            Assert.False(kept.IsCreated());
            fx.isStatic = true;
            b.Clear();
            cam.Render();
            kept = b[2].dest;
            // Disabling and re-enabling the component also releases the kept texture.
            fx.enabled = false;
            fx.enabled = true;
            fx.isStatic = false;
            Assert.False(kept.IsCreated());

            // Fading drops alpha 0.08 a frame and turns the effect off at 0; the camera then renders without it.
            fx.alpha = 1f;
            fx.fading = true;
            Frames(12);
            Assert.True(fx.enabled);
            EngineLoop.RunFrame();
            Assert.False(fx.enabled);
            Assert.Equal(0f, mat.GetFloat("_Alpha"));
            b.Clear();
            cam.Render();
            // Once disabled, the effect makes no blits.
            Assert.Empty(b);
        }

        [Fact]
        public void FaceToCameraTurnsToTheMainCameraElseToGameCamera()
        {
            var me = new GameObject("label").AddComponent<FaceToCamera>();
            var main = new GameObject("Main") { tag = "MainCamera" }.AddComponent<Camera>();
            // A target at z = 10 from the origin makes forward point along +z.
            main.transform.position = new Vector3(0, 0, 10);
            me.faceToCam();
            AssertNear(Vector3.forward, me.transform.forward);

            // Untagging removes the main camera, so the lookup falls to the object named
            // GameCamera, placed along -x.
            main.gameObject.tag = "Untagged";
            var game = new GameObject("GameCamera").AddComponent<Camera>();
            game.transform.position = new Vector3(-5, 0, 0);
            me.faceToCam();
            AssertNear(Vector3.left, me.transform.forward);
        }

        [Fact]
        public void SimpleCurvePlaysAlongItsCurvesForItsTimeAndResetSnapsBack()
        {
            var go = new GameObject("missile");
            go.transform.position = new Vector3(1, 0, 0);
            var trail = go.AddComponent<TrailRenderer>();
            var curve = go.AddComponent<SimpleCurve>();
            curve.XCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.25f), new Keyframe(1, 0));
            curve.YCurve = AnimationCurve.Linear(0, 0, 1, 1);
            curve.ZCurve = AnimationCurve.Linear(0, 0, 1, 0);
            // m_time is the flight time in seconds; at 0.02 s a frame, 25 frames reach t = 0.5.
            curve.m_time = 1f;
            // The main axis (Y) is turned toward the target and scaled by its distance.
            curve.Init(new Vector3(1, 0, 10));
            curve.Play();
            Frames(25);
            AssertNear(new Vector3(3.5f, 0, 5), go.transform.position);
            AssertNear(go.transform.position, curve.GetValue());
            // Sampling at t = 1 gives the target itself, since X and Z end at 0 and Y at 1.
            AssertNear(new Vector3(1, 0, 10), curve.GetValue(1f));
            // Thirty more frames run past m_time, and the object rests on the target.
            Frames(30);
            AssertNear(new Vector3(1, 0, 10), go.transform.position);
            // After the flight ends, frames no longer set the position.
            go.transform.position = Vector3.zero;
            EngineLoop.RunFrame();
            Assert.Equal(Vector3.zero, go.transform.position);

            // A trail point is added so Reset can be seen to clear it.
            trail.AddPosition(Vector3.one);
            curve.Reset();
            // Reset returns to the position held when Init ran and empties the trail.
            Assert.Equal(new Vector3(1, 0, 0), go.transform.position);
            Assert.Equal(0, trail.positionCount);
            // Playing again starts the curves over.
            curve.Play();
            Frames(25);
            AssertNear(new Vector3(3.5f, 0, 5), go.transform.position);
        }

        [Fact]
        public void EffectCureScalesEmissionByTheHourAndRestoresItOnDestroy()
        {
            // The curve comes from a prefab, as a designer saves it.
            var prefab = PrefabLoader.Load(@"{""name"":""room"",""components"":[{""type"":""EffectCure"",
                ""effectCure"":{""keys"":[{""time"":0},{""time"":6},{""time"":8,""value"":0.6},{""time"":18,""value"":0.6},{""time"":20}]}}]}");
            var lamp = new Material((Shader)null);
            lamp.SetColor("_EmissionColor", new Color(0.5f, 0.25f, 0.1f, 1f));
            prefab.GetComponent<EffectCure>().mats = new List<Material> { lamp };
            var go = UnityEngine.Object.Instantiate(prefab);
            var cure = go.GetComponent<EffectCure>();

            // k = 2^1.8 matches the asserted light value of 1.8 at hour 12.
            float k = Mathf.Pow(2, 1.8f);
            Assert.Equal(0.6f, cure.GetEffectCure(12), 4);
            // A second call at the same hour must give the same colour, so scaling starts from the
            // saved colour and does not compound.
            Assert.Equal(0.6f, cure.GetEffectCure(12), 4);
            Assert.Equal(1.8f, cure.roomLightValue);
            // All four channels, alpha included, are multiplied by k.
            Assert.Equal(new Color(0.5f * k, 0.25f * k, 0.1f * k, k), lamp.GetColor("_EmissionColor"));
            // At hour 3 the curve is 0 and the original emission colour comes back.
            Assert.Equal(0f, cure.GetEffectCure(3));
            Assert.Equal(new Color(0.5f, 0.25f, 0.1f, 1f), lamp.GetColor("_EmissionColor"));
            cure.GetEffectCure(12);
            // Destroying the object after a scaled hour restores the material's original colour.
            UnityEngine.Object.DestroyImmediate(go);
            Assert.Equal(new Color(0.5f, 0.25f, 0.1f, 1f), lamp.GetColor("_EmissionColor"));
        }

        [Fact]
        public void MaterialComponentsSwapAndRestoreChildMaterialsAndLookUpCachedOnes()
        {
            Resource("gray.mat", @"{""shader"":""UI/Gray""}");
            Resource("glow.mat", @"{""shader"":""UI/Glow""}");
            // The prefab refers to materials by resource name. "gone" names an image child that
            // does not exist, and title starts with the glow material.
            var path = Resource("panel.prefab", @"{""name"":""panel"",""components"":[
                {""type"":""AlteZo.ResetChildsMaterialComponent"",""mCacheTexts"":[""title""],""mCacheImages"":[""icon"",""gone""]},
                {""type"":""AlteZo.MaterialCacheComponent"",""mCache"":[{""MatName"":""gray"",""MatRes"":""gray""},{""MatName"":""glow"",""MatRes"":""glow""}]}],
              ""children"":[{""name"":""title"",""components"":[{""type"":""UnityEngine.UI.Text"",""material"":""glow""}]},
                            {""name"":""icon"",""components"":[{""type"":""UnityEngine.UI.Image""}]}]}");
            var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(path));
            var cache = panel.GetComponent<MaterialCacheComponent>();
            var gray = cache.GetMaterial("gray");
            var glow = cache.GetMaterial("glow");
            Assert.Equal(new[] { "UI/Gray", "UI/Glow" }, new[] { gray.shader.name, glow.shader.name });
            Assert.True(cache.HasMaterial("glow"));
            Assert.False(cache.HasMaterial("blur"));
            // An unknown name gives false and null rather than throwing.
            Assert.Null(cache.GetMaterial("blur"));

            var title = panel.GetComponentInChildren<Text>();
            var icon = panel.GetComponentInChildren<Image>();
            // The icon's material before any swap, used to check the restore.
            var iconDefault = icon.material;
            var reset = panel.GetComponent<ResetChildsMaterialComponent>();
            // Both the cached text and the cached image get the given material.
            reset.SetMaterial(gray);
            Assert.Same(gray, title.material);
            Assert.Same(gray, icon.material);
            // Null restores each child's own earlier material: glow for title, the default for
            // icon.
            reset.SetMaterial(null);
            Assert.Same(glow, title.material);
            Assert.Same(iconDefault, icon.material);
        }

        [Fact]
        public void FpsCounterCountsFramesPerIntervalAndLabelsTheFigure()
        {
            var fps = new GameObject("fps").AddComponent<FPSCounterGUI>();
            // Counts are reported every 0.2 s of real time.
            fps.f_UpdateInterval = 0.2f;
            EngineLoop.RunFrame();
            var label = Assert.Single(GUI.labels);
            // On the first frame no interval has passed, so the figure is still 0.0 with one
            // decimal.
            Assert.Equal("FPS: 0.0", label.text);
            Assert.Equal(25, label.style.fontSize);
            Assert.Equal(Color.yellow, label.style.normal.textColor);

            float start = Time.realtimeSinceStartup;
            int frames = 0;
            while (Time.realtimeSinceStartup < start + 0.3f)
            {
                // About 10 ms between frames over 0.3 s of real time makes at least one interval
                // complete.
                System.Threading.Thread.Sleep(10);
                EngineLoop.RunFrame();
                frames++;
            }
            // Substring(5) skips "FPS: ", and the invariant culture expects a dot as the decimal
            // mark.
            float shown = float.Parse(GUI.labels.Single().text.Substring(5), CultureInfo.InvariantCulture);
            float rate = frames / (Time.realtimeSinceStartup - start);
            // A wide band, 0.6 to 1.5 times the measured rate, allows for timer and sleep jitter.
            Assert.InRange(shown, rate * 0.6f, rate * 1.5f);
        }

        [Fact]
        public void ParticleSystemDurationBindsTheDurationToEveryParticleSystem()
        {
            var fx = new GameObject("fx");
            var child = new GameObject("sparks");
            child.transform.SetParent(fx.transform, false);
            // The child is inactive, yet its system must still get the duration.
            child.SetActive(false);
            var systems = new[] { fx.AddComponent<ParticleSystem>(), child.AddComponent<ParticleSystem>() };
            var duration = fx.AddComponent<ParticleSystemDuration>();
            duration.Bind(2.5f);
            Assert.Equal(2.5f, duration.ParticleDuration);
            Assert.All(systems, s => Assert.Equal(2.5f, s.main.duration));
        }

        [Fact]
        public void LuaTimeControllerRunsTheClockCalendarTransitionsAndRotations()
        {
            var sky = new GameObject("Azure").AddComponent<AzureTimeController>();
            using var env = new LuaEnv();
            env.Global.Set("sky", sky);
            Func<string, object[]> lua = code => env.DoString(code);

            // One real minute a day: 0.008 h a frame, so two frames pass midnight into the new year.
            lua("sky.dayLength = 1; sky:SetNewDate(31, 12, 2023); sky:SetTimeline(23.995)");
            Frames(2);
            // Lua integers come back as long, so hour and day are compared as 0L and 1L.
            Assert.Equal(new object[] { "01/01/2024", "Monday", 0L, 1L }, lua("return sky:GetDateString(), sky:GetDayOfWeekString(), sky.hour, sky.selectedCalendarDay"));
            // The day list has empty entries at 0 and 32 around the day numbers 1 to 31.
            Assert.Equal(new[] { "", "1", "31", "" }, new[] { 0, 1, 31, 32 }.Select(i => sky.DayList[i]));

            // A transition moves the timeline from 6 to 18 in one second, then the clock runs on.
            lua("sky:StartTimelineTransition(1, 6, 18)");
            Assert.Equal(6, sky.hour);
            // After 26 frames (0.52 s) the timeline is 6 + 12 × 0.52 = 12.24, so the hour reads
            // 12.
            Frames(26);
            Assert.Equal(new object[] { 12L }, lua("return sky.hour"));
            Frames(30);
            // The range allows a few frames of clock time at 0.008 h each after the transition
            // reaches 18.
            Assert.InRange(sky.timeline, 18.03f, 18.05f);

            // Simple time: at noon the light shines straight down; realistic: the equinox sun at noon on the equator is near the zenith.
            lua("sky:SetTimeline(12)");
            AssertNear(Vector3.down, sky.GetCelestialRotation() * Vector3.forward);
            lua("sky:SetNewDate(20, 3, 2024); sky.timeSystem = CS.UnityEngine.AzureSky.AzureTimeSystem.Realistic");
            var sun = sky.GetSunRealisticRotation();
            // At noon on the equinox the sun's x angle must lie between 85 and 90 degrees.
            Assert.InRange(sun.x, 85f, 90f);
            // In realistic mode the celestial rotation follows the computed sun rotation.
            AssertNear(Quaternion.Euler(sun) * Vector3.forward, sky.GetCelestialRotation() * Vector3.forward);
        }

        [Fact]
        public void TriggerAreaTellsLuaWhenAColliderEnters()
        {
            var area = new GameObject("area");
            area.AddComponent<BoxCollider>().isTrigger = true;
            // Scaling by 2 makes the box span -1 to 1 on each axis around the origin.
            area.transform.localScale = new Vector3(2, 2, 2);
            var trigger = area.AddComponent<TriggerAreaEnter>();
            var player = new GameObject("player");
            player.AddComponent<SphereCollider>();
            player.transform.position = new Vector3(5, 0, 0);
            using var env = new LuaEnv();
            env.Global.Set("area", trigger);
            // '+' registers the Lua function; the callback receives the trigger's object and
            // stores its name.
            env.DoString("entered = {}; onEnter = function(t) entered[#entered + 1] = t.name end; area:luaOnTriggerEnter('+', onEnter)");
            Func<long> count = () => (long)env.DoString("return #entered")[0];

            // At x = 5 the sphere is outside the box, so no call is made.
            EngineLoop.RunFrame();
            Assert.Equal(0, count());
            player.transform.position = new Vector3(1.2f, 0, 0);
            // Two frames are run after the move so the trigger event has a frame in which to
            // arrive.
            Frames(2);
            Assert.Equal(1, count());
            Assert.Equal("area", env.DoString("return entered[1]")[0]);
            // Leaving and entering again fires the callback a second time.
            player.transform.position = new Vector3(5, 0, 0);
            EngineLoop.RunFrame();
            player.transform.position = Vector3.zero;
            EngineLoop.RunFrame();
            Assert.Equal(2, count());
            // '-' removes the same function, so the next entry adds nothing.
            env.DoString("area:luaOnTriggerEnter('-', onEnter)");
            player.transform.position = new Vector3(5, 0, 0);
            EngineLoop.RunFrame();
            player.transform.position = Vector3.zero;
            EngineLoop.RunFrame();
            Assert.Equal(2, count());
        }
    }
}
