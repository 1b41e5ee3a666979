/*
 * Builds OAuth-signed REST requests, sends them with Hammock's RestClient and turns each answer
 * into a model, or into a TwitterError when it fails. Each public call goes through NewRequest to
 * build the request, then Send to run it and read the answer. WithCallback or Begin wrap that work
 * in a worker task. The token fields set by AuthenticateWith are read each time NewRequest runs.
 * For the callback and Begin forms, that happens inside the worker task, not when the public
 * method is called. The user stream reads a line at a time through ReadArtifact, and the
 * _streaming flag keeps a single stream per instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Hammock;
using Hammock.Authentication.OAuth;
using Hammock.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = Hammock.JsonSerializer;

namespace TweetSharp
{
    /// <summary>
    /// Client of the service's REST API (version 1.1) and user stream. Requests are signed with
    /// OAuth 1.0a (HMAC-SHA1) by the consumer key and the token given to AuthenticateWith.
    /// A method comes in the forms the program calls: X(options, action), whose action runs once
    /// on a worker thread with response.Error set on failure; BeginX(options), whose AsyncState
    /// holds the finished RestResponse when its wait handle is set (ErrorContentEntity a
    /// TwitterError on failure); and X(options), which returns null on failure.
    /// </summary>
    public class TwitterService
    {
        /// <summary>
        /// One serializer is shared by every instance. Its DeserializeJson serves as Send's read
        /// step, and ReadError and ReadArtifact use it too.
        /// </summary>
        private static readonly JsonSerializer _serializer = new JsonSerializer();
        private readonly string _consumerKey;
        private readonly string _consumerSecret;
        /// <summary>
        /// Read by NewRequest when each request is built, so a call to AuthenticateWith changes
        /// only requests built after it.
        /// </summary>
        private string _token;
        private string _tokenSecret;
        /// <summary>
        /// 1 while a user stream is open and 0 otherwise; it is changed only with
        /// Interlocked.Exchange.
        /// </summary>
        private int _streaming;

        public TwitterService(string consumerKey, string consumerSecret)
        {
            _consumerKey = consumerKey;
            _consumerSecret = consumerSecret;
        }

        public void AuthenticateWith(string token, string tokenSecret)
        {
            _token = token;
            _tokenSecret = tokenSecret;
        }

        #region Users

        public void GetUserProfileFor(GetUserProfileForOptions options, Action<TwitterUser, TwitterResponse> action)
        {
            WithCallback(action, () => GetUserProfileForResponse(options));
        }

        public IAsyncResult BeginGetUserProfileFor(GetUserProfileForOptions options)
        {
            return Begin(() => GetUserProfileForResponse(options));
        }

        private RestResponse<TwitterUser> GetUserProfileForResponse(GetUserProfileForOptions options)
        {
            // Both identifiers are passed, and NewRequest leaves out whichever is null, so the
            // caller normally sets just one.
            return Call<TwitterUser>(WebMethod.Get, "users/show.json", "user_id", options.UserId, "screen_name", options.ScreenName);
        }

        public IAsyncResult BeginFollowUser(FollowUserOptions options)
        {
            return Begin(() => Call<TwitterUser>(WebMethod.Post, "friendships/create.json", "user_id", options.UserId));
        }

        public IAsyncResult BeginUnfollowUser(UnfollowUserOptions options)
        {
            return Begin(() => Call<TwitterUser>(WebMethod.Post, "friendships/destroy.json", "user_id", options.UserId));
        }

        public TwitterFriendship GetFriendshipInfo(GetFriendshipInfoOptions options)
        {
            // Only ContentEntity is returned, so a failure gives null and the TwitterError in the
            // response is not passed back.
            return Call<TwitterFriendship>(WebMethod.Get, "friendships/show.json", "source_screen_name", options.SourceScreenName, "target_screen_name", options.TargetScreenName).ContentEntity;
        }

        public void UpdateFriendship(UpdateFriendshipOptions options, Action<TwitterFriendship, TwitterResponse> action)
        {
            // Retweets is sent as "true" or "false" because NewRequest lowercases bools; if it is
            // null, the parameter is left out.
            WithCallback(action, () => Call<TwitterFriendship>(WebMethod.Post, "friendships/update.json", "user_id", options.UserId, "retweets", options.Retweets));
        }

        public void BlockUser(BlockUserOptions options, Action<TwitterUser, TwitterResponse> action)
        {
            WithCallback(action, () => BlockUserResponse(options));
        }

        public IAsyncResult BeginBlockUser(BlockUserOptions options)
        {
            return Begin(() => BlockUserResponse(options));
        }

        private RestResponse<TwitterUser> BlockUserResponse(BlockUserOptions options)
        {
            return Call<TwitterUser>(WebMethod.Post, "blocks/create.json", "user_id", options.UserId);
        }

        public void UnblockUser(UnblockUserOptions options, Action<TwitterUser, TwitterResponse> action)
        {
            WithCallback(action, () => UnblockUserResponse(options));
        }

        public IAsyncResult BeginUnblockUser(UnblockUserOptions options)
        {
            return Begin(() => UnblockUserResponse(options));
        }

        private RestResponse<TwitterUser> UnblockUserResponse(UnblockUserOptions options)
        {
            return Call<TwitterUser>(WebMethod.Post, "blocks/destroy.json", "user_id", options.UserId);
        }

        public void ReportSpam(ReportSpamOptions options, Action<TwitterUser, TwitterResponse> action)
        {
            WithCallback(action, () => ReportSpamResponse(options));
        }

        public IAsyncResult BeginReportSpam(ReportSpamOptions options)
        {
            return Begin(() => ReportSpamResponse(options));
        }

        private RestResponse<TwitterUser> ReportSpamResponse(ReportSpamOptions options)
        {
            return Call<TwitterUser>(WebMethod.Post, "users/report_spam.json", "user_id", options.UserId);
        }

        /// <summary>
        /// One page of the blocked ids. The last page has NextCursor 0, and asking with cursor 0
        /// gives null without a request, so a loop that goes on while NextCursor is not null keeps
        /// every page and then ends.
        /// </summary>
        public TwitterCursorList<long> ListBlockedUserIds(ListBlockedUserIdsOptions options)
        {
            if (options.Cursor == 0)
            {
                return null;
            }
            return Send(NewRequest(WebMethod.Get, "blocks/ids.json", "cursor", options.Cursor), content =>
            {
                // If the content does not read as an object, page is null, the read step returns
                // null, and Send then sets ErrorContentEntity.
                var page = _serializer.DeserializeJson<JObject>(content);
                // A missing next_cursor casts to null, and a loop that runs while NextCursor is
                // not null stops there. A next_cursor of 0 gives NextCursor 0, so the next call
                // returns null without sending a request.
                return page == null ? null : new TwitterCursorList<long>(page["ids"].ToObject<long[]>())
                {
                    NextCursor = (long?)page["next_cursor"],
                    PreviousCursor = (long?)page["previous_cursor"]
                };
            }).ContentEntity;
        }

        #endregion

        #region Tweets

        public void ListTweetsOnHomeTimeline(ListTweetsOnHomeTimelineOptions options, Action<IEnumerable<TwitterStatus>, TwitterResponse> action)
        {
            // IncludeEntities goes out lowercased, and a null MaxId is left out, which asks for
            // the newest page.
            WithCallback(action, () => Call<IEnumerable<TwitterStatus>>(WebMethod.Get, "statuses/home_timeline.json", "count", options.Count, "max_id", options.MaxId, "include_entities", options.IncludeEntities));
        }

        public void Retweet(RetweetOptions options, Action<TwitterStatus, TwitterResponse> action)
        {
            // The id is part of the path here, while the favorite calls send it as a parameter.
            WithCallback(action, () => Call<TwitterStatus>(WebMethod.Post, "statuses/retweet/" + options.Id + ".json"));
        }

        public void DeleteTweet(DeleteTweetOptions options, Action<TwitterStatus, TwitterResponse> action)
        {
            WithCallback(action, () => Call<TwitterStatus>(WebMethod.Post, "statuses/destroy/" + options.Id + ".json"));
        }

        public void FavoriteTweet(FavoriteTweetOptions options, Action<TwitterStatus, TwitterResponse> action)
        {
            WithCallback(action, () => Call<TwitterStatus>(WebMethod.Post, "favorites/create.json", "id", options.Id));
        }

        public void UnfavoriteTweet(UnfavoriteTweetOptions options, Action<TwitterStatus, TwitterResponse> action)
        {
            WithCallback(action, () => Call<TwitterStatus>(WebMethod.Post, "favorites/destroy.json", "id", options.Id));
        }

        public IAsyncResult BeginSendTweet(SendTweetOptions options)
        {
            // This runs on the caller's thread before the task starts. Ids 11 and 12 become
            // "11,12", and null MediaIds leaves media_ids out of the request.
            var mediaIds = options.MediaIds == null ? null : string.Join(",", options.MediaIds);
            return Begin(() => Call<TwitterStatus>(WebMethod.Post, "statuses/update.json", "status", options.Status, "in_reply_to_status_id", options.InReplyToStatusId, "media_ids", mediaIds));
        }

        /// <summary>
        /// Sends the tweet and its images as multipart/form-data, one media[] part per image.
        /// </summary>
        public IAsyncResult BeginSendTweetWithMedia(SendTweetWithMediaOptions options)
        {
            return Begin(() =>
            {
                // Built inside the worker, like the other Begin forms, so the token in use is the
                // one present when the task runs.
                var request = NewRequest(WebMethod.Post, "statuses/update_with_media.json", "status", options.Status, "in_reply_to_status_id", options.InReplyToStatusId);
                // The request reads each file part from disk, so the images are written out first.
                var files = new List<string>();
                try
                {
                    foreach (var image in options.Images)
                    {
                        // GetTempFileName has already created the file. Adding it to files before
                        // writing lets the finally block delete it even if the copy throws.
                        var file = Path.GetTempFileName();
                        files.Add(file);
                        using (var stream = File.Create(file))
                        {
                            // The stream is rewound so the whole image is copied even if it was
                            // read before. A stream that cannot seek throws here.
                            image.Value.Position = 0;
                            image.Value.CopyTo(stream);
                        }
                        // image.Key is the file name given to the part, and the contents come from
                        // the temp file.
                        request.AddFile("media[]", image.Key, file);
                    }
                    // Send runs inside the try, so the temp files are deleted only after the
                    // request has been sent and its answer read.
                    return Send(request, _serializer.DeserializeJson<TwitterStatus>);
                }
                finally
                {
                    files.ForEach(File.Delete);
                }
            });
        }

        #endregion

        #region Streaming

        /// <summary>
        /// Opens the user stream and hands on each message as it comes, on a worker thread, and a
        /// TwitterUserStreamEnd when the stream closes (with response.Error set if it failed).
        /// While this service's stream is open, another call opens none.
        /// </summary>
        public void StreamUser(Action<TwitterStreamArtifact, TwitterResponse> action)
        {
            // Exchange returns the old value, so when it is already 1 the call returns without
            // opening a stream or invoking action.
            if (Interlocked.Exchange(ref _streaming, 1) == 1)
            {
                return;
            }
            // Unlike the REST forms, the request and its token are taken on the caller's thread.
            var request = NewRequest(WebMethod.Get, "user.json");
            request.Authority = Globals.UserStreamsAuthority;
            // LongRunning is used because Stream blocks for as long as the connection stays open.
            Task.Factory.StartNew(() =>
            {
                // One response object is made once and handed along with every message.
                var messageResponse = new TwitterResponse(new RestResponse());
                var response = new RestClient().Stream(request, line =>
                {
                    // Lines that do not parse or match no known message give null and are not
                    // passed on.
                    var artifact = ReadArtifact(line);
                    if (artifact != null)
                    {
                        action(artifact, messageResponse);
                    }
                });
                // The error is read only for a failed stream, so the end message carries Error
                // null after a normal close.
                if (!IsSuccess(response))
                {
                    response.ErrorContentEntity = ReadError(response);
                }
                // The flag is cleared before the end callback, so the action can call StreamUser
                // again to reopen the stream.
                Interlocked.Exchange(ref _streaming, 0);
                action(new TwitterUserStreamEnd(), new TwitterResponse(response));
            }, TaskCreationOptions.LongRunning);
        }

        private static TwitterStreamArtifact ReadArtifact(string line)
        {
            JObject message;
            try
            {
                // Any line that does not parse as a JSON object, for example a keep-alive blank,
                // is dropped here.
                message = JObject.Parse(line);
            }
            catch (JsonReaderException)
            {
                return null;
            }
            TwitterStreamArtifact artifact = null;
            // The checks run in order and the first match wins. A friends list comes before
            // deletes, deletes before events, and events before plain tweets, so an event that
            // carries text is still read as an event.
            var delete = message["delete"];
            if (message["friends"] != null)
            {
                artifact = new TwitterUserStreamFriends();
            }
            else if (delete != null && delete["status"] != null)
            {
                artifact = new TwitterUserStreamDeleteStatus { StatusId = (long)delete["status"]["id"], UserId = (long)delete["status"]["user_id"] };
            }
            else if (delete != null && delete["direct_message"] != null)
            {
                artifact = new TwitterUserStreamDeleteDirectMessage { DirectMessageId = (long)delete["direct_message"]["id"], UserId = (long)delete["direct_message"]["user_id"] };
            }
            else if (message["event"] != null)
            {
                // The event is read from the whole line. TargetObject is filled as a tweet only
                // when target_object has a text field, and stays unset otherwise.
                var streamEvent = new TwitterUserStreamEvent(_serializer.DeserializeJson<TwitterUserStreamEventBase>(line));
                var target = message["target_object"];
                if (target != null && target["text"] != null)
                {
                    streamEvent.TargetObject = _serializer.DeserializeJson<TwitterStatus>(target.ToString(Formatting.None));
                }
                artifact = streamEvent;
            }
            else if (message["text"] != null)
            {
                var status = _serializer.DeserializeJson<TwitterStatus>(line);
                // CreatedDate is copied from the tweet, so the stream message carries the tweet's
                // own date.
                artifact = new TwitterUserStreamStatus { Status = status, CreatedDate = status.CreatedDate };
            }
            if (artifact != null)
            {
                // RawSource keeps the exact line received, whichever kind of message it became.
                artifact.RawSource = line;
            }
            return artifact;
        }

        #endregion

        #region OAuth

        /// <summary>
        /// Exchanges a user name and password for an access token (xAuth).
        /// </summary>
        public void GetAccessTokenWithXAuth(string username, string password, Action<OAuthAccessToken, TwitterResponse> action)
        {
            WithCallback(action, () => GetAccessTokenWithXAuthResponse(username, password));
        }

        private RestResponse<OAuthAccessToken> GetAccessTokenWithXAuthResponse(string username, string password)
        {
            // Built without NewRequest: it has no VersionPath and no token, and it signs as client
            // authentication with the user name and password.
            var request = new RestRequest
            {
                Authority = Globals.Authority,
                Path = "oauth/access_token",
                Method = WebMethod.Post,
                Credentials = new OAuthCredentials
                {
                    Type = OAuthType.ClientAuthentication,
                    SignatureMethod = OAuthSignatureMethod.HmacSha1,
                    ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                    ConsumerKey = _consumerKey,
                    ConsumerSecret = _consumerSecret,
                    ClientUsername = username,
                    ClientPassword = password
                }
            };
            return Send(request, content =>
            {
                // The answer is form-encoded, not JSON. A missing oauth_token yields null, which
                // Send turns into an error, and a user_id that does not parse becomes 0.
                var form = HttpUtility.ParseQueryString(content);
                long userId;
                return form["oauth_token"] == null ? null : new OAuthAccessToken
                {
                    Token = form["oauth_token"],
                    TokenSecret = form["oauth_token_secret"],
                    UserId = long.TryParse(form["user_id"], out userId) ? userId : 0,
                    ScreenName = form["screen_name"]
                };
            });
        }

        #endregion

        #region Requests

        /// <summary>
        /// The call and the action run on the same worker thread. The action gets ContentEntity,
        /// which is null on failure, along with the error wrapper.
        /// </summary>
        private static void WithCallback<T>(Action<T, TwitterResponse> action, Func<RestResponse<T>> call)
        {
            Task.Factory.StartNew(() =>
            {
                var response = call();
                action(response.ContentEntity, new TwitterResponse(response));
            });
        }

        /// <summary>
        /// The result is returned before the request finishes. Complete then stores the
        /// RestResponse as AsyncState and sets the wait handle.
        /// </summary>
        private static IAsyncResult Begin<T>(Func<RestResponse<T>> call)
        {
            var result = new TwitterAsyncResult();
            Task.Factory.StartNew(() => result.Complete(call()));
            return result;
        }

        /// <summary>
        /// The answer body is read as JSON into T, so every method that uses Call expects JSON from
        /// its path.
        /// </summary>
        private RestResponse<T> Call<T>(WebMethod method, string path, params object[] parameters) where T : class
        {
            return Send(NewRequest(method, path, parameters), _serializer.DeserializeJson<T>);
        }

        /// <summary>
        /// A signed request to the REST API. The parameters are name and value pairs; a null value
        /// is left out.
        /// </summary>
        private RestRequest NewRequest(WebMethod method, string path, params object[] parameters)
        {
            var request = new RestRequest
            {
                Authority = Globals.Authority,
                VersionPath = "1.1",
                Path = path,
                Method = method,
                Credentials = new OAuthCredentials
                {
                    Type = OAuthType.ProtectedResource,
                    SignatureMethod = OAuthSignatureMethod.HmacSha1,
                    ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                    ConsumerKey = _consumerKey,
                    ConsumerSecret = _consumerSecret,
                    Token = _token,
                    TokenSecret = _tokenSecret
                }
            };
            // Values are read in name and value pairs. For example, ("count", 20, "max_id", null)
            // adds only count=20. An odd count would throw when it reads past the end.
            for (var i = 0; i < parameters.Length; i += 2)
            {
                var value = parameters[i + 1];
                if (value != null)
                {
                    // Bools become "true" or "false" rather than "True". Other values use
                    // invariant culture, so a long such as 1234567 is sent as "1234567" on every
                    // system locale.
                    request.AddParameter((string)parameters[i], value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
            return request;
        }

        /// <summary>
        /// Sends the request and reads a successful answer with read; otherwise, or when read gives
        /// nothing, ErrorContentEntity is the TwitterError.
        /// </summary>
        private static RestResponse<T> Send<T>(RestRequest request, Func<string, T> read) where T : class
        {
            var response = new RestClient().Request<T>(request);
            if (IsSuccess(response))
            {
                // read is called only on success, so a failed answer's body never reaches a model
                // deserializer.
                response.ContentEntity = read(response.Content);
            }
            // This also covers a 2xx answer that read turns into null, such as a body of "null",
            // so callers can rely on one of the two being set.
            if (response.ContentEntity == null)
            {
                response.ErrorContentEntity = ReadError(response);
            }
            return response;
        }

        private static bool IsSuccess(RestResponseBase response)
        {
            // A network failure is flagged by InnerException whatever the status, and only 200 to
            // 299 counts as success.
            return response.InnerException == null && (int)response.StatusCode >= 200 && (int)response.StatusCode < 300;
        }

        /// <summary>
        /// The first of the answer's {"errors":[...]}, or code 0 with the exception's message or
        /// the HTTP status when the answer holds none.
        /// </summary>
        private static TwitterError ReadError(RestResponseBase response)
        {
            // The service's error body is a dictionary holding an "errors" array, and only its
            // first entry is kept.
            var body = _serializer.DeserializeJson<Dictionary<string, TwitterError[]>>(response.Content);
            TwitterError[] errors;
            if (body != null && body.TryGetValue("errors", out errors) && errors != null && errors.Length > 0)
            {
                return errors[0];
            }
            // Code 0 marks an error without a service code. For example, a 503 with description
            // "Service Unavailable" gives the message "503 Service Unavailable".
            return new TwitterError
            {
                Code = 0,
                Message = response.InnerException != null ? response.InnerException.Message : (int)response.StatusCode + " " + response.StatusDescription
            };
        }

        #endregion
    }
}
