/*
 * Two small value types hold raw unmanaged pointers. UnmanagedDataView pairs a pointer with a
 * length and is what LuaLoader returns, while LuaStringView holds a pointer alone.
 */
#region Using Statements

using System;

#endregion

namespace AlteZo
{
    public struct UnmanagedDataView
    {
        public IntPtr pointer;
        public int length;

        public static readonly UnmanagedDataView NullValue = new UnmanagedDataView(IntPtr.Zero, 0);

        public UnmanagedDataView(IntPtr data, int size)
        {
            pointer = data;
            length = size;
        }

        public bool IsNull()
        {
            // A zero length counts as null even when the pointer is set.
            return pointer == IntPtr.Zero ||
                length == 0;
        }

        /// <summary>
        /// These are structs, so calling this on a copy or on the readonly NullValue leaves the
        /// original unchanged.
        /// </summary>
        public void SetPointer(IntPtr pointer, int length)
        {
            this.pointer = pointer;
            this.length = length;
        }
    }

    public struct LuaStringView
    {
        public IntPtr pointer;

        public static readonly LuaStringView NullValue = new LuaStringView(IntPtr.Zero);

        public LuaStringView(IntPtr data)
        {
            pointer = data;
        }

        public bool IsNull()
        {
            return pointer == IntPtr.Zero;
        }

        public void SetPointer(IntPtr pointer)
        {
            this.pointer = pointer;
        }
    }
}
