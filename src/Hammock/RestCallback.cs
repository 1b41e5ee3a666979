/*
 * Callbacks that receive a request, its response and the caller's state; the generic one gets a
 * typed RestResponse<T>.
 */
using System;
using Hammock.Web;

namespace Hammock
{
    [Serializable]
    public delegate void RestCallback(RestRequest request, RestResponse response, object userState);

    [Serializable]
    public delegate void RestCallback<T>(RestRequest request, RestResponse<T> response, object userState);
}
