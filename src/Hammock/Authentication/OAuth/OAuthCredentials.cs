using System;
using Hammock.Web;

namespace Hammock.Authentication.OAuth
{
    /// <summary>
    /// OAuth 1.0a credentials. ProtectedResource signs with the access Token and TokenSecret;
    /// ClientAuthentication (xAuth) also sends ClientUsername and ClientPassword as signed
    /// x_auth_* parameters to exchange them for an access token.
    /// </summary>
    [Serializable]
    public class OAuthCredentials : IWebCredentials
    {
        public virtual OAuthType Type { get; set; }
        public virtual OAuthSignatureMethod SignatureMethod { get; set; }
        public virtual OAuthParameterHandling ParameterHandling { get; set; }
        public virtual string ConsumerKey { get; set; }
        public virtual string ConsumerSecret { get; set; }
        public virtual string Token { get; set; }
        public virtual string TokenSecret { get; set; }
        public virtual string ClientUsername { get; set; }
        public virtual string ClientPassword { get; set; }

        public WebQuery GetQueryFor(string url, RestBase request, IWebQueryInfo info, WebMethod method, bool enableTrace)
        {
            return GetQueryFor(url, request.Parameters, info, method, enableTrace);
        }

        /// <summary>
        /// The query signs the url, method and parameters it is sent with, so they are not kept here.
        /// </summary>
        public WebQuery GetQueryFor(string url, WebParameterCollection parameters, IWebQueryInfo info, WebMethod method, bool enableTrace)
        {
            var query = new OAuthWebQuery(info, this, enableTrace);
            if (Type == OAuthType.ClientAuthentication)
            {
                query.Parameters.Add("x_auth_username", ClientUsername);
                query.Parameters.Add("x_auth_password", ClientPassword);
                query.Parameters.Add("x_auth_mode", "client_auth");
            }
            return query;
        }
    }
}
