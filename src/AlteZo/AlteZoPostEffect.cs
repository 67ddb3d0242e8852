/*
 * Runs the camera image through a material built from the assigned shader, and feeds that material
 * the alpha, _Black and the typed entries in parameters. Update rebuilds the material whenever the
 * shader field changes. While fading, Update lowers alpha each frame and disables the component
 * once it reaches zero, then pushes all values through updateMaterial. OnRenderImage blits through
 * every shader pass, alternating between two temporary textures. With isStatic set, it renders
 * once into activeFrame and keeps showing that cached frame until OnDisable, OnEnable or a
 * non-static frame clears it. ExecuteAlways makes all of this run in edit mode as well.
 */
using UnityEngine;
using XLua;

namespace AlteZo
{
    /// <summary>
    /// One named material property. The type field picks which value is read: numberValue for INT
    /// and FLOAT, textureValue for TEXTURE, and the first 4 or 16 entries of array for VECTOR or
    /// MATRIX.
    /// </summary>
    [System.Serializable]
    public class FilterParameter
    {
        /// <summary>
        /// "int" , "float" , "texture" , "vector" , "matrix"
        /// </summary>
        public enum ParaType { INT = 0, FLOAT = 1, TEXTURE = 2, VECTOR = 3, MATRIX = 4 }
        /// <summary>
        /// Must match a property on the material; updateMaterial silently skips names the material
        /// does not have.
        /// </summary>
        public string name;
        public ParaType type;
        /// <summary>
        /// For INT the value is cast to int, which truncates toward zero, so 2.7 becomes 2 and -1.5
        /// becomes -1.
        /// </summary>
        public float numberValue;
        public float[] array;
        public Texture textureValue;
    }

    [ExecuteAlways]
    [LuaCallCSharp(GenFlag.No)]
    public class AlteZoPostEffect : MonoBehaviour
    {
        /// <summary>
        /// Written to _Alpha. Fading lowers it by a fixed 0.08 per frame, not per second, so
        /// starting from 1 it reaches 0 on the 13th frame (1 - 12*0.08 = 0.04, then below zero and
        /// clamped).
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float alpha = 1.0f;
        /// <summary>
        /// Assigning this field directly only reaches the material on the next Update; assigning
        /// through Black pushes it at once.
        /// </summary>
        public float _Black = 1.0f;
        public float Black
        {
            get
            {
                return _Black;
            }
            set
            {
                _Black = value;
                updateMaterial();
            }
        }

        /// <summary>
        /// When true, the processed image is computed once and replayed each frame, so later
        /// parameter changes stay invisible until the cache is cleared.
        /// </summary>
        public bool isStatic = false;
        public FilterParameter[] parameters;
        public Shader shader;
        /// <summary>
        /// The shader that mainMaterial was last built from; Update compares it with shader to
        /// detect a change.
        /// </summary>
        Shader _useShader;
        /// <summary>
        /// Owned by this component: it is destroyed when replaced and in OnDestroy.
        /// </summary>
        Material mainMaterial;

        void Start()
        {
            if (shader == null)
            {
                // If Shader.Find finds nothing, shader stays null and OnRenderImage passes the
                // image through unchanged.
                shader = Shader.Find("Snapshot/Base");
            }
        }

        public bool fading;
        void Update()
        {
            // When shader is set back to null, _useShader follows it, but the previous material is
            // kept and stays in use.
            if (_useShader != shader)
            {
                _useShader = shader;
                if (_useShader != null)
                {
                    // DestroyImmediate also works in edit mode, where this component runs too.
                    if (mainMaterial != null)
                        DestroyImmediate(mainMaterial);
                    mainMaterial = new Material(shader);
                }
            }
            if (fading)
            {
                alpha -= 0.08f;
                if (alpha <= 0.0f)
                {
                    alpha = 0.0f;
                    fading = false;
                    // Disabling stops Update and OnRenderImage and triggers OnDisable, which
                    // releases any cached static frame.
                    enabled = false;
                }
            }
            // Runs every frame, so values edited in the inspector or from Lua reach the material
            // without an explicit call.
            updateMaterial();
        }

