using UnityEngine;

/// 在图片上使用该脚本后，可充分利用 SpriteAtlas的延迟绑定功能
/// 
/// SpriteAtlas延迟绑定功能见 https://docs.unity3d.com/cn/2020.1/Manual/SpriteAtlasV2.html， 搜索 延迟绑定
/// 

/// <summary>
///  实际上该脚本毫无用处，利用的效果应该来源于图片是首次被得到目标对象上的 Image 组件使用的
/// </summary>
public class SpriteAtlasLateBindingManager : MonoBehaviour
{
	
}
