/*
 * Sends one request. The request's parameters and those the credentials added go into the url for
 * GET or into the body for POST. The subclass then supplies an Authorization header over the final
 * url, and the answer is read into the response. HTTP error answers are read like any other
 * answer, while network and I/O failures land in InnerException and leave Content empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Hammock.Extensions;

namespace Hammock.Web
{
    /// <summary>
    /// Sends one request through WebRequest.Create and fills a response. Subclasses add the
    /// Authorization header; Parameters holds what the credentials add to the request's own.
    /// </summary>
    public abstract class WebQuery
    {
        /// <summary>
        /// Filled by the credentials before Request, for example with the x_auth parameters; these
        /// follow the request's own.
        /// </summary>
        private readonly WebParameterCollection _parameters = new WebParameterCollection();

        /// <summary>
        /// The credentials hand on an info and a trace flag; no caller sets either, so neither is kept.
        /// </summary>
        protected WebQuery(IWebQueryInfo info, bool enableTrace)
        {
        }

        public WebParameterCollection Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// The Authorization header, or null for none. The parameters are those of a GET's query
        /// in the url, plus the form parameters of a POST that is not multipart.
        /// </summary>
        protected abstract string GetAuthorizationHeader(string url, WebMethod method, WebParameterCollection formParameters);

        public void Request(string url, WebMethod method, RestBase request, RestResponseBase response, Action<string> onLine)
        {
            var parameters = new WebParameterCollection();
            parameters.AddRange(request.Parameters);
            parameters.AddRange(Parameters);
            // For a GET the parameters join the url and the set is cleared, so the signer sees
            // them only in the url's query and does not count them twice. For example, "a?x=1"
            // with y=2 becomes "a?x=1&y=2".
            var hasBody = method == WebMethod.Post;
            if (!hasBody && parameters.Count > 0)
            {
                url += (url.Contains("?") ? "&" : "?") + FormEncode(parameters);
                parameters.Clear();
            }
            var verb = method.ToString().ToUpperInvariant();

            try
            {
                var web = WebRequest.Create(url);
                web.Method = verb;
                // Only an HTTP request has a service point to widen; other kinds are sent without
                // it.
                var http = web as HttpWebRequest;
                if (onLine != null && http != null)
                {
                    // A stream holds its connection while it runs, so each one gets its own.
                    http.ServicePoint.ConnectionLimit = int.MaxValue;
                }
                // Multipart form fields are not signed, so an empty set goes to the signer.
                var signed = request.Files.Count > 0 ? new WebParameterCollection() : parameters;
                var authorization = GetAuthorizationHeader(url, method, signed);
                if (authorization != null)
                {
                    web.Headers[HttpRequestHeader.Authorization] = authorization;
                }
                // The body is written before the answer is requested, which WebRequest needs.
                if (hasBody)
                {
                    WriteBody(web, parameters, request.Files);
                }
                using (var answer = GetResponse(web))
                {
                    ReadResponse(answer, response, onLine);
                }
            }
            catch (Exception ex) when (ex is WebException || ex is IOException)
            {
                // Reached for a WebException or an IOException, including file errors while
                // reading uploads; any other exception goes on to the caller.
                response.InnerException = ex;
            }
        }

        /// <summary>
        /// An HTTP error status throws a WebException that carries the answer, and that answer is
        /// returned so its status and body are still read. When there is no answer, as with a
        /// failed connection, the exception goes on to Request.
        /// </summary>
        private static WebResponse GetResponse(WebRequest web)
        {
            try
            {
                return web.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                return ex.Response;
            }
        }

        private static void ReadResponse(WebResponse answer, RestResponseBase response, Action<string> onLine)
        {
            // A non-HTTP answer leaves StatusCode at zero, so it is treated as a success.
            var http = answer as HttpWebResponse;
            if (http != null)
            {
                response.StatusCode = http.StatusCode;
                response.StatusDescription = http.StatusDescription;
            }
            using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
            {
                // An error answer is read whole into Content, even for a stream, so its text is
                // kept.
                if (onLine == null || (int)response.StatusCode >= 400)
                {
                    response.Content = reader.ReadToEnd();
                    return;
                }
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Empty lines are skipped, and Content stays empty for a stream.
                    if (line.Length > 0)
                    {
                        onLine(line);
                    }
                }
            }
        }

        private static void WriteBody(WebRequest web, WebParameterCollection parameters, List<HttpPostFile> files)
        {
            byte[] body;
            // Without files the body is the form-encoded parameters. With files it is multipart,
            // with the fields first and each file read whole into memory.
            if (files.Count == 0)
            {
                web.ContentType = "application/x-www-form-urlencoded";
                body = Encoding.UTF8.GetBytes(FormEncode(parameters));
            }
            else
            {
                var boundary = "----Hammock" + Guid.NewGuid().ToString("N");
                web.ContentType = "multipart/form-data; boundary=" + boundary;
                var stream = new MemoryStream();
                Action<string> write = text =>
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    stream.Write(bytes, 0, bytes.Length);
                };
                foreach (var parameter in parameters)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + parameter.Key + "\"\r\n\r\n" + parameter.Value + "\r\n");
                }
                foreach (var file in files)
                {
                    write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Name + "\"; filename=\"" + file.FileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                    var content = File.ReadAllBytes(file.FilePath);
                    stream.Write(content, 0, content.Length);
                    write("\r\n");
                }
                write("--" + boundary + "--\r\n");
                body = stream.ToArray();
            }
            // The length is set before the request stream is opened, so the exact body size is
            // sent.
            web.ContentLength = body.Length;
            using (var requestStream = web.GetRequestStream())
            {
                requestStream.Write(body, 0, body.Length);
            }
        }

        private static string FormEncode(WebParameterCollection parameters)
        {
            // Name "a b" and value "x&y" give "a%20b=x%26y"; a space becomes %20, not +.
            return string.Join("&", parameters.Select(p => p.Key.UrlEncode() + "=" + p.Value.UrlEncode()));
        }
    }
}
