/*
 * Exposes the TMPro.TextAlignmentOptions enum to Lua through xLua. __Register runs against one Lua
 * state. It registers no instance members, then fills the class table with one entry per named
 * alignment value and a __CastFrom function. Lua code either reads a value as a field of that
 * table, or calls __CastFrom to turn an integer or a name into an enum value. The names in
 * __Register and the string chain in __CastFrom list the same values in the same order, so a new
 * name needs a line in both places.
 */
using System;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;

namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Static wrapper holding the registration entry point and the single Lua-callable conversion
    /// function for the enum.
    /// </summary>
    public class TMProTextAlignmentOptionsWrap
    {
        /// <summary>
        /// Called with the raw Lua state pointer. Everything it registers goes into the tables that
        /// Begin/End pairs open for this type, so the two pairs must each be opened before and
        /// closed after their contents.
        /// </summary>
        public static void __Register(RealStatePtr L)
        {
            // The translator is looked up from the state rather than passed in, so each Lua state
            // gets values pushed by its own translator.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            System.Type type = typeof(TMPro.TextAlignmentOptions);
            // All four counts are zero and every slot passed to EndObjectRegister is null. An enum
            // value seen from Lua therefore carries no methods, getters, setters or operators of
            // its own.
            Utils.BeginObjectRegister(type, L, translator, 0, 0, 0, 0);
            Utils.EndObjectRegister(type, L, translator, null, null, null,
                    null, null);

            // The null creator means Lua cannot construct this type by calling it. The field count
            // of 38 matches the 37 enum values and the one function registered below.
            Utils.BeginClassRegister(type, L, null, 38, 0, 0);
            // Each name is registered at CLS_IDX, the class table, so Lua reads the value as a
            // plain field of the type table and not as a method call.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TopLeft", TMPro.TextAlignmentOptions.TopLeft);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Top", TMPro.TextAlignmentOptions.Top);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TopRight", TMPro.TextAlignmentOptions.TopRight);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TopJustified", TMPro.TextAlignmentOptions.TopJustified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TopFlush", TMPro.TextAlignmentOptions.TopFlush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "TopGeoAligned", TMPro.TextAlignmentOptions.TopGeoAligned);
            // Middle-row entries come in two shapes: the base names Left, Center, Right, Justified
            // and Flush, and one prefixed name, CenterGeoAligned.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Left", TMPro.TextAlignmentOptions.Left);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Center", TMPro.TextAlignmentOptions.Center);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Right", TMPro.TextAlignmentOptions.Right);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Justified", TMPro.TextAlignmentOptions.Justified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Flush", TMPro.TextAlignmentOptions.Flush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CenterGeoAligned", TMPro.TextAlignmentOptions.CenterGeoAligned);
            // The Bottom, Baseline, Midline and Capline rows below repeat the Top row's pattern:
            // Left, the bare row name, Right, Justified, Flush and GeoAligned.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BottomLeft", TMPro.TextAlignmentOptions.BottomLeft);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Bottom", TMPro.TextAlignmentOptions.Bottom);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BottomRight", TMPro.TextAlignmentOptions.BottomRight);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BottomJustified", TMPro.TextAlignmentOptions.BottomJustified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BottomFlush", TMPro.TextAlignmentOptions.BottomFlush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BottomGeoAligned", TMPro.TextAlignmentOptions.BottomGeoAligned);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BaselineLeft", TMPro.TextAlignmentOptions.BaselineLeft);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Baseline", TMPro.TextAlignmentOptions.Baseline);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BaselineRight", TMPro.TextAlignmentOptions.BaselineRight);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BaselineJustified", TMPro.TextAlignmentOptions.BaselineJustified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BaselineFlush", TMPro.TextAlignmentOptions.BaselineFlush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BaselineGeoAligned", TMPro.TextAlignmentOptions.BaselineGeoAligned);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "MidlineLeft", TMPro.TextAlignmentOptions.MidlineLeft);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Midline", TMPro.TextAlignmentOptions.Midline);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "MidlineRight", TMPro.TextAlignmentOptions.MidlineRight);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "MidlineJustified", TMPro.TextAlignmentOptions.MidlineJustified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "MidlineFlush", TMPro.TextAlignmentOptions.MidlineFlush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "MidlineGeoAligned", TMPro.TextAlignmentOptions.MidlineGeoAligned);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CaplineLeft", TMPro.TextAlignmentOptions.CaplineLeft);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Capline", TMPro.TextAlignmentOptions.Capline);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CaplineRight", TMPro.TextAlignmentOptions.CaplineRight);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CaplineJustified", TMPro.TextAlignmentOptions.CaplineJustified);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CaplineFlush", TMPro.TextAlignmentOptions.CaplineFlush);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "CaplineGeoAligned", TMPro.TextAlignmentOptions.CaplineGeoAligned);
            // Converted is the one entry outside the row pattern, and it is also the last name
            // tested in __CastFrom.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Converted", TMPro.TextAlignmentOptions.Converted);
            // Registering the conversion as a class-level function lets Lua call it on the type
            // table with a single argument. It returns one enum value or raises an error.
            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            // Closes the class table. Anything registered after this call would not be part of the
            // same registration pass.
            Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// The attribute marks this static method as a target for native callbacks of the
        /// lua_CSFunction delegate type. Ahead-of-time builds such as IL2CPP need it so that Lua
        /// can call the method.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CastFrom(RealStatePtr L)
        {
            // The callback only receives the state pointer, so the translator is found again here
            // in the same way as in __Register.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // Only the first argument, at stack index 1, is inspected. Any extra arguments are
            // ignored.
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            // Lua numbers take a direct cast path, and strings are matched by name. Every other
            // Lua type, including nil, tables and booleans, falls through to the final error.
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
                // The integer is cast straight to the enum with no membership check. An integer
                // that matches no named member still comes back as an enum holding that number. A
                // non-integral Lua number is converted by xlua_tointeger before the cast.
                translator.PushTMProTextAlignmentOptions(L, (TMPro.TextAlignmentOptions)LuaAPI.xlua_tointeger(L, 1));
            }
            else if (lua_type == LuaTypes.LUA_TSTRING)
            {
                // The comparisons test exact equality against the first argument, so the order
                // only affects speed. "Top" cannot match "TopLeft", and no prefix or
                // case-insensitive match is attempted.
                if (LuaAPI.xlua_is_eq_str(L, 1, "TopLeft"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.TopLeft);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Top"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Top);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "TopRight"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.TopRight);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "TopJustified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.TopJustified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "TopFlush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.TopFlush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "TopGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.TopGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Left"))
                {
                    // Middle-row names are compared after the whole Top row. Passing "Left" costs
                    // seven string comparisons before the push.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Left);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Center"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Center);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Right"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Right);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Justified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Justified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Flush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Flush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CenterGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CenterGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BottomLeft"))
                {
                    // From here the Bottom row is checked. A name near the end of the chain, such
                    // as "CaplineGeoAligned", passes through 35 failed comparisons first.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BottomLeft);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Bottom"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Bottom);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BottomRight"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BottomRight);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BottomJustified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BottomJustified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BottomFlush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BottomFlush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BottomGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BottomGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BaselineLeft"))
                {
                    // Baseline, Midline and Capline names follow in the same six-name pattern,
                    // matching the order of registration.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BaselineLeft);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Baseline"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Baseline);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BaselineRight"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BaselineRight);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BaselineJustified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BaselineJustified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BaselineFlush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BaselineFlush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BaselineGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.BaselineGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "MidlineLeft"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.MidlineLeft);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Midline"))
                {
                    // A bare row name like "Midline" is tested after its "MidlineLeft" sibling.
                    // Because matching is exact, each name reaches only its own branch.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Midline);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "MidlineRight"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.MidlineRight);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "MidlineJustified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.MidlineJustified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "MidlineFlush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.MidlineFlush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "MidlineGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.MidlineGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CaplineLeft"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CaplineLeft);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Capline"))
                {
                    // As with every branch here, exactly one enum value is pushed onto the Lua
                    // stack. The shared return 1 at the end depends on that.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Capline);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CaplineRight"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CaplineRight);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CaplineJustified"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CaplineJustified);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CaplineFlush"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CaplineFlush);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "CaplineGeoAligned"))
                {
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.CaplineGeoAligned);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Converted"))
                {
                    // Last accepted name. Every one of the 37 names registered in __Register has
                    // one branch in this chain.
                    translator.PushTMProTextAlignmentOptions(L, TMPro.TextAlignmentOptions.Converted);
                }
                else
                    return LuaAPI.luaL_error(L, "invalid string for TMPro.TextAlignmentOptions!");
            }
            else
                return LuaAPI.luaL_error(L, "invalid lua type for TMPro.TextAlignmentOptions! Expect number or string, got + " + lua_type);

            // Reached only after one successful push on either the number path or the string path.
            // It tells Lua that exactly one result is on the stack.
            return 1;
        }

    }
}
