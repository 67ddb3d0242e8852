/*
 * Fills ObjectTranslator's loader tables: each DelayWrapLoader call pairs a type with its wrap's
 * register method, and the last call pairs one interface with a bridge factory.
 */
using System;
using XLua.CSObjectWrap;

namespace XLua
{
    /// <summary>
    /// Generated registration: each wrap's __Register runs when Lua first touches its type, and the
    /// interface bridges serve LuaTable.Cast and Get for their interfaces.
    /// </summary>
    public partial class ObjectTranslator
    {
        /// <summary>
        /// As a partial void method it returns nothing and is implicitly private, so only
        /// ObjectTranslator's own code can run it.
        /// </summary>
        partial void InitGenerated()
        {
            // Wrap classes are named by the type's full name without dots plus Wrap, as
            // AlteZo.LoadType gives AlteZoLoadTypeWrap.
            DelayWrapLoader(typeof(AlteZo.LoadType), AlteZoLoadTypeWrap.__Register);
            DelayWrapLoader(typeof(AlteZo.MultiLanguageItem.TYPE), AlteZoMultiLanguageItemTYPEWrap.__Register);
            DelayWrapLoader(typeof(Cinemachine.CinemachineBrain.BrainUpdateMethod), CinemachineCinemachineBrainBrainUpdateMethodWrap.__Register);
            DelayWrapLoader(typeof(Cinemachine.CinemachineBrain.UpdateMethod), CinemachineCinemachineBrainUpdateMethodWrap.__Register);
            DelayWrapLoader(typeof(DG.Tweening.AxisConstraint), DGTweeningAxisConstraintWrap.__Register);
            DelayWrapLoader(typeof(HedgehogTeam.EasyTouch.Gesture), HedgehogTeamEasyTouchGestureWrap.__Register);
            DelayWrapLoader(typeof(ShaderLevel.Level), ShaderLevelLevelWrap.__Register);
            DelayWrapLoader(typeof(TMPro.TextAlignmentOptions), TMProTextAlignmentOptionsWrap.__Register);
            DelayWrapLoader(typeof(TriggerAreaEnter), TriggerAreaEnterWrap.__Register);
            DelayWrapLoader(typeof(Tutorial.DerivedClassExtensions), TutorialDerivedClassExtensionsWrap.__Register);
            DelayWrapLoader(typeof(UISelectObjectPath.LoadToType), UISelectObjectPathLoadToTypeWrap.__Register);
            DelayWrapLoader(typeof(UISelectObjectPath.SelectFrom), UISelectObjectPathSelectFromWrap.__Register);
            DelayWrapLoader(typeof(UISelectObjectPath.SelectType), UISelectObjectPathSelectTypeWrap.__Register);
            DelayWrapLoader(typeof(UnityEngine.AzureSky.AzureTimeController), UnityEngineAzureSkyAzureTimeControllerWrap.__Register);
            DelayWrapLoader(typeof(UnityEngine.ILogger), UnityEngineILoggerWrap.__Register);
            DelayWrapLoader(typeof(UnityEngine.Rendering.CompareFunction), UnityEngineRenderingCompareFunctionWrap.__Register);
            // Bridges follow the same naming, with Bridge added and a __Create factory. This one
            // lets a Lua table be cast to Tutorial.CSCallLua.ItfD, so C# can read f1 and f2 and
            // call add on it.
            AddInterfaceBridgeCreator(typeof(Tutorial.CSCallLua.ItfD), TutorialCSCallLuaItfDBridge.__Create);
        }
    }
}
