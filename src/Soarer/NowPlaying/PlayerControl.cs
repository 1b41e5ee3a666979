/*
 * Serves as the COM client site for a Windows Media Player control. QueryService is its only
 * working member: when the requested interface matches one fixed GUID, it wraps a new
 * MediaServiceProvider as an IWMPRemoteMediaServices pointer. Every IOleClientSite member throws
 * NotImplementedException.
 */
using System;
using System.Runtime.InteropServices;

namespace Soarer.NowPlaying
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public sealed class PlayerControl : IServiceProvider, IOleClientSite
    {
        // IServiceProvider

        IntPtr IServiceProvider.QueryService(ref Guid guidService, ref Guid riid)
        {
            if (riid == new Guid("cbb92747-741f-44fe-ab5b-f1a48f3b2a59"))
            {
                IWMPRemoteMediaServices mediaServiceProvider = new MediaServiceProvider();
                // The returned COM pointer carries an added reference that the caller must
                // release.
                return Marshal.GetComInterfaceForObject(mediaServiceProvider,
                    typeof(IWMPRemoteMediaServices));
            }

            // Any other interface request ends in this exception, which COM interop returns to the
            // caller as a failure HRESULT.
            throw new NotImplementedException();
        }

        // IOleClientSite

        object IOleClientSite.GetContainer()
        {
            throw new NotImplementedException();
        }

        object IOleClientSite.GetMoniker(uint dwAssign, uint dwWhichMoniker)
        {
            throw new NotImplementedException();
        }

        void IOleClientSite.OnShowWindow(bool fShow)
        {
            throw new NotImplementedException();
        }

        void IOleClientSite.RequestNewObjectLayout()
        {
            throw new NotImplementedException();
        }

        void IOleClientSite.SaveObject()
        {
            throw new NotImplementedException();
        }

        void IOleClientSite.ShowObject()
        {
            throw new NotImplementedException();
        }
    }
}
