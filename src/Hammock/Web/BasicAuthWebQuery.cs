/*
 * Builds an HTTP Basic Authorization header from a user name and password held by the query.
 */
using System;
using System.Text;

namespace Hammock.Web
{
    /// <summary>
    /// Sends HTTP Basic credentials when a user name is given, and no Authorization header otherwise.
    /// </summary>
    public class BasicAuthWebQuery : WebQuery
    {
        private readonly string _username;
        private readonly string _password;

        /// <summary>
        /// Leaves the user name null, so GetAuthorizationHeader returns null; RestClient uses this
        /// when no credentials are set.
        /// </summary>
        public BasicAuthWebQuery(IWebQueryInfo info, bool enableTrace) : base(info, enableTrace)
        {
        }

        public BasicAuthWebQuery(IWebQueryInfo info, string username, string password, bool enableTrace) : base(info, enableTrace)
        {
            _username = username;
            _password = password;
        }

        protected override string GetAuthorizationHeader(string url, WebMethod method, WebParameterCollection formParameters)
        {
            if (_username == null)
            {
                return null;
            }
            // User "u" and password "p" give "Basic dTpw"; a null password joins as empty, giving
            // "u:".
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password));
        }
    }
}
