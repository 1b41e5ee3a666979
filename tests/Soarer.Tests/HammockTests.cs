/*
 * Checks the Hammock REST client against the shared TestServer. Each request test sets the
 * server's answer with Reset, makes its requests, then inspects the recorded URL, query, form,
 * headers and body and rechecks the OAuth signature with VerifyOAuth. The last two tests call the
 * JSON deserializer and the validation attributes directly, with no request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Hammock;
using Hammock.Attributes.Validation;
using Hammock.Authentication.Basic;
using Hammock.Authentication.OAuth;
using Hammock.Validation;
using Hammock.Web;
using Xunit;

namespace Soarer.Tests
{
    public class HammockTests
    {
        /// <summary>
        /// Target type of the deserializer test; its Pascal-case properties must match the
        /// snake_case keys id, screen_name and created_at.
        /// </summary>
        public class Item
        {
            public long Id { get; set; }
            public string ScreenName { get; set; }
            public DateTime CreatedAt { get; set; }
        }

        /// <summary>
        /// Fixed credentials that sign through the Authorization header with HMAC-SHA1. Later,
        /// VerifyOAuth is given the consumer secret cs and the token secret ts to recompute the
        /// signature.
        /// </summary>
        static OAuthCredentials Signed()
        {
            return new OAuthCredentials
            {
                Type = OAuthType.ProtectedResource,
                SignatureMethod = OAuthSignatureMethod.HmacSha1,
                ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                ConsumerKey = "ck",
                ConsumerSecret = "cs",
                Token = "tk",
                TokenSecret = "ts",
            };
        }

        [Fact]
        public void SignedGetWithQueryPassesServerCheck()
        {
            TestServer.Reset(r => new TestServer.Response { Body = "[1,2]" });
            var request = new RestRequest { Credentials = Signed() };
            request.AddParameter("q", "a b!*");
            // The path already carries a query, so the added q parameter must follow it after an
            // ampersand, as the StartsWith check below expects.
            var client = new RestClient { Authority = "https://api.twitter.com/", VersionPath = "1.1", Path = "friends/following/list.json?screen_name=x_y", Method = WebMethod.Get };

            var response = client.Request<long>(request);

            Assert.Equal("[1,2]", response.Content);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            var seen = TestServer.Requests.Single();
            Assert.Equal("GET", seen.Method);
            Assert.StartsWith("https://api.twitter.com/1.1/friends/following/list.json?screen_name=x_y&", seen.Url);
            // The space and the reserved characters survive encoding and decoding: the server
            // reads back exactly a b!*.
            Assert.Equal("a b!*", seen.Query["q"]);
            Assert.Equal("tk", TestServer.OAuthParameters(seen)["oauth_token"]);
            Assert.True(TestServer.VerifyOAuth(seen, "cs", "ts"));
            Assert.False(TestServer.VerifyOAuth(seen, "cs", "wrong"));
        }

        [Fact]
        public void MultipartPostSendsFilesAndSignsNoBody()
        {
            TestServer.Reset(r => new TestServer.Response { Body = "{\"media_id\":7}" });
            var path = Path.GetTempFileName();
            // Four bytes including 0 and 255 show that the file reaches the body unaltered, not as
            // text.
            File.WriteAllBytes(path, new byte[] { 0, 1, 2, 255 });
            var request = new RestRequest { Credentials = Signed() };
            request.AddParameter("status", "hi");
            request.AddFile("media[]", "a.png", path);
            request.AddFile("media[]", "b.png", path);
            var client = new RestClient { Authority = "https://upload.twitter.com/", VersionPath = "1.1", Path = "media/upload.json", Method = WebMethod.Post };

            var response = client.Request<long>(request);
            File.Delete(path);

            Assert.Equal("{\"media_id\":7}", response.Content);
            var seen = TestServer.Requests.Single();
            Assert.StartsWith("multipart/form-data; boundary=", seen.Headers["Content-Type"]);
            var body = Encoding.GetEncoding("ISO-8859-1").GetString(seen.Body);
            Assert.Contains("name=\"status\"\r\n\r\nhi\r\n", body);
            Assert.Contains("name=\"media[]\"; filename=\"a.png\"", body);
            Assert.Contains("name=\"media[]\"; filename=\"b.png\"", body);
            Assert.Contains("\r\n\r\n\u0000\u0001\u0002\u00ff\r\n", body);
            // The signature still checks out, although status and both files travel in the
            // multipart body.
            Assert.True(TestServer.VerifyOAuth(seen, "cs", "ts"));
        }

        [Fact]
        public void XAuthExchangeSendsSignedClientParameters()
        {
            TestServer.Reset(r => new TestServer.Response { Body = "oauth_token=t&oauth_token_secret=s" });
            // xAuth trades a username and password for a token, so no token or token secret exists
            // yet, and the signature is checked with an empty token secret.
            var request = new RestRequest
            {
                Credentials = new OAuthCredentials { Type = OAuthType.ClientAuthentication, ConsumerKey = "ck", ConsumerSecret = "cs", ClientUsername = "me", ClientPassword = "p@ss word" },
            };
            // Authority has no trailing slash and there is no VersionPath; the client still joins
            // them into the exact URL asserted below.
            var client = new RestClient { Authority = "https://api.twitter.com", Path = "oauth/access_token", Method = WebMethod.Post };

            var response = client.Request<string>(request);

            Assert.Equal("oauth_token=t&oauth_token_secret=s", response.Content);
            var seen = TestServer.Requests.Single();
            Assert.Equal("https://api.twitter.com/oauth/access_token", seen.Url);
            Assert.Equal("me", seen.Form["x_auth_username"]);
            Assert.Equal("p@ss word", seen.Form["x_auth_password"]);
            Assert.Equal("client_auth", seen.Form["x_auth_mode"]);
            Assert.False(TestServer.OAuthParameters(seen).ContainsKey("oauth_token"));
            Assert.True(TestServer.VerifyOAuth(seen, "cs", ""));
        }

        [Fact]
        public void BasicAuthSendsCredentialsOnlyWhenBothAreSet()
        {
            TestServer.Reset(r => new TestServer.Response());
            var client = new RestClient { Authority = "https://api.twitter.com/", Path = "x.json" };

            client.Request<string>(new RestRequest { Credentials = new BasicAuthCredentials { Username = "user", Password = "pass" } });
            // A password of one space counts as unset, so this second request must carry no
            // Authorization header.
            client.Request<string>(new RestRequest { Credentials = new BasicAuthCredentials { Username = "user", Password = " " } });

            var seen = TestServer.Requests;
            Assert.Equal("Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("user:pass")), seen[0].Headers["Authorization"]);
            Assert.Null(seen[1].Headers["Authorization"]);
        }

        [Fact]
        public void ErrorAnswerBodyReachesContent()
        {
            const string error = "{\"errors\":[{\"code\":89,\"message\":\"Invalid or expired token.\"}]}";
            TestServer.Reset(r => new TestServer.Response { Status = 401, Body = error });
            var client = new RestClient { Authority = "https://api.twitter.com/", VersionPath = "1.1", Path = "friendships/no_retweets/ids.json" };

            // A 401 answer does not throw. Status and raw body are returned, the error JSON does
            // not fit IEnumerable<long> so ContentEntity stays null, and no InnerException is set.
            var response = client.Request<IEnumerable<long>>(new RestRequest { Credentials = Signed() });

            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Equal(error, response.Content);
            Assert.Null(response.ContentEntity);
            Assert.Null(response.InnerException);
        }

        [Fact]
        public void DeserializeJsonReadsSnakeCaseDatesAndNullsAndGivesDefaultOnOtherShape()
        {
            var serializer = new JsonSerializer();

            // Keys map to properties by snake_case. A null for a long gives 0, and the date in the
            // service's format with its +0000 offset reads as 13:08:45 with Kind Utc.
            var item = serializer.DeserializeJson<Item>("{\"id\":null,\"screen_name\":\"a\",\"created_at\":\"Wed Aug 27 13:08:45 +0000 2008\"}");

            Assert.Equal(0, item.Id);
            Assert.Equal("a", item.ScreenName);
            Assert.Equal(new DateTime(2008, 8, 27, 13, 8, 45, DateTimeKind.Utc), item.CreatedAt);
            Assert.Equal(DateTimeKind.Utc, item.CreatedAt.Kind);
            // A JSON object where a list is expected, or text that is not JSON, gives null rather
            // than an exception.
            Assert.Null(serializer.DeserializeJson<IEnumerable<Item>>("{\"errors\":[{\"code\":34}]}"));
            Assert.Null(serializer.DeserializeJson<Item>("not json"));
        }

        [Fact]
        public void ValidationAttributesTransformValues()
        {
            var property = typeof(Item).GetProperty("ScreenName");
            var date = new DateTime(2008, 8, 27, 13, 8, 45);

            // Required throws on null with the property's name in the message; otherwise it turns
            // the value into its string, so 5 gives "5".
            var ex = Assert.Throws<ValidationException>(() => new RequiredAttribute().TransformValue(property, null));
            Assert.Contains("ScreenName", ex.Message);
            Assert.Equal("5", new RequiredAttribute().TransformValue(property, 5));
            Assert.Equal("1", new BooleanToIntegerAttribute().TransformValue(property, true));
            // Strings are parsed as booleans too, so "False" gives 0, while a value that is
            // neither passes through unchanged.
            Assert.Equal("0", new BooleanToIntegerAttribute().TransformValue(property, "False"));
            Assert.Equal("maybe", new BooleanToIntegerAttribute().TransformValue(property, "maybe"));
            Assert.Equal("2008-08-27", new DateTimeFormatAttribute("yyyy-MM-dd").TransformValue(property, date));
            Assert.Equal("soon", new DateTimeFormatAttribute("yyyy-MM-dd").TransformValue(property, "soon"));
            // A blank format string is ignored and the date's default ToString is used; a non-date
            // value such as "soon" passes through.
            Assert.Equal(date.ToString(), new DateTimeFormatAttribute(" ").TransformValue(property, date));
        }
    }
}
