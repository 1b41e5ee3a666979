// TestServer: the local stand-in for the service's https hosts, shared by all tests.
// On first use it starts an HttpListener on a free 127.0.0.1 port and registers WebRequest prefixes
// for https://api.twitter.com/, https://upload.twitter.com/ and https://userstream.twitter.com/
// that send each request to http://127.0.0.1:PORT/HOST/PATH?QUERY instead. It records every request
// (with its original https URL) and answers with what the test's Handler returns: a status and a
// body, or a status and Lines written one by one on a kept-open (chunked) answer.
// VerifyOAuth recomputes an OAuth 1.0a HMAC-SHA1 signature from the consumer and token secrets.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Soarer.Tests
{
    public static class TestServer
    {
        public class Request
        {
            public string Method;
            public string Url;              // the original https URL, with its query
            public NameValueCollection Query;
            public NameValueCollection Headers;
            public byte[] Body;
            public NameValueCollection Form; // parsed when the body is application/x-www-form-urlencoded
            public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
        }

        public class Response
        {
            public int Status = 200;
            public string Body = "";
            public IEnumerable<string> Lines; // when set, each line is sent and flushed on its own
        }

        private static readonly List<Request> _requests = new List<Request>();
        private static HttpListener _listener;
        private static int _port;

        public static Func<Request, Response> Handler;

        public static List<Request> Requests
        {
            get { lock (_requests) { return _requests.ToList(); } }
        }

        /// <summary>Starts the server if needed, forgets recorded requests and sets the handler.</summary>
        public static void Reset(Func<Request, Response> handler)
        {
            Start();
            lock (_requests) { _requests.Clear(); }
            Handler = handler;
        }

        private class Redirect : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + _port + "/" + uri.Host + uri.PathAndQuery);
                request.Proxy = null;
                return request;
            }
        }

        private static void Start()
        {
            lock (_requests)
            {
                if (_listener != null)
                {
                    return;
                }
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                _port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _listener = new HttpListener();
                _listener.Prefixes.Add("http://127.0.0.1:" + _port + "/");
                _listener.Start();
                foreach (var host in new[] { "api", "upload", "userstream" })
                {
                    WebRequest.RegisterPrefix("https://" + host + ".twitter.com/", new Redirect());
                }
                new Thread(() =>
                {
                    while (true)
                    {
                        var context = _listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Serve(context));
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private static void Serve(HttpListenerContext context)
        {
            var raw = context.Request.RawUrl.TrimStart('/');
            var queryStart = raw.IndexOf('?');
            var body = new MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var request = new Request
            {
                Method = context.Request.HttpMethod,
                Url = "https://" + raw,
                Query = ToCollection(Parse(queryStart < 0 ? "" : raw.Substring(queryStart + 1))),
                Headers = context.Request.Headers,
                Body = body.ToArray(),
            };
            var isForm = (context.Request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded");
            request.Form = ToCollection(isForm ? Parse(request.BodyText) : new List<KeyValuePair<string, string>>());
            lock (_requests) { _requests.Add(request); }

            var response = (Handler ?? (r => new Response()))(request);
            var answer = context.Response;
            answer.StatusCode = response.Status;
            try
            {
                if (response.Lines != null)
                {
                    answer.SendChunked = true;
                    foreach (var line in response.Lines)
                    {
                        var bytes = Encoding.UTF8.GetBytes(line + "\r\n");
                        answer.OutputStream.Write(bytes, 0, bytes.Length);
                        answer.OutputStream.Flush();
                    }
                }
                else
                {
                    var bytes = Encoding.UTF8.GetBytes(response.Body ?? "");
                    answer.ContentLength64 = bytes.Length;
                    answer.OutputStream.Write(bytes, 0, bytes.Length);
                }
                answer.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private static List<KeyValuePair<string, string>> Parse(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(pair =>
            {
                var parts = pair.Split(new[] { '=' }, 2);
                return new KeyValuePair<string, string>(Decode(parts[0]), parts.Length > 1 ? Decode(parts[1]) : "");
            }).ToList();
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static NameValueCollection ToCollection(List<KeyValuePair<string, string>> pairs)
        {
            var collection = new NameValueCollection();
            foreach (var pair in pairs)
            {
                collection.Add(pair.Key, pair.Value);
            }
            return collection;
        }

        private static string Encode(string text)
        {
            return string.Concat(Encoding.UTF8.GetBytes(text ?? "").Select(b =>
                (b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || "-._~".IndexOf((char)b) >= 0
                    ? ((char)b).ToString() : "%" + b.ToString("X2")));
        }

        /// <summary>The parameters of the request's "Authorization: OAuth ..." header, decoded.</summary>
        public static Dictionary<string, string> OAuthParameters(Request request)
        {
            var header = request.Headers["Authorization"] ?? "";
            return Regex.Matches(header, "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => Uri.UnescapeDataString(m.Groups[2].Value));
        }

        /// <summary>
        /// True when the OAuth 1.0a HMAC-SHA1 signature matches the one recomputed from the method,
        /// the URL, the oauth, query and (url-encoded) form parameters, and the two secrets.
        /// </summary>
        public static bool VerifyOAuth(Request request, string consumerSecret, string tokenSecret)
        {
            var oauth = OAuthParameters(request);
            string signature;
            if (!oauth.TryGetValue("oauth_signature", out signature) || oauth["oauth_signature_method"] != "HMAC-SHA1")
            {
                return false;
            }
            var pairs = oauth.Where(p => p.Key != "oauth_signature").ToList();
            foreach (var collection in new[] { request.Query, request.Form })
            {
                foreach (string key in collection)
                {
                    pairs.AddRange(collection.GetValues(key).Select(v => new KeyValuePair<string, string>(key, v)));
                }
            }
            var normalized = string.Join("&", pairs.Select(p => new[] { Encode(p.Key), Encode(p.Value) })
                .OrderBy(p => p[0], StringComparer.Ordinal).ThenBy(p => p[1], StringComparer.Ordinal).Select(p => p[0] + "=" + p[1]));
            var baseString = request.Method + "&" + Encode(request.Url.Split('?')[0]) + "&" + Encode(normalized);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret))))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(baseString))) == signature;
            }
        }
    }
}
