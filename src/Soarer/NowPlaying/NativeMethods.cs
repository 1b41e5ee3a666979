/*
 * Wraps WinINet cache calls: a URL is looked up in the local internet cache by calling the native
 * query twice, first to learn the buffer size and then to fill that buffer, whose contents are
 * copied into a managed INTERNET_CACHE_ENTRY_INFO.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Soarer.NowPlaying
{
    internal static class NativeMethods
    {
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool GetUrlCacheEntryInfo(
            string lpszUrlName,
            IntPtr lpCacheEntryInfo,
            out uint lpdwCacheEntryInfoBufferSize);


        [DllImport("wininet.dll", SetLastError = true)]
        internal static extern bool DeleteUrlCacheEntry(string lpszUrlName);

        internal static INTERNET_CACHE_ENTRY_INFO GetUrlCacheEntryInfo(string url)
        {
            IntPtr buffer = IntPtr.Zero;
            uint entrySize;

            // With a null buffer this call only sets entrySize to the byte count needed, and its
            // false result is ignored.
            GetUrlCacheEntryInfo(url, buffer, out entrySize);

            try
            {
                buffer = Marshal.AllocHGlobal((int)entrySize);

                if (GetUrlCacheEntryInfo(url, buffer, out entrySize))
                {
                    return (INTERNET_CACHE_ENTRY_INFO)Marshal.PtrToStructure(buffer, typeof(INTERNET_CACHE_ENTRY_INFO));
                }
                else
                {
                    // The parameterless Win32Exception picks up the error code saved because
                    // SetLastError is true.
                    throw new Win32Exception();
                }
            }
            finally
            {
                // Stays zero if AllocHGlobal threw, so nothing is freed then.
                if(buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
            }
        }
    }
}
