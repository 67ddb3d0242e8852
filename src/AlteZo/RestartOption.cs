/*
 * Restart choices exposed through LuaCallCSharp; None is 0 and Clear is last.
 */
using XLua;

namespace AlteZo
{
    [LuaCallCSharp(GenFlag.No)]
    public enum RestartOption
    {
        None,
        Update,
        SwitchUser,
        SwitchServer,
        Clear
    }
}
