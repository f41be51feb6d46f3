/*
 * kernel32 imports for loading a native library at run time: LoadLibrary returns a module handle
 * that GetProcAddress searches and FreeLibrary releases.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace Belverex.SearchIndexExaminerWizard
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);
    }
}
