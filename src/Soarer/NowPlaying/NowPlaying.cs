/*
 * Declares the Windows Media Player remote-embedding COM interface, matched by its GUID and
 * IUnknown layout, where strings cross as BStr and the scriptable object as IDispatch, plus an OLE
 * close-option enum.
 */
using System.Runtime.InteropServices;

namespace Soarer.NowPlaying {
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("CBB92747-741F-44fe-AB5B-F1A48F3B2A59")]
    [ComVisible(true)]
    public interface IWMPRemoteMediaServices {
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetServiceType();

        [return: MarshalAs(UnmanagedType.BStr)]
        string GetApplicationName();

        /// <summary>
        /// With PreserveSig, these two methods return their status as an unsigned 32-bit value
        /// instead of having a failing result thrown as an exception.
        /// </summary>
        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U4)]
        E GetScriptableObject([MarshalAs(UnmanagedType.BStr)] out string name, [MarshalAs(UnmanagedType.IDispatch)] out object dispatch);

        [PreserveSig]
        [return: MarshalAs(UnmanagedType.U4)]
        E GetCustomUIMode([MarshalAs(UnmanagedType.BStr)] out string file);
    }
    
    public enum OLECLOSE {
        SAVEIFDIRTY,
        NOSAVE,
        PROMPTSAVE
    }
}
