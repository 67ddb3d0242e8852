/*
 * Each member takes the Lua state pointer L and a value of one fixed type and hands both straight
 * to Push, keeping no state, so generated code can call a member named for the exact type it
 * holds.
 */
using System;
using RealStatePtr = System.IntPtr;

namespace XLua
{
    /// <summary>
    /// Generated typed Push members the wraps call; each value goes to Lua as that type's userdata.
    /// </summary>
    public partial class ObjectTranslator
    {
        /// <summary>
        /// A member's name is the type's full name with its dots dropped, as AlteZo.LoadType gives
        /// PushAlteZoLoadType and AlteZo.MultiLanguageItem.TYPE gives
        /// PushAlteZoMultiLanguageItemTYPE.
        /// </summary>
        public void PushAlteZoLoadType(RealStatePtr L, AlteZo.LoadType val) { Push(L, val); }
        public void PushAlteZoMultiLanguageItemTYPE(RealStatePtr L, AlteZo.MultiLanguageItem.TYPE val) { Push(L, val); }
        public void PushCinemachineCinemachineBrainBrainUpdateMethod(RealStatePtr L, Cinemachine.CinemachineBrain.BrainUpdateMethod val) { Push(L, val); }
        public void PushCinemachineCinemachineBrainUpdateMethod(RealStatePtr L, Cinemachine.CinemachineBrain.UpdateMethod val) { Push(L, val); }
        public void PushDGTweeningAxisConstraint(RealStatePtr L, DG.Tweening.AxisConstraint val) { Push(L, val); }
        public void PushShaderLevelLevel(RealStatePtr L, ShaderLevel.Level val) { Push(L, val); }
        public void PushTMProTextAlignmentOptions(RealStatePtr L, TMPro.TextAlignmentOptions val) { Push(L, val); }
        public void PushUISelectObjectPathLoadToType(RealStatePtr L, UISelectObjectPath.LoadToType val) { Push(L, val); }
        public void PushUISelectObjectPathSelectFrom(RealStatePtr L, UISelectObjectPath.SelectFrom val) { Push(L, val); }
        public void PushUISelectObjectPathSelectType(RealStatePtr L, UISelectObjectPath.SelectType val) { Push(L, val); }
        public void PushUnityEngineRenderingCompareFunction(RealStatePtr L, UnityEngine.Rendering.CompareFunction val) { Push(L, val); }
        /// <summary>
        /// Vector2, Vector3 and Quaternion are Unity structs, so each arrives here as a copy and
        /// the caller's value is untouched.
        /// </summary>
        public void PushUnityEngineVector2(RealStatePtr L, UnityEngine.Vector2 val) { Push(L, val); }
        public void PushUnityEngineVector3(RealStatePtr L, UnityEngine.Vector3 val) { Push(L, val); }
        public void PushUnityEngineQuaternion(RealStatePtr L, UnityEngine.Quaternion val) { Push(L, val); }
    }
}
