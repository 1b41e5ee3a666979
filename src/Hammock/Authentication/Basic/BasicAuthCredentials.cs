/*
 * Holds a username and password and builds a BasicAuthWebQuery for each request. Both GetQueryFor
 * overloads ignore the URL, request or parameters, and method, and differ only in their
 * signatures.
 */
using System;
using Hammock.Extensions;
using Hammock.Web;

namespace Hammock.Authentication.Basic
{
    [Serializable]
    public class BasicAuthCredentials : IWebCredentials
    {
        public virtual string Username { get; set; }
        public virtual string Password { get; set; }

        public WebQuery GetQueryFor(string url, RestBase request, IWebQueryInfo info, WebMethod method, bool enableTrace)
        {
            return GetQueryForImpl(info, enableTrace);
        }

        public WebQuery GetQueryFor(string url, WebParameterCollection parameters, IWebQueryInfo info, WebMethod method, bool enableTrace)
        {
            return GetQueryForImpl(info, enableTrace);
        }

        /// <summary>
        /// Credentials go to the query only when HasAuth is true; otherwise the query is built from
        /// the info and trace flag alone.
        /// </summary>
        private WebQuery GetQueryForImpl(IWebQueryInfo info, bool enableTrace)
        {
            if (!HasAuth)
            {
                return new BasicAuthWebQuery(info, enableTrace);
            }

            return new BasicAuthWebQuery(info, Username, Password, enableTrace);
        }

        public virtual bool HasAuth
        {
            get
            {
                // Both values must be non-blank. For example, a username with an empty password
                // counts as no auth, so the query is built without either value.
                return !Username.IsNullOrBlank() && !Password.IsNullOrBlank();
            }
        }
    }
}
