/*
 * Defines the option enums stored in settings (date display, position, quote-retweet style,
 * separator, shortcut key, theme) and the ISettings contract that requires a version string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Soarer.Twitter;
using TweetSharp;

namespace Soarer.Settings {
    /// <summary>
    /// StringEnumConverter writes these members by name in JSON, so renaming a member makes
    /// previously saved values fail to map back.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DateTimeType {
        RelativeTime,
        AbsoluteTime
    }

    public interface ISettings {
        string Version { get; set; }
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum PositionType {
        None,
        Start,
        End
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum QuoteRTType {
        Quotes,
        RTWithComments,
        ViaUser
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SeparatorType {
        None,
        HalfWidthSpace,
        FullWidthSpace,
        LineBreak
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ShortcutKeyType {
        None,
        Enter,
        CtrlEnter,
        ShiftEnter
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ThemeType {
        Light,
        Dark,
        Custom
    }
}
