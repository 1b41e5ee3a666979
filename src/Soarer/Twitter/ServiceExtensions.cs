/*
 * Adds Twitter API calls that the TweetSharp service lacks, each built the same way: a fresh
 * OAuth-signed RestRequest carrying the service's access token, a RestClient aimed at one
 * endpoint, a synchronous request, and then the raw JSON body read again into the typed result.
 * The two request builders differ only in which consumer key pair from the resources signs the
 * call. SendMedia uses one pair and every other call uses the other. The activity call also splits
 * each activity's mixed targets into statuses and users, and folds repeated favorites and retweets
 * of one tweet into a single entry.
 */
using System.Collections.Generic;
using System.Linq;

using Hammock;
using Hammock.Authentication.OAuth;
using Hammock.Web;

using Newtonsoft.Json.Linq;

using TweetSharp;

namespace Soarer.Twitter
{
    public static class ServiceExtensions
    {
        /// <summary>
        /// Signs with HMAC-SHA1 and the consumer pair whose resource names begin with Official, and
        /// sends the parameters in the Authorization header. The token pair comes from the service,
        /// so the service must already hold an access token.
        /// </summary>
        static RestRequest GetRestRequest(Service service)
        {
            return new RestRequest()
            {
                Credentials = new OAuthCredentials()
                {
                    Type = OAuthType.ProtectedResource,
                    SignatureMethod = OAuthSignatureMethod.HmacSha1,
                    ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                    ConsumerKey = Soarer.Properties.Resources.OfficialConsumerKey,
                    ConsumerSecret = Soarer.Properties.Resources.OfficialConsumerSecret,
                    Token = service.AccessToken.Token,
                    TokenSecret = service.AccessToken.TokenSecret,
                }
            };
        }

        /// <summary>
        /// Matches GetRestRequest except for the consumer key pair, and only SendMedia calls it.
        /// </summary>
        static RestRequest GetSoarerRestRequest(Service service)
        {
            return new RestRequest()
            {
                Credentials = new OAuthCredentials()
                {
                    Type = OAuthType.ProtectedResource,
                    SignatureMethod = OAuthSignatureMethod.HmacSha1,
                    ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                    ConsumerKey = Soarer.Properties.Resources.ConsumerKey,
                    ConsumerSecret = Soarer.Properties.Resources.ConsumerSecret,
                    Token = service.AccessToken.Token,
                    TokenSecret = service.AccessToken.TokenSecret
                }
            };
        }

        public static RestResponse<long> SendMedia(this Service service, string path)
        {
            var request = ServiceExtensions.GetSoarerRestRequest(service);
            var restClient = new RestClient
            {
                Authority = "https://upload.twitter.com/",
                VersionPath = "1.1",
                Path = "media/upload.json",
                Method = WebMethod.Post
            };
            // The form field is named media, and only the file name is sent, so a path like
            // C:\pics\a.png is uploaded as a.png.
            request.AddFile("media", System.IO.Path.GetFileName(path), path);
            var response = restClient.Request<long>(request);
            // The body is read as a JSON object, and only its media_id is kept, as a long,
            // replacing whatever Request<long> stored in ContentEntity.
            response.ContentEntity = JObject.Parse(response.Content).Value<long>("media_id");
            return response;
        }

        public static RestResponse<TwitterFollowingFollowersOf> ListFollowingFollowersOf(this Service service, string screenName)
        {
            var request = GetRestRequest(service);
            var restClient = new RestClient()
            {
                Authority = "https://api.twitter.com/",
                VersionPath = "1.1",
                Path = "friends/following/list.json?screen_name=" + screenName,
                Method = WebMethod.Get
            };
            var response = restClient.Request<TwitterFollowingFollowersOf>(request);
            // The typed request is not relied on for the result: ContentEntity is overwritten by
            // running TweetSharp's serializer over the raw Content.
            JsonSerializer serializer = new JsonSerializer();
            response.ContentEntity = serializer.DeserializeJson<TwitterFollowingFollowersOf>(response.Content);
            return response;
        }

        public static RestResponse<IEnumerable<TwitterStatus>> ListConversation(this Service service, long id)
        {
            var request = GetRestRequest(service);
            var restClient = new RestClient()
            {
                Authority = "https://api.twitter.com/",
                VersionPath = "1.1",
                Path = "conversation/show.json?id=" + id + "&include_entities=true",
                Method = WebMethod.Get
            };
            var response = restClient.Request<IEnumerable<TwitterStatus>>(request);
            JsonSerializer serializer = new JsonSerializer();
            response.ContentEntity = serializer.DeserializeJson<IEnumerable<TwitterStatus>>(response.Content);
            return response;
        }

