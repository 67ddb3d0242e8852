/// <summary>
/// Named Unity layer indexes, each within Unity's 0 to 31 range, for layer checks and masks. The
/// values 0, 1, 2, 4 and 5 match Unity's built-in Default, TransparentFX, Ignore Raycast, Water and
/// UI layers; the others name project layers. The camera proxy adds or removes Layer_Water from the
/// raycast layers when collision checking is switched.
/// </summary>
public class SceneLayer
{
    public const int Layer_Default = 0;
    public const int Layer_TransparentFX = 1;
    public const int Layer_IgnoreRaycast = 2;
    public const int Layer_Layer3 = 3;
    public const int Layer_Water = 4;
    public const int Layer_UI = 5;
    public const int Layer_Layer6 = 6;
    public const int Layer_Layer7 = 7;
    public const int Layer_Character = 8;
    public const int Layer_BattleBg = 9;
    public const int Layer_Battler = 10;
    public const int Layer_Effect = 11;
    public const int Layer_BattlerName = 12;
    public const int Layer_StoryUI = 13;
    public const int Layer_AntiCamera = 14;
    public const int Layer_HostPlayer = 15;
    public const int Layer_SkyLayer = 16;

    public const int Layer_FlyCollider = 19;
    public const int Layer_AirWall = 20;
    public const int Layer_TriggerArea = 21;
    public const int Layer_NPC = 22;
    public const int Layer_Monster = 23;
    public const int Layer_SemiAlphaAndFlyCollider = 24;
    public const int Layer_RideOtherCharacter = 25;
    public const int Layer_WalkGround = 26;
    public const int HostFlyAgent = 27;
    public const int Layer_SceneObjSemiAlpha = 28;
    public const int Layer_Layer29 = 29;
    public const int Layer_HostPet = 30;
    public const int Layer_WaveEffect = 31;//波纹特效层
}