        /// <summary>
        /// Each value is written only if the material has that property. Typed parameters are
        /// written only when they differ from what the material already holds.
        /// </summary>
        void updateMaterial()
        {
            if (mainMaterial == null)
                return;
            if (mainMaterial.HasProperty("_Alpha"))
            {
                mainMaterial.SetFloat("_Alpha", alpha);
            }
            if (mainMaterial.HasProperty("_Black"))
            {
                mainMaterial.SetFloat("_Black", _Black);
            }
            if (parameters != null)
            {
                foreach (FilterParameter para in parameters)
                {
                    if (mainMaterial.HasProperty(para.name))
                    {
                        switch (para.type)
                        {
                            case FilterParameter.ParaType.INT:
                                if (mainMaterial.GetInt(para.name) == (int)para.numberValue)
                                    break;
                                mainMaterial.SetInt(para.name, (int)para.numberValue);
                                break;
                            case FilterParameter.ParaType.FLOAT:
                                // This is an exact float comparison, so any difference at all
                                // causes a write.
                                if (mainMaterial.GetFloat(para.name).Equals(para.numberValue))
                                    break;
                                mainMaterial.SetFloat(para.name, para.numberValue);
                                break;
                            case FilterParameter.ParaType.TEXTURE:
                                if (mainMaterial.GetTexture(para.name) == para.textureValue)
                                    break;
                                mainMaterial.SetTexture(para.name, para.textureValue);
                                break;
                            case FilterParameter.ParaType.VECTOR:
                                // Needs at least 4 entries; any entries beyond the fourth are
                                // ignored.
                                if (para.array.Length < 4)
                                    break;
                                var vector4 = new Vector4(para.array[0], para.array[1], para.array[2], para.array[3]);
                                if (para.array.Length < 4)
                                    break;
                                if (mainMaterial.GetVector(para.name).Equals(vector4))
                                    break;
                                mainMaterial.SetVector(para.name, vector4);
                                break;
                            case FilterParameter.ParaType.MATRIX:
                                if (para.array.Length < 16)
                                    break;
                                // Unity's Matrix4x4 constructor takes columns, so array[0..3] is
                                // column 0 and array[4..7] is column 1; for example, array[5]
                                // becomes m11.
                                Matrix4x4 matrix = new Matrix4x4(new Vector4(para.array[0], para.array[1], para.array[2], para.array[3]), new Vector4(para.array[4], para.array[5], para.array[6], para.array[7]), new Vector4(para.array[8], para.array[9], para.array[10], para.array[11]), new Vector4(para.array[12], para.array[13], para.array[14], para.array[15]));
                                if (para.array.Length < 4)
                                    break;
                                if (!mainMaterial.GetMatrix(para.name).Equals(matrix))
                                {
                                    mainMaterial.SetMatrix(para.name, matrix);
                                }
                                break;
                        }
                    }
                }
            }
        }

        void OnEnable()
        {
            // Clearing the cache here makes a static effect capture a fresh frame each time it is
            // re-enabled.
            activeFrame = null;
        }
        void OnDestroy()
        {
            if (mainMaterial != null)
                DestroyImmediate(mainMaterial);
        }
        void OnDisable()
        {
            if (activeFrame != null)
                activeFrame.Release();
            activeFrame = null;
        }


        /// <summary>
        /// The cached static output, sized to the screen rather than to src.
        /// </summary>
        RenderTexture activeFrame = null;

        /// <summary>
        /// Control takes one of three routes: pass-through when there is no material, the static
        /// capture or replay when isStatic is set, or live multi-pass rendering.
        /// </summary>
        void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            //material 可修改透明度、赋值纹理的属性
            if (mainMaterial == null)
            {
                Graphics.Blit(src, dst);
                return;
            }
            // Passes after the first read from a temporary texture, so _SrcTex lets any pass still
            // sample the original camera image.
            if (mainMaterial.HasProperty("_SrcTex"))
            {
                mainMaterial.SetTexture("_SrcTex", src);
            }
            if (activeFrame == null && isStatic)
            {
                activeFrame = new RenderTexture(Screen.width, Screen.height, 0, src.format);
                // Pushes the current values right before the one-time capture, so the cached frame
                // reflects them.
                updateMaterial();
                if (mainMaterial.passCount > 0)
                {
                    RenderTexture source = src;
                    RenderTexture[] temps = new RenderTexture[]{
                        RenderTexture.GetTemporary(source.width,source.height,0,source.format),
                        RenderTexture.GetTemporary(source.width,source.height,0,source.format)
                    };
                    // With passCount 3: pass 0 goes src→temps[0], pass 1 goes temps[0]→temps[1],
                    // and pass 2 goes temps[1]→activeFrame. With passCount 1 the loop is skipped
                    // and pass 0 reads src directly.
                    int passi = 0;
                    for (; passi < mainMaterial.passCount - 1; passi++)
                    {
                        Graphics.Blit(source, temps[passi % 2], mainMaterial, passi);
                        source = temps[passi % 2];
                    }
                    Graphics.Blit(source, activeFrame, mainMaterial, mainMaterial.passCount - 1);
                    //激活帧缓冲
                    Graphics.Blit(activeFrame, dst);

                    RenderTexture.ReleaseTemporary(temps[0]);
                    RenderTexture.ReleaseTemporary(temps[1]);
                }
                else
                {
                    Graphics.Blit(src, activeFrame, mainMaterial);
                }
                Graphics.Blit(activeFrame, dst);
                return;
            }
            else if (activeFrame != null && isStatic)
            {
                // Replays the cached frame: src and all parameters are ignored until activeFrame
                // is cleared.
                Graphics.Blit(activeFrame, dst);
                return;
            }

            // Live route: same pass chaining as the capture, but the last pass writes straight to
            // dst.
            if (mainMaterial.passCount > 0)
            {
                RenderTexture source = src;
                RenderTexture[] temps = new RenderTexture[]{
                    RenderTexture.GetTemporary(source.width,source.height,0,source.format),
                    RenderTexture.GetTemporary(source.width,source.height,0,source.format)
                };
                int passi = 0;
                for (; passi < mainMaterial.passCount - 1; passi++)
                {
                    Graphics.Blit(source, temps[passi % 2], mainMaterial, passi);
                    source = temps[passi % 2];
                }
                Graphics.Blit(source, dst, mainMaterial, mainMaterial.passCount - 1);

                RenderTexture.ReleaseTemporary(temps[0]);
                RenderTexture.ReleaseTemporary(temps[1]);
            }
            else
            {
                Graphics.Blit(src, dst, mainMaterial);
            }
            // The live path releases the cache, so turning isStatic on later captures a new frame.
            if (activeFrame != null)
                activeFrame.Release();
            activeFrame = null;
        }
    }
}
