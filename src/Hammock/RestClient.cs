/*
 * Merges a request with the client's own settings, builds the URL, and hands the merged request to
 * a WebQuery chosen by the credentials, which sends it and fills the response. Request and Stream
 * differ only in whether a line callback is passed.
 */
using System;
using Hammock.Extensions;
using Hammock.Web;

namespace Hammock
{
    public class RestClient : RestBase
    {
        public virtual RestResponse<T> Request<T>(RestRequest request)
        {
            var response = new RestResponse<T>();
            Send(request, response, null);
            return response;
        }

        /// <summary>
        /// Sends a long-lived request and hands each non-empty line of the body to onLine until
        /// the stream ends or breaks. The body of an error answer goes to Content instead.
        /// </summary>
        public virtual RestResponse Stream(RestRequest request, Action<string> onLine)
        {
            var response = new RestResponse();
            Send(request, response, onLine);
            return response;
        }

        private void Send(RestRequest request, RestResponseBase response, Action<string> onLine)
        {
            // A blank request value falls back to the client's, and Method falls back further to
            // GET.
            var merged = new RestRequest
            {
                Authority = Pick(request.Authority, Authority),
                VersionPath = Pick(request.VersionPath, VersionPath),
                Path = Pick(request.Path, Path),
                Method = request.Method ?? Method ?? WebMethod.Get,
                Credentials = request.Credentials ?? Credentials,
            };
            // Client parameters and files come first, so on the wire they precede the request's
            // own.
            merged.Parameters.AddRange(Parameters);
            merged.Parameters.AddRange(request.Parameters);
            merged.Files.AddRange(Files);
            merged.Files.AddRange(request.Files);

            // Slashes at the joins are trimmed so exactly one separates each piece: "a/", "/1/"
            // and "/b" give "a/1/b". A blank VersionPath adds nothing.
            var url = merged.Authority.TrimEnd('/') + "/";
            if (!merged.VersionPath.IsNullOrBlank())
            {
                url += merged.VersionPath.Trim('/') + "/";
            }
            url += (merged.Path ?? "").TrimStart('/');

            var method = merged.Method.Value;
            // Without credentials, a BasicAuthWebQuery with no user name sends no Authorization
            // header.
            var query = merged.Credentials != null
                ? merged.Credentials.GetQueryFor(url, merged, null, method, false)
                : new BasicAuthWebQuery(null, false);
            query.Request(url, method, merged, response, onLine);
        }

        private static string Pick(string requestValue, string clientValue)
        {
            return requestValue.IsNullOrBlank() ? clientValue : requestValue;
        }
    }
}
