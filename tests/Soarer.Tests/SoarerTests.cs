/*
 * Tests the program's Twitter calls, settings files and small helpers. ServiceExtensionsTests
 * answers each call from TestServer with a hand-built JSON body, then checks the exact URL, the
 * signature and how the answer is read. UtilitiesTests saves and loads settings in a fresh current
 * folder per test and removes the files beside the assembly afterwards. MessagesAndFormatsTests
 * checks the error-message and image-format helpers without any I/O.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Soarer.Settings;
using Soarer.Twitter;
using TweetSharp;
using Xunit;

namespace Soarer.Tests
{
    public class ServiceExtensionsTests
    {
        // The consumer keys come from Resources.resx, where they are empty until a release.
        static readonly Service Service = new Service { AccessToken = new OAuthAccessToken { Token = "tk", TokenSecret = "ts" } };

        /// <summary>
        /// Builds user JSON by plain concatenation with no escaping, so names must not contain
        /// quotes or backslashes; User(2, "a") gives
        /// {"id":2,"id_str":"2","screen_name":"a","name":"a"}.
        /// </summary>
        static string User(long id, string name)
        {
            return "{\"id\":" + id + ",\"id_str\":\"" + id + "\",\"screen_name\":\"" + name + "\",\"name\":\"" + name + "\"}";
        }

        /// <summary>
        /// Tweet JSON with a fixed creation date and the user's JSON nested as is; text is not
        /// escaped either.
        /// </summary>
        static string Tweet(long id, string text, string user)
        {
            return "{\"id\":" + id + ",\"id_str\":\"" + id + "\",\"text\":\"" + text + "\",\"created_at\":\"Wed Aug 27 13:08:45 +0000 2008\",\"user\":" + user + "}";
        }

        /// <summary>
        /// Activity JSON whose three lists hold one item each, or none when an argument is empty;
        /// for example, Activity("favorite", u, t, "") ends with "target_objects":[].
        /// </summary>
        static string Activity(string action, string source, string target, string targetObject)
        {
            return "{\"action\":\"" + action + "\",\"max_position\":\"2\",\"min_position\":\"1\",\"created_at\":\"Wed Aug 27 13:08:45 +0000 2008\",\"sources\":[" + source
                + "],\"targets\":[" + target + "],\"target_objects\":[" + targetObject + "]}";
        }

        // Answers every request with body, and checks the one request the call made: its URL and
        // its signature with the official (or the program's own) key and the account's token.
        static TestServer.Request Serve(string body, Action call, string url)
        {
            TestServer.Reset(r => new TestServer.Response { Body = body });
            call();
            var seen = TestServer.Requests.Single();
            Assert.Equal(url, seen.Url);
            Assert.Equal("tk", TestServer.OAuthParameters(seen)["oauth_token"]);
            Assert.True(TestServer.VerifyOAuth(seen, "", "ts"));
            return seen;
        }

        [Fact]
        public void ActivityMergesFavoritesAndRetweetsOfOneTweet()
        {
            var me = User(1, "me");
            var mine = Tweet(100, "hello", me);
            // Seven activities: two favorites of tweet 100 (a, b), two retweets of it (c, d), a
            // favorite of tweet 101 (g), a reply and a mention.
            var body = "[" + string.Join(",",
                Activity("favorite", User(2, "a"), mine, ""),
                Activity("retweet", User(3, "c"), Tweet(200, "RT @me: hello", User(3, "c")), mine),
                Activity("favorite", User(4, "g"), Tweet(101, "other", me), ""),
                Activity("reply", User(5, "e"), Tweet(300, "@me hi", User(5, "e")), mine),
                Activity("favorite", User(6, "b"), mine, ""),
                Activity("retweet", User(7, "d"), Tweet(201, "RT @me: hello", User(7, "d")), mine),
                Activity("mention", User(8, "f"), "", Tweet(400, "@me yo", User(8, "f")))) + "]";
            TwitterActivity[] activities = null;

            // The URL is compared whole, so the order of the query parameters is also checked.
            Serve(body, () => activities = Service.ListActivityAboutMe().ToArray(),
                "https://api.twitter.com/i/activity/about_me.json?include_entities=true&count=100&include_cards=true&skip_aggregation=true");

            // Seven become five. The favorites of 100 merge at the place of the first, and the
            // retweets of 100 at the place of theirs. The favorite of 101, the reply and the
            // mention stay apart, the reply even though its target object is 100 as well.
            Assert.Equal(new[] { "favorite", "retweet", "favorite", "reply", "mention" }, activities.Select(a => a.Action));
            Assert.Equal(new[] { "a", "b" }, activities[0].Sources.Select(u => u.ScreenName));
            Assert.Equal(100, ((TwitterStatus)activities[0].Targets[0]).Id);
            Assert.Equal(new[] { "c", "d" }, activities[1].Sources.Select(u => u.ScreenName));
            // The retweets' own tweets differ (200 and 201); what they share is target object 100.
            Assert.Equal(100, activities[1].TargetObjects[0].Id);
            Assert.Equal(new[] { "g" }, activities[2].Sources.Select(u => u.ScreenName));
            // Targets must be cast to TwitterStatus, while TargetObjects items give Id and Text
            // directly; for the reply, the target is the reply tweet itself.
            Assert.Equal("@me hi", ((TwitterStatus)activities[3].Targets[0]).Text);
            Assert.Equal("f", activities[4].Sources[0].ScreenName);
            Assert.Equal("@me yo", activities[4].TargetObjects[0].Text);
        }

        [Fact]
        public void NoRetweetIdsAreRead()
        {
            long[] ids = null;
            Serve("[5,6]", () => ids = Service.ListNoRetweets().ContentEntity.ToArray(),
                "https://api.twitter.com/1.1/friendships/no_retweets/ids.json");
            Assert.Equal(new long[] { 5, 6 }, ids);
        }

        [Fact]
        public void ConversationIsRead()
        {
            TwitterStatus[] statuses = null;
            Serve("[" + Tweet(300, "@me hi", User(5, "e")) + "," + Tweet(100, "hello", User(1, "me")) + "]",
                () => statuses = Service.ListConversation(300).ContentEntity.ToArray(),
                "https://api.twitter.com/1.1/conversation/show.json?id=300&include_entities=true");
            // The answer's order is kept: the reply 300 comes before the tweet 100 it answers.
            Assert.Equal(new long[] { 300, 100 }, statuses.Select(s => s.Id));
            Assert.Equal("me", statuses[1].User.ScreenName);
        }

        [Fact]
        public void FollowersYouKnowAreRead()
        {
            TwitterFollowingFollowersOf result = null;
            // The users array of the paged answer becomes result.Users, in order.
            Serve("{\"users\":[" + User(2, "a") + "," + User(3, "b") + "],\"next_cursor\":0}",
                () => result = Service.ListFollowingFollowersOf("bob").ContentEntity,
                "https://api.twitter.com/1.1/friends/following/list.json?screen_name=bob");
            Assert.Equal(new[] { "a", "b" }, result.Users.Select(u => u.ScreenName));
        }

        [Fact]
        public void SendMediaUploadsTheFileAndReadsTheMediaId()
        {
            var path = Path.Combine(Path.GetTempPath(), "soarer-media.png");
            // The file name is fixed so the part's filename can be asserted below, and try/finally
            // removes the file even when an assertion fails.
            File.WriteAllBytes(path, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
            long id = 0;
            try
            {
                var seen = Serve("{\"media_id\":710511363345354753,\"media_id_string\":\"710511363345354753\"}",
                    () => id = Service.SendMedia(path).ContentEntity, "https://upload.twitter.com/1.1/media/upload.json");
                // 710511363345354753 is above 2^53 (9007199254740992), so this exact match shows
                // the id was not rounded on the way to a long.
                Assert.Equal(710511363345354753, id);
                Assert.Equal("POST", seen.Method);
                Assert.StartsWith("multipart/form-data", seen.Headers["Content-Type"]);
                var body = Encoding.GetEncoding("ISO-8859-1").GetString(seen.Body);
                // Unlike the Hammock test's media[], this upload names its single part media.
                Assert.Contains("name=\"media\"; filename=\"soarer-media.png\"", body);
                // Read through ISO-8859-1, the file's bytes show up unchanged in the body.
                Assert.Contains("\u0089PNG\u0001\u0002\u0003", body);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }

    public class UtilitiesTests : IDisposable
    {
        // The settings files go beside Soarer.exe whatever the current folder is, so each test runs
        // in a folder of its own and leaves no settings file behind.
        readonly string _folder = Path.Combine(Path.GetTempPath(), "soarer-" + Guid.NewGuid().ToString("N"));
        readonly string _previous = Environment.CurrentDirectory;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before each one and makes a
        /// fresh, empty folder the current directory.
        /// </summary>
        public UtilitiesTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.CurrentDirectory = _folder;
        }

        public void Dispose()
        {
            // The current directory is moved back first, so the folder is no longer in use when it
            // is deleted with its contents.
            Environment.CurrentDirectory = _previous;
            Directory.Delete(_folder, true);
            // File.Delete does nothing for a file that does not exist, so tests that wrote none of
            // these still pass through Dispose.
            foreach (var name in new[] { "Settings", "MuteSettings", "AccountSettings", Properties.Resources.LastExceptionFileName })
            {
                File.Delete(Beside(name));
            }
        }

        static string Beside(string name)
        {
            // Where the settings file for name is expected: the assembly's folder plus name.json,
            // for example Settings.json.
            return Path.Combine(Path.GetDirectoryName(typeof(Utilities).Assembly.Location), name + ".json");
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            var settings = new Settings.Settings();
            settings.View.Theme = ThemeType.Dark;
            settings.View.Timeline.Font.Size = 15;
            settings.Format.NowPlaying.Text = "{MUSIC} #nowplaying";

            Utilities.SaveSettings(settings);
            var read = Utilities.LoadSettings<Settings.Settings>("Settings");

            // Enums are written by name, and the space after the colon shows indented output.
            Assert.Contains("\"Theme\": \"Dark\"", File.ReadAllText(Beside("Settings")));
            Assert.Equal(ThemeType.Dark, read.View.Theme);
            Assert.Equal(15, read.View.Timeline.Font.Size);
            Assert.Equal("{MUSIC} #nowplaying", read.Format.NowPlaying.Text);
            Assert.Equal(ShortcutKeyType.CtrlEnter, read.View.NewTweet.ShortcutKey);
        }

        [Fact]
        public void MuteSettingsAreSavedAndReadBackAndOlderFilesGetEveryList()
        {
            var mute = new MuteSettings();
            mute.Keywords.Add(new RegularExpressionMute { Value = "^foo", RegularExpression = true });
            mute.Users.Add("@bob");
            mute.HashTags.Add("#tag");

            Utilities.SaveSettings(mute);
            var read = Utilities.LoadSettings<MuteSettings>("MuteSettings");

            Assert.Equal("^foo", read.Keywords.Single().Value);
            Assert.True(read.Keywords.Single().RegularExpression);
            Assert.Equal(new[] { "@bob" }, read.Users);
            Assert.Equal(new[] { "#tag" }, read.HashTags);
            Assert.Empty(read.Clients);

            // An older file with version 0.9, no Keywords or HashTags, and Clients set to null:
            // loading must still give a list for each.
            File.WriteAllText(Beside("MuteSettings"), "{\"Version\":\"0.9\",\"Users\":[\"x\"],\"Clients\":null}");
            read = Utilities.LoadSettings<MuteSettings>("MuteSettings");
            Assert.Equal(new[] { "x" }, read.Users);
            Assert.NotNull(read.Clients);
            Assert.NotNull(read.Keywords);
            Assert.NotNull(read.HashTags);
        }

        [Fact]
        public void AccountSettingsAreSavedEncryptedAndReadBack()
        {
            var accounts = new AccountSettings();
            accounts.Accounts.Add(new AccountData
            {
                Id = 42, ScreenName = "me",
                Soarer = new Tokens { Token = "soarer-token", TokenSecret = "soarer-secret" },
                Official = new Tokens { Token = "official-token", TokenSecret = "official-secret" },
            });

            // true asks for encryption: the file then starts with something other than {, and the
            // secret's text does not appear in it.
            Utilities.SaveSettings(accounts, true);
            // Loaded with no flag of its own, yet the tokens come back decrypted.
            var read = Utilities.LoadSettings<AccountSettings>("AccountSettings");

            var bytes = File.ReadAllBytes(Beside("AccountSettings"));
            Assert.DoesNotContain("soarer-secret", Encoding.UTF8.GetString(bytes));
            Assert.NotEqual((byte)'{', bytes[0]);
            var account = read.Accounts.Single();
            Assert.Equal(42, account.Id);
            Assert.Equal("me", account.ScreenName);
            Assert.Equal("soarer-secret", account.Soarer.TokenSecret);
            Assert.Equal("official-token", account.Official.Token);
        }

        [Fact]
        public void MissingOrUnreadableFileGivesDefaults()
        {
            // Settings holds broken JSON, and the other two files are absent because each test
            // removes them; every load must fall back to a new default object.
            File.WriteAllText(Beside("Settings"), "{ not json");

            var settings = Utilities.LoadSettings<Settings.Settings>("Settings");
            var accounts = Utilities.LoadSettings<AccountSettings>("AccountSettings");
            var mute = Utilities.LoadSettings<MuteSettings>("MuteSettings");

            Assert.Equal(ThemeType.Light, settings.View.Theme);
            Assert.True(settings.View.Timeline.ShowThumbnail);
            Assert.Empty(accounts.Accounts);
            Assert.Empty(mute.Keywords);
            Assert.Equal(Utilities.ApplicationVersion, settings.Version);
            // Throws, and so fails the test, if the version does not read as a number.
            double.Parse(Utilities.ApplicationVersion);
        }

        [Fact]
        public void CrashReportIsSavedUnderTheNameItIsLoadedWith()
        {
            // ReportException saves under the literal name, MainWindow loads under the resource.
            Utilities.SaveSettings(new ReportException { Exception = "System.Exception", Message = "boom" }, false, "LastException");

            // The file saved under the literal name is found under the resource name, so this test
            // passes only while both names refer to the same file.
            var read = Utilities.LoadSettings<ReportException>(Properties.Resources.LastExceptionFileName);

            Assert.True(File.Exists(Beside(Properties.Resources.LastExceptionFileName)));
            Assert.Equal("boom", read.Message);
        }
    }

    public class MessagesAndFormatsTests
    {
        [Fact]
        public void ErrorMessageForACodeAndForCodeZero()
        {
            // A known code gives the program's own fixed text; an unknown code, here 44, gives
            // "code: message"; code 0 gives the service's message alone.
            Assert.Equal("Twitter API の利用可能回数を超えたため、利用できません。", TwitterErrorResolver.GetMessage(new TwitterError { Code = 88, Message = "Rate limit exceeded" }));
            Assert.Equal("44: x", TwitterErrorResolver.GetMessage(new TwitterError { Code = 44, Message = "x" }));
            Assert.Equal("Sorry, that page does not exist", TwitterErrorResolver.GetMessage(new TwitterError { Code = 0, Message = "Sorry, that page does not exist" }));
        }

        /// <summary>
        /// Each row pairs a leading byte sequence with the format and file extension expected for
        /// it.
        /// </summary>
        [Theory]
        [InlineData(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, ImageHelper.ImageFormat.Png, ".png")]
        [InlineData(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0 }, ImageHelper.ImageFormat.Jpeg, ".jpg")]
        [InlineData(new byte[] { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61 }, ImageHelper.ImageFormat.Gif, ".gif")]
        [InlineData(new byte[] { 0x42, 0x4D, 0x36, 0x00 }, ImageHelper.ImageFormat.Bitmap, ".bmp")]
        [InlineData(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, ImageHelper.ImageFormat.Tiff, ".tif")]
        [InlineData(new byte[] { 0x50, 0x4B, 0x03, 0x04 }, ImageHelper.ImageFormat.Unknown, "")]
        [InlineData(new byte[] { 0x89 }, ImageHelper.ImageFormat.Unknown, "")]
        public void ImageFormatFromHeader(byte[] header, ImageHelper.ImageFormat format, string extension)
        {
            // Unknown maps to an empty extension, and a one-byte header, too short to match any
            // format, gives Unknown without throwing.
            Assert.Equal(format, ImageHelper.GetImageFormat(header));
            Assert.Equal(extension, ImageHelper.GetExtension(format));
        }
    }
}