        public static RestResponse<IEnumerable<long>> ListNoRetweets(this Service service)
        {
            var request = GetRestRequest(service);
            var restClient = new RestClient()
            {
                Authority = "https://api.twitter.com/",
                VersionPath = "1.1",
                Path = "friendships/no_retweets/ids.json",
                Method = WebMethod.Get
            };
            var response = restClient.Request<IEnumerable<long>>(request);
            JsonSerializer serializer = new JsonSerializer();
            response.ContentEntity = serializer.DeserializeJson<IEnumerable<long>>(response.Content);
            return response;
        }

        public static IEnumerable<TwitterActivity> ListActivityAboutMe(this Service service)
        {
            var request = GetRestRequest(service);
            var restClient = new RestClient()
            {
                Authority = "https://api.twitter.com/",
                VersionPath = "i",
                Path = "activity/about_me.json?include_entities=true&count=100&include_cards=true&skip_aggregation=true",
                Method = WebMethod.Get
            };
            var response = restClient.Request<IEnumerable<TwitterActivity>>(request);
            JsonSerializer serializer = new JsonSerializer();
            // The activities are read twice: once through TwitterActivityBase for the fixed
            // fields, and again below as raw JSON, because a target may be a status or a user.
            var ActivityBase = serializer.DeserializeJson<IList<TwitterActivityBase>>(response.Content);
            var activitiesList = new List<TwitterActivity>();

            // If deserialization yields null, an empty list is returned instead.
            if (ActivityBase == null) return activitiesList;

            for (int i = 0; i < ActivityBase.Count(); i++)
            {
                var activity = new TwitterActivity(ActivityBase[i]);
                // The whole body is parsed again on every pass, and element i of this array
                // matches ActivityBase[i] because both come from the same JSON array.
                var jArray = JArray.Parse(response.Content);
                var jToken = JArray.Parse(jArray[i]["targets"].ToString());
                var list = new List<ITwitterModel>();

                for (int n = 0; n < jToken.Count; n++)
                {
                    // A target that has a text key is read as a status, and any other target is
                    // read as a user.
                    if (jToken[n]["text"] != null)
                    {
                        var t = serializer.DeserializeJson<TwitterStatus>(jToken[n].ToString());
                        list.Add(t);
                    }
                    else
                    {
                        var u = serializer.DeserializeJson<TwitterUser>(jToken[n].ToString());
                        list.Add(u);
                    }
                }

                activity.Targets = list;
                // RawSource keeps this activity's own JSON, which the copy constructor does not
                // carry over.
                activity.RawSource = jArray[i].ToString();
                activitiesList.Add(activity);
            }

            // Folds repeats. For the first favorite or retweet of a tweet, each later activity
            // with the same action and tweet id gives its first source to this entry and is
            // removed. For example, [favorite of A by x, retweet of B by y, favorite of A by z]
            // becomes [favorite of A by x and z, retweet of B by y]. Only entries after i are
            // removed, so i stays valid as the list shrinks.
            for (int i = 0; i < activitiesList.Count; i++)
            {
                if (activitiesList[i].Action == "favorite")
                {
                    // Favorites compare the first element of Targets, cast to a status. Skip(i)
                    // includes the current entry, which is why it is removed from the match list
                    // next.
                    var list = activitiesList.Skip(i).Where(activity => activity.Action == "favorite").Where(activity => ((TwitterStatus)activity.Targets[0]).Id == ((TwitterStatus)activitiesList[i].Targets[0]).Id).ToList();
                    list.Remove(activitiesList[i]);

                    foreach (var item in list) activitiesList[i].Sources.Add(item.Sources[0]);

                    for (int n = list.Count - 1; n >= 0; n--) activitiesList.Remove(list[n]);
                }

                if (activitiesList[i].Action == "retweet")
                {
                    // Retweets match through TargetObjects rather than Targets.
                    var list = activitiesList.Skip(i).Where(activity => activity.Action == "retweet").Where(activity => activity.TargetObjects[0].Id == activitiesList[i].TargetObjects[0].Id).ToList();
                    list.Remove(activitiesList[i]);

                    foreach (var item in list) activitiesList[i].Sources.Add(item.Sources[0]);

                    for (int n = list.Count - 1; n >= 0; n--) activitiesList.Remove(list[n]);
                }
            }

            return activitiesList;
        }
    }
}
