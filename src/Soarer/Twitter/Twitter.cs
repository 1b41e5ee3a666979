/*
 * Defines notification event kinds, log-in states, the supported web services and the
 * account-switching contract; each enum starts with a member at zero as its default.
 */
namespace Soarer.Twitter {
    public enum EventType {
        None,
        Reply,
        Favorite,
        Retweet,
        Follow,
        ListMemberAdded,
    }

    interface IAccount {
        /// <summary>
        /// forceStream defaults to false, so callers pass true only when the stream must be forced.
        /// </summary>
        void SwitchAccount(int index, bool forceStream = false);
        void RefreshAccountMenu(System.Windows.Window window = null, int? current = null);
    }

    public enum LogInStatus {
        None,
        Processing,
        Succeeded,
        Failed,
        Registering
    }

    public enum WebService {
        None,
        Twitter,
        Twitpic,
        Twipple,
        Photozou,
        Yfrog,
        Instagram,
        NicoSeiga,
        Mobypicture,
        Gayzo,
        Tumblr,
        YouTube,
        NicoVideo,
        NicoVideoApi,
        TwitCasting,
        TwitCastingShortened,
        OgpServices,
        Vine
    }
}
