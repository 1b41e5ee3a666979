/*
 * Tests the TweetSharp client library against TestServer. Each test first sets the server's answer
 * with Reset, either directly or through Answer. It then calls a TwitterService method in one of
 * three forms: blocking, callback, or Begin with an IAsyncResult. Finally it checks both what the
 * library parsed from the answer and the single request the server recorded, which Sent checks for
 * method, path and OAuth signature. The handler and the request list in TestServer are static and
 * shared, so every test depends on Reset clearing the previous requests before its call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Hammock;
using Newtonsoft.Json;
using TweetSharp;
using Xunit;

namespace Soarer.Tests
{
    public class TweetSharpTests
    {
        // JSON is written with ' for " to stay readable.
        static string J(string json)
        {
            // Every single quote becomes a double quote, so a JSON value written this way cannot
            // contain an apostrophe; for example, {'id':3} becomes {"id":3}.
            return json.Replace('\'', '"');
        }

        /// <summary>
        /// A user with id 3 and screen name alice; later asserts on Id 3 and ScreenName "alice"
        /// read these values back.
        /// </summary>
        static readonly string UserJson = J("{'id':3,'screen_name':'alice','name':'Alice','protected':false,'following':true,'profile_image_url_https':'https://i/a_normal.png'}");
        /// <summary>
        /// A tweet with id 5 whose author is UserJson, appended after J has run, followed by the
        /// closing brace.
        /// </summary>
        static readonly string TweetJson = J("{'id':5,'id_str':'5','text':'hi','created_at':'Wed Aug 27 13:08:45 +0000 2008','favorited':true,'user':") + UserJson + "}";

        static TwitterService Service()
        {
            // Sent and VerifyOAuth recompute signatures with the secrets "cs" and "ts", so
            // changing either secret here means changing those checks too.
            var service = new TwitterService("ck", "cs");
            service.AuthenticateWith("tk", "ts");
            return service;
        }

        static void Answer(int status, string body)
        {
            // Every request gets this same status and body until the next Reset, and Reset also
            // drops the requests recorded so far.
            TestServer.Reset(r => new TestServer.Response { Status = status, Body = body });
        }

        /// <summary>The one recorded request, checked for method, URL and OAuth signature.</summary>
        static TestServer.Request Sent(string method, string url, string tokenSecret = "ts")
        {
            // Single throws unless exactly one request was recorded since the last Reset, so each
            // Answer must be followed by exactly one service call before Sent.
            var seen = TestServer.Requests.Single();
            Assert.Equal(method, seen.Method);
            // Only the part before '?' is compared; query parameters are checked by callers
            // through Query.
            Assert.Equal(url, seen.Url.Split('?')[0]);
            // The token secret is a parameter because the xAuth exchange has no token yet and
            // signs with an empty one.
            Assert.True(TestServer.VerifyOAuth(seen, "cs", tokenSecret));
            return seen;
        }

        /// <summary>Runs a callback form and returns what its one callback got.</summary>
        static Tuple<T, TwitterResponse> Call<T>(Action<Action<T, TwitterResponse>> call)
        {
            // The callback runs on another thread, so the event carries the result back to the
            // test thread.
            var done = new ManualResetEvent(false);
            var calls = 0;
            Tuple<T, TwitterResponse> got = null;
            call((result, response) =>
            {
                got = Tuple.Create(result, response);
                Interlocked.Increment(ref calls);
                done.Set();
            });
            // Ten seconds bounds the wait, so a callback that never fires fails the test instead
            // of hanging it.
            Assert.True(done.WaitOne(10000));
            // The short pause gives a second, unwanted callback time to arrive, so the count check
            // below can catch a double call.
            Thread.Sleep(50);
            Assert.Equal(1, calls);
            return got;
        }

        static RestResponse<T> End<T>(IAsyncResult result)
        {
            // The cast assumes the Begin method stores a RestResponse<T> in AsyncState; any other
            // object there throws InvalidCastException.
            Assert.True(result.AsyncWaitHandle.WaitOne(10000));
            return (RestResponse<T>)result.AsyncState;
        }

        [Fact]
        public void LogInCheckGivesTheUserOrTheServiceError()
        {
            Answer(200, UserJson);
            var ok = Call<TwitterUser>(a => Service().GetUserProfileFor(new GetUserProfileForOptions { UserId = 3 }, a));
            Assert.Equal("alice", ok.Item1.ScreenName);
            Assert.Null(ok.Item2.Error);
            // UserId 3 travels as the query parameter user_id with the text "3".
            Assert.Equal("3", Sent("GET", "https://api.twitter.com/1.1/users/show.json").Query["user_id"]);

            // A 401 carrying an errors array gives the callback a null user and the first error's
            // code and message.
            Answer(401, J("{'errors':[{'code':89,'message':'Invalid or expired token.'}]}"));
            var failed = Call<TwitterUser>(a => Service().GetUserProfileFor(new GetUserProfileForOptions { UserId = 3 }, a));
            Assert.Null(failed.Item1);
            Assert.Equal(89, failed.Item2.Error.Code);
            Assert.Equal("Invalid or expired token.", failed.Item2.Error.Message);

            // An answer without the service's errors gives code 0, in the BeginX form too.
            Answer(503, "<html>busy</html>");
            // The Begin form reports the same result through ContentEntity and ErrorContentEntity
            // instead of a callback.
            var response = End<TwitterUser>(Service().BeginGetUserProfileFor(new GetUserProfileForOptions { ScreenName = "alice" }));
            Assert.Null(response.ContentEntity);
            Assert.Equal(0, ((TwitterError)response.ErrorContentEntity).Code);
        }

        [Fact]
        public void BlockListLoopKeepsEveryPageAndEnds()
        {
            // The answer depends on the cursor: cursor -1 gets ids 1 and 2 with next_cursor 7, and
            // any other cursor gets id 3 with next_cursor 0.
            TestServer.Reset(r => new TestServer.Response
            {
                Body = r.Query["cursor"] == "-1" ? J("{'ids':[1,2],'next_cursor':7,'previous_cursor':0}") : J("{'ids':[3],'next_cursor':0,'previous_cursor':-7}")
            });
            var service = Service();
            var blocked = new List<long>();

            // The loop of MainWindow.LoadAccounts.
            var core = service.ListBlockedUserIds(new ListBlockedUserIdsOptions { Cursor = -1 });
            while (core != null && core.NextCursor != null)
            {
                blocked.AddRange(core);
                core = service.ListBlockedUserIds(new ListBlockedUserIdsOptions { Cursor = core.NextCursor });
            }

            Assert.Equal(new long[] { 1, 2, 3 }, blocked);
            var requests = TestServer.Requests;
            // The first request carries cursor -1, and the next_cursor 7 from its answer becomes
            // the cursor of the second request.
            Assert.Equal(new[] { "-1", "7" }, requests.Select(r => r.Query["cursor"]));
            Assert.All(requests, r => Assert.True(r.Url.StartsWith("https://api.twitter.com/1.1/blocks/ids.json?") && TestServer.VerifyOAuth(r, "cs", "ts")));
        }

        [Fact]
        public void HomeTimelineReadsTweetsRetweetsAndEntitiesInTextOrder()
        {
            // The retweet wraps TweetJson as retweeted_status, so the nested tweet keeps favorited
            // true and alice as its author.
            var retweet = J("{'id':6,'text':'RT @alice: hi','created_at':'Thu Aug 28 01:02:03 +0000 2008','user':{'id':4,'screen_name':'bob'},'retweeted_status':") + TweetJson + "}";
            // The indices place the mention at 0, the hashtag at 13, the url at 18 and the media
            // at 32, so sorting by start index gives the expected order below.
            var entities = J("{'id':7,'text':'@bob &amp; #tag http://t.co/x http://t.co/m','created_at':'Wed Aug 27 13:08:45 +0000 2008','user':{'id':3},'entities':{"
                + "'hashtags':[{'text':'tag','indices':[13,17]}],'urls':[{'url':'http://t.co/x','expanded_url':'http://x.com','indices':[18,31]}],"
                + "'user_mentions':[{'screen_name':'bob','name':'Bob','indices':[0,4]}],'media':[{'url':'http://t.co/m','indices':[32,45]}]},"
                + "'extended_entities':{'media':[{'id':1,'url':'http://t.co/m','indices':[32,45],'sizes':{'large':{'w':640,'h':480}}},{'id':2,'url':'http://t.co/m','indices':[32,45]}]}}");
            Answer(200, "[" + retweet + "," + entities + "]");

            // Count, MaxId and IncludeEntities become the query parameters count, max_id and
            // include_entities that are checked below.
            var got = Call<IEnumerable<TwitterStatus>>(a => Service().ListTweetsOnHomeTimeline(new ListTweetsOnHomeTimelineOptions { Count = 25, MaxId = 9, IncludeEntities = true }, a));

            var query = Sent("GET", "https://api.twitter.com/1.1/statuses/home_timeline.json").Query;
            Assert.Equal(new[] { "25", "9", "true" }, new[] { query["count"], query["max_id"], query["include_entities"] });
            var tweets = got.Item1.ToList();
            Assert.Equal(2, tweets.Count);
            Assert.Equal("alice", tweets[0].RetweetedStatus.User.ScreenName);
            Assert.True(tweets[0].RetweetedStatus.IsFavorited);
            // RawSource keeps the JSON of the nested tweet itself, which includes its "id":5.
            Assert.Contains("\"id\":5", tweets[0].RetweetedStatus.RawSource);
            Assert.Equal(new DateTime(2008, 8, 27, 13, 8, 45, DateTimeKind.Utc), tweets[1].CreatedDate);
            Assert.Equal(DateTimeKind.Utc, tweets[1].CreatedDate.Kind);
            // TextDecoded turns the &amp; in the raw text back into &.
            Assert.Equal("@bob & #tag http://t.co/x http://t.co/m", tweets[1].TextDecoded);

            // StatusConverter puts the extended media in reversed; the thumbnails then come in their order.
            var status = tweets[1];
            status.Entities.Media = status.ExtendedEntities.Media.Reverse().ToList();
            // The entities come out in text order: mention at 0, hashtag at 13, url at 18, then
            // both media items at 32.
            Assert.Equal(new[] { "Mention", "HashTag", "Url", "Media", "Media" }, status.Entities.Select(e => e.EntityType.ToString()));
            Assert.Equal(640, status.Entities.OfType<TwitterMedia>().First().Sizes.Large.Width);
            // The extended entities hold only media, and their hashtag list is empty rather than
            // null.
            Assert.Empty(status.ExtendedEntities.HashTags);

            var changed = new List<string>();
            status.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // This tweet has no favorited field, so setting it to true is a real change; each
            // setter raises PropertyChanged in assignment order.
            status.IsFavorited = true;
            status.CreatedDate = status.CreatedDate.AddMilliseconds(1);
            Assert.Equal(new[] { "IsFavorited", "CreatedDate" }, changed);
        }

        [Fact]
        public void UserStreamHandsOnEachMessageAndTheEnd()
        {
            // In the favorite event, bob is the source, UserJson is the target and TweetJson is
            // the target object.
            var favorite = J("{'event':'favorite','created_at':'Wed Aug 27 13:08:45 +0000 2008','source':{'id':4,'screen_name':'bob'},'target':") + UserJson + J(",'target_object':") + TweetJson + "}";
            // The lines are written and flushed one by one on a chunked answer; the empty line
            // yields no artifact, so five lines give four artifacts plus End.
            TestServer.Reset(r => new TestServer.Response
            {
                Lines = new[] { J("{'friends':[1,2]}"), "", TweetJson, J("{'delete':{'status':{'id':9,'user_id':3}}}"), favorite }
            });
            var artifacts = new List<TwitterStreamArtifact>();
            var ended = new ManualResetEvent(false);
            TwitterResponse last = null;

            // The callback receives one artifact per message, then End once the server closes the
            // answer after its last line.
            Service().StreamUser((artifact, response) =>
            {
                artifacts.Add(artifact);
                last = response;
                if (artifact is TwitterUserStreamEnd)
                {
                    ended.Set();
                }
            });

            Assert.True(ended.WaitOne(10000));
            Sent("GET", "https://userstream.twitter.com/1.1/user.json");
            Assert.Equal(new[] { "Friends", "Status", "DeleteStatus", "Event", "End" }, artifacts.Select(a => a.GetType().Name.Replace("TwitterUserStream", "")));
            var status = (TwitterUserStreamStatus)artifacts[1];
            // The status artifact takes its CreatedDate from the tweet's created_at, read as UTC.
            Assert.Equal(5, status.Status.Id);
            Assert.Equal(new DateTime(2008, 8, 27, 13, 8, 45, DateTimeKind.Utc), status.CreatedDate);
            Assert.Equal(9, ((TwitterUserStreamDeleteStatus)artifacts[2]).StatusId);
            var streamEvent = (TwitterUserStreamEvent)artifacts[3];
            Assert.Equal("favorite", streamEvent.Event);
            Assert.Equal("bob", streamEvent.Source.ScreenName);
            Assert.Equal("alice", streamEvent.Target.ScreenName);
            // TargetObject is only an object, and for a favorite event it holds the TwitterStatus
            // parsed from target_object.
            Assert.Equal(5, ((TwitterStatus)streamEvent.TargetObject).Id);
            // The response passed along with the End artifact carries no error.
            Assert.Null(last.Error);
        }

        [Fact]
        public void StreamsOfThreeServicesRunAtOnceAndAnOpenStreamIsNotOpenedAgain()
        {
            var release = new ManualResetEvent(false);
            // This runs on the server's worker thread for each request: it sends one tweet, then
            // blocks until release is set, which keeps that stream open.
            IEnumerable<string> HeldOpen()
            {
                yield return TweetJson;
                release.WaitOne(10000);
            }
            // The lambda calls HeldOpen once per request, so each of the three connections gets
            // its own iterator.
            TestServer.Reset(r => new TestServer.Response { Lines = HeldOpen() });
            // CountdownEvent.Signal throws once the count reaches zero, so an extra status or End
            // inside a callback raises an exception.
            var statuses = new CountdownEvent(3);
            var ended = new CountdownEvent(3);
            var services = new[] { Service(), Service(), Service() };

            foreach (var service in services)
            {
                service.StreamUser((artifact, response) => (artifact is TwitterUserStreamEnd ? ended : statuses).Signal());
            }
            // All three tweets have arrived, which means all three streams are open at the same
            // time.
            Assert.True(statuses.Wait(10000));
            var again = new ManualResetEvent(false);
            services[0].StreamUser((artifact, response) => again.Set());

            // No callback arrives within a second, and the request count below shows that no
            // fourth connection was made.
            Assert.False(again.WaitOne(1000));
            // The iterators return, Serve closes each answer, and each stream delivers its End.
            release.Set();
            Assert.True(ended.Wait(10000));
            Assert.Equal(3, TestServer.Requests.Count);
        }

        [Fact]
        public void SendTweetPostsReplyIdAndMediaIds()
        {
            Answer(200, TweetJson);

            // The ampersand and the ü test form encoding, and the form fields also feed the
            // signature that Sent verifies.
            var response = End<TwitterStatus>(Service().BeginSendTweet(new SendTweetOptions { Status = "hi & ü!", InReplyToStatusId = 4, MediaIds = new List<long> { 1, 2 } }));

            Assert.Equal(5, response.ContentEntity.Id);
            Assert.Null(response.ErrorContentEntity);
            var form = Sent("POST", "https://api.twitter.com/1.1/statuses/update.json").Form;
            // The media ids are joined with a comma, so 1 and 2 are sent as "1,2".
            Assert.Equal(new[] { "hi & ü!", "4", "1,2" }, new[] { form["status"], form["in_reply_to_status_id"], form["media_ids"] });
        }

        [Fact]
        public void SendTweetWithMediaPostsOneMultipartPartPerImage()
        {
            Answer(200, TweetJson);
            // The third byte is above 127, to show the image bytes are sent unchanged.
            var images = new Dictionary<string, Stream> { { "a.png", new MemoryStream(new byte[] { 1, 2, 200 }) } };

            var response = End<TwitterStatus>(Service().BeginSendTweetWithMedia(new SendTweetWithMediaOptions { Status = "pic", InReplyToStatusId = 4, Images = images }));

            Assert.Equal(5, response.ContentEntity.Id);
            var seen = Sent("POST", "https://api.twitter.com/1.1/statuses/update_with_media.json");
            var body = Encoding.GetEncoding("ISO-8859-1").GetString(seen.Body);
            Assert.Contains("name=\"status\"\r\n\r\npic\r\n", body);
            Assert.Contains("name=\"in_reply_to_status_id\"\r\n\r\n4\r\n", body);
            Assert.Contains("name=\"media[]\"; filename=\"a.png\"", body);
            Assert.Contains("\r\n\r\n\u0001\u0002\u00c8\r\n", body);
        }

        [Fact]
        public void FavoriteAndUnfavoritePostTheTweetId()
        {
            Answer(200, TweetJson);
            var favorited = Call<TwitterStatus>(a => Service().FavoriteTweet(new FavoriteTweetOptions { Id = 5 }, a));
            Assert.True(favorited.Item1.IsFavorited);
            Assert.Equal("5", Sent("POST", "https://api.twitter.com/1.1/favorites/create.json").Form["id"]);

            // A 403 with code 139 reaches the unfavorite callback through Error.Code.
            Answer(403, J("{'errors':[{'code':139,'message':'already'}]}"));
            var failed = Call<TwitterStatus>(a => Service().UnfavoriteTweet(new UnfavoriteTweetOptions { Id = 5 }, a));
            Assert.Equal(139, failed.Item2.Error.Code);
            Assert.Equal("5", Sent("POST", "https://api.twitter.com/1.1/favorites/destroy.json").Form["id"]);
        }

        [Fact]
        public void RetweetPostsToTheTweetsPath()
        {
            Answer(200, TweetJson);
            var got = Call<TwitterStatus>(a => Service().Retweet(new RetweetOptions { Id = 5 }, a));
            Assert.Null(got.Item2.Error);
            // The tweet id is part of the path here, not a form field.
            Sent("POST", "https://api.twitter.com/1.1/statuses/retweet/5.json");
        }

        [Fact]
        public void DeleteTweetPostsToTheTweetsPath()
        {
            Answer(200, TweetJson);
            var got = Call<TwitterStatus>(a => Service().DeleteTweet(new DeleteTweetOptions { Id = 5 }, a));
            Assert.Equal(5, got.Item1.Id);
            Sent("POST", "https://api.twitter.com/1.1/statuses/destroy/5.json");
        }

        [Fact]
        public void FollowAndUnfollowPostTheUserId()
        {
            Answer(200, UserJson);
            Assert.Equal(3, End<TwitterUser>(Service().BeginFollowUser(new FollowUserOptions { UserId = 3 })).ContentEntity.Id);
            Assert.Equal("3", Sent("POST", "https://api.twitter.com/1.1/friendships/create.json").Form["user_id"]);

            Answer(200, UserJson);
            Assert.Equal(3, End<TwitterUser>(Service().BeginUnfollowUser(new UnfollowUserOptions { UserId = 3 })).ContentEntity.Id);
            Assert.Equal("3", Sent("POST", "https://api.twitter.com/1.1/friendships/destroy.json").Form["user_id"]);
        }

        [Fact]
        public void BlockUnblockAndReportSpamPostTheUserId()
        {
            // Each entry maps a path suffix to a Begin call; since every pass runs its own Answer,
            // the order of the entries does not matter.
            var calls = new Dictionary<string, Func<TwitterService, IAsyncResult>>
            {
                { "blocks/create.json", s => s.BeginBlockUser(new BlockUserOptions { UserId = 3 }) },
                { "blocks/destroy.json", s => s.BeginUnblockUser(new UnblockUserOptions { UserId = 3 }) },
                { "users/report_spam.json", s => s.BeginReportSpam(new ReportSpamOptions { UserId = 3 }) },
            };
            foreach (var call in calls)
            {
                Answer(200, UserJson);
                Assert.Equal(3, End<TwitterUser>(call.Value(Service())).ContentEntity.Id);
                Assert.Equal("3", Sent("POST", "https://api.twitter.com/1.1/" + call.Key).Form["user_id"]);
            }
            // The same three actions are checked again in their callback form.
            Answer(200, UserJson);
            Assert.Equal(3, Call<TwitterUser>(a => Service().BlockUser(new BlockUserOptions { UserId = 3 }, a)).Item1.Id);
            Sent("POST", "https://api.twitter.com/1.1/blocks/create.json");
            Answer(200, UserJson);
            Assert.Equal(3, Call<TwitterUser>(a => Service().UnblockUser(new UnblockUserOptions { UserId = 3 }, a)).Item1.Id);
            Sent("POST", "https://api.twitter.com/1.1/blocks/destroy.json");
            Answer(200, UserJson);
            Assert.Equal(3, Call<TwitterUser>(a => Service().ReportSpam(new ReportSpamOptions { UserId = 3 }, a)).Item1.Id);
            Sent("POST", "https://api.twitter.com/1.1/users/report_spam.json");
        }

        [Fact]
        public void RetweetsOnOffUpdatesTheFriendship()
        {
            Answer(200, J("{'relationship':{'source':{'id':1,'followed_by':true,'blocking':false}}}"));
            var got = Call<TwitterFriendship>(a => Service().UpdateFriendship(new UpdateFriendshipOptions { UserId = 3, Retweets = false }, a));
            Assert.Null(got.Item2.Error);
            var form = Sent("POST", "https://api.twitter.com/1.1/friendships/update.json").Form;
            // Retweets = false is sent as the text "false".
            Assert.Equal(new[] { "3", "false" }, new[] { form["user_id"], form["retweets"] });
        }

        [Fact]
        public void ProfileAndFriendshipAreRead()
        {
            Answer(200, J("{'id':3,'screen_name':'alice','description':'see http://t.co/d','entities':{'description':{'urls':[{'url':'http://t.co/d','indices':[4,17]}]}}}"));
            var user = End<TwitterUser>(Service().BeginGetUserProfileFor(new GetUserProfileForOptions { ScreenName = "alice" })).ContentEntity;
            // The unset UserId is not sent.
            Assert.EndsWith("/users/show.json?screen_name=alice", Sent("GET", "https://api.twitter.com/1.1/users/show.json").Url);
            // The URL entity inside the description exposes the t.co link as its Value.
            Assert.Equal("http://t.co/d", user.Entities.Description.Urls.Single().Value);
            // With no url entities in the answer, Entities.Url is empty rather than null.
            Assert.Empty(user.Entities.Url);

            Answer(200, J("{'relationship':{'source':{'followed_by':true,'blocking':true},'target':{}}}"));
            var friendship = Service().GetFriendshipInfo(new GetFriendshipInfoOptions { SourceScreenName = "me", TargetScreenName = "alice" });
            var query = Sent("GET", "https://api.twitter.com/1.1/friendships/show.json").Query;
            Assert.Equal(new[] { "me", "alice" }, new[] { query["source_screen_name"], query["target_screen_name"] });
            Assert.True(friendship.Relationship.Source.FollowedBy);
            Assert.True(friendship.Relationship.Source.IsBlocking);

            Answer(404, J("{'errors':[{'code':50,'message':'User not found.'}]}"));
            // The blocking form returns null for a 404 error answer.
            Assert.Null(Service().GetFriendshipInfo(new GetFriendshipInfoOptions { SourceScreenName = "me", TargetScreenName = "x" }));
        }

        [Fact]
        public void XAuthExchangeGivesTheAccessToken()
        {
            Answer(200, "oauth_token=1-abc&oauth_token_secret=sec&user_id=1&screen_name=alice&x_auth_expires=0");

            // This service is never given a token, so the request is signed with the consumer
            // secret and an empty token secret.
            var token = Call<OAuthAccessToken>(a => new TwitterService("ck", "cs").GetAccessTokenWithXAuth("alice", "p@ss word", a)).Item1;

            var form = Sent("POST", "https://api.twitter.com/oauth/access_token", "").Form;
            // The @ and the space in the password come back unchanged through form decoding.
            Assert.Equal(new[] { "alice", "p@ss word", "client_auth" }, new[] { form["x_auth_username"], form["x_auth_password"], form["x_auth_mode"] });
            // The user_id is read as a long, so it compares equal to 1L.
            Assert.Equal(new object[] { "1-abc", "sec", 1L, "alice" }, new object[] { token.Token, token.TokenSecret, token.UserId, token.ScreenName });

            // A plain text error body has no errors array, so the error code is 0.
            Answer(401, "Invalid user name or password");
            var failed = Call<OAuthAccessToken>(a => new TwitterService("ck", "cs").GetAccessTokenWithXAuth("alice", "bad", a));
            Assert.Null(failed.Item1);
            Assert.Equal(0, failed.Item2.Error.Code);
        }

        [Fact]
        public void WonkyBooleanConverterRules()
        {
            var converter = new TwitterWonkyBooleanConverter();
            Func<string, bool?> read = json => JsonConvert.DeserializeObject<bool?>(json, converter);
            Assert.Null(read("null"));
            // Traced case by case, '0' reads false, '1' true, 'true' true, 'False' false, 'yes'
            // false, and the bare number 1 true.
            Assert.Equal(new bool?[] { false, true, true, false, false, true },
                new[] { "'0'", "'1'", "'true'", "'False'", "'yes'", "1" }.Select(j => read(J(j))));
            // When written, false becomes the quoted string "False" instead of a JSON boolean.
            Assert.Equal("\"False\"", JsonConvert.SerializeObject(false, converter));
            Assert.True(converter.CanConvert(typeof(bool?)));
            Assert.False(converter.CanConvert(typeof(string)));
        }
    }
}
