using System;
using System.Runtime.InteropServices;

namespace Soarer.NowPlaying
{
    /// <summary>
    /// HRESULT values returned as they are by PreserveSig methods.
    /// </summary>
    public enum E : uint
    {
        OK = 0,
        FALSE = 1,
        NOTIMPL = 0x80004001,
        NOINTERFACE = 0x80004002,
        FAIL = 0x80004005
    }

    /// <summary>
    /// The cache entry types of WinINet (a 32-bit field of INTERNET_CACHE_ENTRY_INFO).
    /// </summary>
    [Flags]
    public enum CACHE_ENTRY : uint
    {
        NORMAL = 0x1,
        STICKY = 0x4,
        EDITED = 0x8,
        TRACK_OFFLINE = 0x10,
        TRACK_ONLINE = 0x20,
        SPARSE = 0x10000,
        COOKIE = 0x100000,
        URLHISTORY = 0x200000
    }

    /// <summary>
    /// The OLE client site, in vtable order.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000118-0000-0000-C000-000000000046")]
    public interface IOleClientSite
    {
        void SaveObject();

        [return: MarshalAs(UnmanagedType.Interface)]
        object GetMoniker(uint dwAssign, uint dwWhichMoniker);

        [return: MarshalAs(UnmanagedType.Interface)]
        object GetContainer();

        void ShowObject();

        void OnShowWindow([MarshalAs(UnmanagedType.Bool)] bool fShow);

        void RequestNewObjectLayout();
    }

    /// <summary>
    /// The OLE embedded object, in vtable order up to Close, the last method called; the slots
    /// after it (SetMoniker onwards) are not declared.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000112-0000-0000-C000-000000000046")]
    public interface IOleObject
    {
        void SetClientSite(IOleClientSite pClientSite);

        IOleClientSite GetClientSite();

        void SetHostNames([MarshalAs(UnmanagedType.LPWStr)] string szContainerApp, [MarshalAs(UnmanagedType.LPWStr)] string szContainerObj);

        void Close(OLECLOSE dwSaveOption);
    }

    /// <summary>
    /// The COM service provider (servprov.h), not System.IServiceProvider. The returned pointer
    /// is the interface asked for by riid.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("6D5140C1-7436-11CE-8034-00AA006009FA")]
    public interface IServiceProvider
    {
        IntPtr QueryService(ref Guid guidService, ref Guid riid);
    }
}
