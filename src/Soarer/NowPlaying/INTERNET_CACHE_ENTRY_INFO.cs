/*
 * Managed form of a WinINet cache entry record, filled from unmanaged memory by
 * Marshal.PtrToStructure in NativeMethods, so the struct's sequential layout and member order set
 * how the native bytes are read.
 */
using System.Runtime.InteropServices;

namespace Soarer.NowPlaying
{
    public struct INTERNET_CACHE_ENTRY_INFO
    {
        public uint StructSize { get; set; }
        public string SourceUrlName { get; set; }
        public string LocalFileName { get; set; }
        public CACHE_ENTRY CacheEntryType { get; set; }
        public uint UseCount { get; set; }
        public uint HitRate { get; set; }
        /// <summary>
        /// SizeLow and SizeHigh are the two 32-bit halves of one size: ((ulong)SizeHigh &lt;&lt;
        /// 32) | SizeLow, so high 1 and low 0 give 4294967296 bytes.
        /// </summary>
        public uint SizeLow { get; set; }
        public uint SizeHigh { get; set; }
        public System.Runtime.InteropServices.ComTypes.FILETIME LastModifiedTime { get; set; }
        public System.Runtime.InteropServices.ComTypes.FILETIME ExpireTime { get; set; }
        public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime { get; set; }
        public System.Runtime.InteropServices.ComTypes.FILETIME LastSyncTime { get; set; }
        public System.IntPtr HeaderInfo { get; set; }
        public uint HeaderInfoSize { get; set; }
        public string FileExtension { get; set; }
        public uint ExemptDelta { get; set; }
    }
}
