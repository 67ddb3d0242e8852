/*
 * Stores a scene's baked lighting and render settings so they can be applied again when needed.
 * Awake builds LightmapData entries from the three parallel texture arrays. ApplyRenderSetting
 * copies the stored fog, ambient, reflection, flare, halo and skybox values into RenderSettings
 * and the lightmap mode into LightmapSettings. ApplyRendererInfo points each recorded renderer at
 * its lightmap and installs this scene's lightmaps at a given offset. The class also fits child
 * decals to a child height collider and static-batches its hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using XLua;

namespace AlteZo
{
    public class SceneData : MonoBehaviour
    {
        public RendererInfo[] m_RendererInfo;
        public Texture2D[] lightmapColors;
        public Texture2D[] lightmapDirs;
        public Texture2D[] shadowMasks;
        public Color fogColor;
        public float ambientIntensity = 1;
        public FogMode fogMode;
        public Boolean fog;
        public float fogDensity;
        public float fogStartDistance;
        public float fogEndDistance;
        public float[] boundbox;
        public Color ambientEquatorColor;
        public Color ambientGroundColor;
        public Color ambientLight;
        public AmbientMode ambientMode;
        public Light sun;
        public SphericalHarmonicsL2 ambientProbe;
        public Color ambientSkyColor;
        public Cubemap customReflection;
        public DefaultReflectionMode defaultReflectionMode;
        public int defaultReflectionResolution;
        public float flareFadeSpeed;
        public float flareStrength;
        public float haloStrength;
        public int reflectionBounces;
        public float reflectionIntensity;
        public Material skybox;
        public Material[] skyboxs;

        // 内部变量
        private LightmapData[] lightmapDatas;

        // LightmapsMode
        public LightmapsMode lightMapModes;

        public void Awake()
        {
            // lightmapDirs and shadowMasks must be at least as long as lightmapColors, because
            // entry i of each is read.
            lightmapDatas = new LightmapData[lightmapColors.Length];
            for (var i = 0; i < lightmapDatas.Length; i++)
                lightmapDatas[i] = new LightmapData
                {
                    lightmapColor = lightmapColors[i],
                    lightmapDir = lightmapDirs[i],
                    shadowMask = shadowMasks[i]
                };
        }

        public void ApplyInfo()
        {
            // Settings are applied first, then renderers and lightmaps with no offset, which
            // replaces the global lightmap array with this scene's lightmaps.
            ApplyRenderSetting();
            ApplyRendererInfo(0);
        }

        public void ApplyRenderSetting()
        {
            RenderSettings.skybox = skybox;
            RenderSettings.ambientIntensity = ambientIntensity;
            RenderSettings.ambientMode = ambientMode;
            RenderSettings.ambientProbe = ambientProbe;
            RenderSettings.customReflection = customReflection;
            RenderSettings.defaultReflectionMode = defaultReflectionMode;
            RenderSettings.defaultReflectionResolution = defaultReflectionResolution;
            RenderSettings.reflectionBounces = reflectionBounces;
            RenderSettings.reflectionIntensity = reflectionIntensity;
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogMode = fogMode;
            RenderSettings.fog = fog;
            RenderSettings.fogDensity = fogDensity;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;
            RenderSettings.flareFadeSpeed = flareFadeSpeed;
            RenderSettings.flareStrength = flareStrength;
            RenderSettings.haloStrength = haloStrength;
            LightmapSettings.lightmapsMode = lightMapModes;
        }

        public void InitDecal()
        {
            // Only a direct child named "height" is looked up; without one, no decal is adapted.
            var child_height = transform.Find("height");
            if(child_height == null)
            {
                return;
            }
            List<Decal> all_decals = ListPool<Decal>.Pop();
            // This overload does not collect decals on inactive objects.
            GetComponentsInChildren<Decal>(all_decals);
            MeshCollider heightCollider = child_height.GetComponent<MeshCollider>();
            for (int i = 0; i < all_decals.Count; i++)
            {
                all_decals[i].Adapt(heightCollider);
            }
            ListPool<Decal>.Push(all_decals);
        }

        public int GetLightMapCount()
        {
            return lightmapDatas.Length;
        }

        /// <summary>
        /// Keeps the first lightmapOffsetIndex entries of the current global lightmaps, appends
        /// this scene's lightmaps after them and returns the new total; any entries past the offset
        /// are dropped. For example, offset 2 with three scene lightmaps gives five slots: 0-1 are
        /// kept, 2-4 hold lightmapDatas[0..2], and a renderer baked at index 1 becomes 3. The
        /// global array must already have at least offset entries.
        /// </summary>
        public int ApplyRendererInfo(int lightmapOffsetIndex)
        {
            for (var i = 0; i < m_RendererInfo.Length; i++)
            {
                var info = m_RendererInfo[i];
                info.renderer.lightmapIndex = info.lightmapIndex + lightmapOffsetIndex;
                if(!info.renderer.isPartOfStaticBatch)
                {
                    info.renderer.lightmapScaleOffset = info.lightmapOffsetScale;
                }
            }

            var newLightmapSize = lightmapOffsetIndex + lightmapDatas.Length;


            var newLightmaps = new LightmapData[newLightmapSize];

            for (var i = 0; i < lightmapOffsetIndex; i++) newLightmaps[i] = LightmapSettings.lightmaps[i];

            for (var i = lightmapOffsetIndex; i < newLightmapSize; i++)
                newLightmaps[i] = lightmapDatas[i - lightmapOffsetIndex];

            LightmapSettings.lightmaps = newLightmaps;
            return newLightmapSize;
        }

        private void CombineObj(GameObject obj)
        {
            // With no Animator in the hierarchy, everything is batched; with one, only selected
            // renderers are.
            if (obj.GetComponentsInChildren<Animator>().Length > 0)
            {
                var meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();
                var batchObjects = new List<GameObject>();
                // NameToLayer returns -1 for an undefined layer, and then no object is excluded.
                var waterLayer = LayerMask.NameToLayer("Water");
                for (var i = 0; i < meshRenderers.Length; i++)
                {
                    var go = meshRenderers[i].gameObject;
                    if (go.layer != waterLayer)
                    {
                        //如果有子动画物体也不能合并
                        var parentAnimator = go.transform.parent.GetComponent<Animator>();
                        var ownAnimator = go.transform.GetComponent<Animator>();
                        if (parentAnimator == null && ownAnimator == null)
                        {
                            batchObjects.Add(go);
                        }
                    }
                }

                // obj becomes the root of the static batch.
                StaticBatchingUtility.Combine(batchObjects.ToArray(), obj);
            }
            else
            {
                StaticBatchingUtility.Combine(obj);
            }
        }

        public void Combine()
        {
            CombineObj(gameObject);
        }

        public void Dispose()
        {
            // When AppConst.UseResources is set, the skybox reference is kept.
            if (AppConst.UseResources)
                return;

            skybox = null;
        }
    }
}
