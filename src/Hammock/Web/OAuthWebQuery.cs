/*
 * Builds the OAuth Authorization header on each send, with a fresh nonce and timestamp and, unless
 * the method is PLAINTEXT, an HMAC-SHA1 signature over the base string. Parameters the credentials
 * add, such as the x_auth ones, reach it through the url or the form parameters, so they are
 * signed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Hammock.Authentication.OAuth;
using Hammock.Extensions;

namespace Hammock.Web
{
    /// <summary>
    /// Signs a request with OAuth 1.0a in the Authorization header. The signature base string holds
    /// the method, the url without its query, and the sorted oauth, query and form parameters.
    /// </summary>
    public class OAuthWebQuery : WebQuery
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly OAuthCredentials _credentials;

        public OAuthWebQuery(IWebQueryInfo info, OAuthCredentials credentials, bool enableTrace) : base(info, enableTrace)
        {
            _credentials = credentials;
        }

        protected override string GetAuthorizationHeader(string url, WebMethod method, WebParameterCollection formParameters)
        {
            var plainText = _credentials.SignatureMethod == OAuthSignatureMethod.PlainText;
            var oauth = new WebParameterCollection
            {
                { "oauth_consumer_key", _credentials.ConsumerKey },
                { "oauth_nonce", Guid.NewGuid().ToString("N") },
                { "oauth_signature_method", plainText ? "PLAINTEXT" : "HMAC-SHA1" },
                { "oauth_timestamp", ((long)(DateTime.UtcNow - _epoch).TotalSeconds).ToString() },
                { "oauth_version", "1.0" },
            };
            // A blank Token leaves oauth_token out of both the header and the signature.
            if (!_credentials.Token.IsNullOrBlank())
            {
                oauth.Add("oauth_token", _credentials.Token);
            }

            // Both secrets are percent-encoded and a null one encodes as empty, so with no
            // TokenSecret the key ends in "&". PLAINTEXT sends this key itself as the signature.
            var key = _credentials.ConsumerSecret.UrlEncode() + "&" + _credentials.TokenSecret.UrlEncode();
            var signature = key;
            if (!plainText)
            {
                var all = new List<KeyValuePair<string, string>>(oauth);
                all.AddRange(formParameters);
                // For a GET the parameters were moved into the url, and for multipart the form set
                // is empty, so the url's query is parsed here to sign them. A name without "="
                // gets an empty value.
                var queryStart = url.IndexOf('?');
                if (queryStart >= 0)
                {
                    foreach (var pair in url.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var equals = pair.IndexOf('=');
                        var name = equals < 0 ? pair : pair.Substring(0, equals);
                        var value = equals < 0 ? "" : pair.Substring(equals + 1);
                        all.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(name), Uri.UnescapeDataString(value)));
                    }
                }
                // Pairs are sorted by encoded name, then by value, ordinally: b=2, a=1, a=0 gives
                // a=0&a=1&b=2.
                var normalized = string.Join("&", all
                    .Select(p => new KeyValuePair<string, string>(p.Key.UrlEncode(), p.Value.UrlEncode()))
                    .OrderBy(p => p.Key, StringComparer.Ordinal)
                    .ThenBy(p => p.Value, StringComparer.Ordinal)
                    .Select(p => p.Key + "=" + p.Value));
                var uri = new Uri(url);
                // Drops the query and any default port, such as 443 on https.
                var baseUrl = uri.Scheme + "://" + uri.Host + (uri.IsDefaultPort ? "" : ":" + uri.Port) + uri.AbsolutePath;
                // The normalized string is encoded again, so its & and = become %26 and %3D.
                var baseString = method.ToString().ToUpperInvariant() + "&" + baseUrl.UrlEncode() + "&" + normalized.UrlEncode();
                using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
                {
                    signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString)));
                }
            }
            // The signature is added after signing, so it is not part of what it signs. The header
            // values are percent-encoded, which turns the base64 "+", "/" and "=" into %2B, %2F
            // and %3D.
            oauth.Add("oauth_signature", signature);
            return "OAuth " + string.Join(", ", oauth.Select(p => p.Key + "=\"" + p.Value.UrlEncode() + "\""));
        }
    }
}
