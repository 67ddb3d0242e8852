using System;
using System.IO;
using System.Runtime.InteropServices;
using AlteZo;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Managed side of the native file interface (fsni_* in the xlua plug-in): reads files into
    /// unmanaged memory and writes, renames, removes files and appends to the log file. A relative
    /// path names a file in the package (streaming assets).
    /// </summary>
    public static class FileStreamNI
    {
        const string DLL = "xlua";

        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fsni_alloc(int size);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        static extern void fsni_free(IntPtr p);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr fsni_open(string path, int mode);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int fsni_read(IntPtr f, IntPtr buf, int count);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_write(IntPtr f, byte[] buf, int count);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        static extern int fsni_size(IntPtr f);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_close(IntPtr f);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_remove(string path);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        public static extern int fsni_rename(string from, string to);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "fsni_exists")]
        static extern bool fsni_exists_native(string path);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl, EntryPoint = "fsni_log")]
        static extern int fsni_log_native(string path, string msg, int len);
        [DllImport(DLL, CallingConvention = CallingConvention.Cdecl)]
        static extern void fsni_destroy();

        static string Resolve(string path)
        {
            return Path.IsPathRooted(path) ? path : Application.streamingAssetsPath + "/" + path;
        }

        /// <summary>
        /// True when the file exists; with inPackage non-zero a relative path is looked up in the package.
        /// </summary>
        public static bool fsni_exists(string path, int inPackage)
        {
            return fsni_exists_native(inPackage != 0 ? Resolve(path) : path);
        }

        /// <summary>
        /// Appends msg as a line to the log file under persistentDataPath; len &lt; 0 writes all of it.
        /// </summary>
        public static void fsni_log(string msg, int len)
        {
            fsni_log_native(Application.persistentDataPath + "/log.txt", msg ?? "", len);
        }

        /// <summary>
        /// Reads the whole file: alloc(size) gives the buffer handle (returned in the view), finish(handle)
        /// the address to fill. With zeroEnd one more byte is allocated and set to 0 after the data.
        /// </summary>
        public static UnmanagedDataView ReadFileData(string path, Func<int, IntPtr> alloc, Func<IntPtr, IntPtr> finish, bool zeroEnd = true)
        {
            IntPtr f = fsni_open(Resolve(path), 0);
            if (f == IntPtr.Zero)
            {
                return UnmanagedDataView.NullValue;
            }
            int size = fsni_size(f);
            IntPtr handle = alloc(zeroEnd ? size + 1 : size);
            IntPtr data = finish(handle);
            int read = fsni_read(f, data, size);
            fsni_close(f);
            if (zeroEnd)
            {
                Marshal.WriteByte(data, read, 0);
            }
            return new UnmanagedDataView(handle, read);
        }

        public static string ReadFileDataAsString(string path, bool zeroEnd = true)
        {
            var view = ReadFileData(path, fsni_alloc, (IntPtr p) => p, zeroEnd);
            if (view.pointer == IntPtr.Zero)
            {
                return null;
            }
            string text = PtrToUTF8String(view.pointer, view.length);
            FreeFileData(ref view);
            return text;
        }

        public static string PtrToUTF8String(IntPtr p, int length)
        {
            return Marshal.PtrToStringUTF8(p, length);
        }

        /// <summary>
        /// Frees memory from fsni_alloc and clears the view.
        /// </summary>
        public static void FreeFileData(ref UnmanagedDataView view)
        {
            if (view.pointer != IntPtr.Zero)
            {
                fsni_free(view.pointer);
            }
            view.SetPointer(IntPtr.Zero, 0);
        }

        /// <summary>
        /// Closes the log file; the next fsni_log opens it again.
        /// </summary>
        public static void Destroy()
        {
            fsni_destroy();
        }
    }
}
