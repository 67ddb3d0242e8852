// Stand-in for UnityEngine.LayerMask (Unity engine), written from this project's callers.
using System;
namespace UnityEngine
{
    /// <summary>Layer names: Unity's built-in layers, this project's SceneLayer indices, and the UI layers the code asks for.</summary>
    [Serializable]
    public partial struct LayerMask
    {
        /// <summary>
        /// The names are fixed in this table here, unlike Unity, which reads layer names from the
        /// project's Tags and Layers settings.
        /// </summary>
        static readonly string[] s_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "Build", "Water", "UI", "UI3DModule", "",
            "Character", "BattleBg", "Battler", "Effect", "BattlerName", "StoryUI", "AntiCamera", "HostPlayer",
            "SkyLayer", "UIBackground", "UIInvisible", "FlyCollider", "AirWall", "TriggerArea", "NPC", "Monster",
            "SemiAlphaAndFlyCollider", "RideOtherCharacter", "WalkGround", "HostFlyAgent", "SceneObjSemiAlpha", "", "HostPet", "WaveEffect",
        };

        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0)
                    mask |= 1 << l;
            }
            return mask;
        }
    }
}
