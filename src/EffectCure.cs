/*
 * Drives the emission of the listed materials from a time-based curve. Awake stores each
 * material's starting emission colour. GetEffectCure evaluates the curve and switches between off
 * and full boost. OnDestroy writes the stored colours back.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectCure : MonoBehaviour
{
    /// <summary>
    /// 线性插值，用来获取房间光照强度
    /// </summary>
    public AnimationCurve effectCure = AnimationCurve.Linear(0, 1, 24, 1);
    /// <summary>
    /// 室内自发光物体的材质
    /// </summary>
    public List<Material> mats;
    /// <summary>
    /// 当前使用的光照强度
    /// </summary>
    public float roomLightValue = 1.8f;
    /// <summary>
    /// 室内自发光物体的各种颜色
    /// </summary>
    private List<Color> colors;

    private void Awake()
    {
        colors = new List<Color>();

        if (mats.Count > 0)
        {
            foreach (var item in mats)
            {
                colors.Add(item.GetColor("_EmissionColor"));
            }
        }
    }

    /// <summary>
    /// 根据时间来获取光照强度
    /// </summary>
    /// <param name="time"></param>
    public float GetEffectCure(float time)
    {
        float value = effectCure.Evaluate(time);
        // Any nonzero curve value gives the fixed 1.8; only exactly 0 turns the boost off.
        roomLightValue = value == 0 ? 0 : 1.8f;
        MatEvent(roomLightValue);
        return value;
    }

    private void MatEvent(float value)
    {
        // Emission is multiplied by 2 to the power of value, so 1.8 gives about 3.48 times the
        // stored colour.
        var scale = Mathf.Pow(2, value);
        for (int i = 0; i < mats.Count; i++)
        {
            // colors and mats share indexes, so the material list must keep its order and size
            // after Awake.
            mats[i].SetColor("_EmissionColor", value == 0 ? colors[i] : colors[i] * scale);
        }
    }

    /// <summary>
    /// 恢复材质设置
    /// </summary>
    private void OnDestroy()
    {
        for (int i = 0; i < mats.Count; i++)
        {
            if (mats[i] != null)
            {
                mats[i].SetColor("_EmissionColor", colors[i]);
            }
        }
    }
}
