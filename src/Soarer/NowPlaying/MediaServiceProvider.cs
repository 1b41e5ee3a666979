using System;
using System.Runtime.InteropServices;

namespace Soarer.NowPlaying
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class MediaServiceProvider : IWMPRemoteMediaServices
    {
        /// <summary>
        /// The player reads this name when it is hosted as a remote control.
        /// </summary>
        string IWMPRemoteMediaServices.GetApplicationName()
        {
            return "Soarer for Windows";
        }

        E IWMPRemoteMediaServices.GetCustomUIMode(out string file)
        {
            // This method is deprecated, it is ignored by the SDK.
            file = null;
            return E.NOTIMPL;
        }

        E IWMPRemoteMediaServices.GetScriptableObject(out string name, out object dispatch)
        {
            // This method is deprecated, it is ignored by the SDK.
            name = null;
            dispatch = null;
            return E.NOTIMPL;
        }

        /// <summary>
        /// Returning "Remote" makes the embedded player run in remote mode rather than local.
        /// </summary>
        String IWMPRemoteMediaServices.GetServiceType()
        {
            return "Remote";
        }
    }
}
