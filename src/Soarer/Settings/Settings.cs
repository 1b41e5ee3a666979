/*
 * Holds the application's user preferences as a tree of plain property classes grouped into
 * General, View and Format sections. The constructor fills every section with default values and
 * stamps the running application version. Clone makes a deep copy by writing the whole tree with
 * DataContractSerializer into memory and reading it back. Because the copy is rebuilt from
 * serialized data, it shares no nested section objects with the original, so edits to the copy
 * leave the original untouched.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Soarer.Settings {
    [Serializable]
    public class Settings : ICloneable, ISettings {
        public string Version { get; set; }
        public General General { get; set; }
        public View View { get; set; }
        public Format Format { get; set; }
       
        public Settings() {
            // Each new instance is stamped with the running application's version, not with the
            // version of any settings it may later be loaded over.
            Version = Utilities.ApplicationVersion;
            General = new General() {                                                       // General
                AutoUpdate = true, AutoCloseTweetWindow = true, EncryptAccountSettings = false,
                Template = new Template() { Position = PositionType.None, Separator = SeparatorType.None, Text = null },
                ImageDirectory = "Shell:Desktop"
            };
            View = new View() {                                                             // View
                Theme = ThemeType.Light,
                Timeline = new Timeline() {
                    Font = new Font() { Name = "メイリオ", Size = 12 },
                    Icon = new Icon() { Size = 44 }, ShowThumbnail = true, WindowPlacement = new WINDOWPLACEMENT(), AlwaysOnTop = false
                },
                NewTweet = new NewTweet() { Font = new Font() { Name = "メイリオ", Size = 12 }, WindowPlacement = new WINDOWPLACEMENT(), AlwaysOnTop = false, ShortcutKey = ShortcutKeyType.CtrlEnter }
            };
            Format = new Format() {                                                         // Format
                QuoteRT = QuoteRTType.Quotes, DateTime = DateTimeType.RelativeTime,
                NowPlaying = new NowPlaying() { 
                    Text = "｜Music：{MUSIC}\n｜Artist：{ARTIST}\n｜Album：{ALBUM}\n#nowplaying\n", Artwork = true
                }
            };
        }

        /// <summary>
        /// Returns a deep copy typed as object, so callers must cast the result back to Settings.
        /// </summary>
        public object Clone() {
            using (var ms = new MemoryStream()) {
                // Every type reachable from Settings must stay serializable by this serializer, or
                // WriteObject throws when a new nested type is added.
                var serializer = new DataContractSerializer(typeof(Settings));
                serializer.WriteObject(ms, this);
                // Rewinding is required because WriteObject leaves the position at the end, and
                // reading from there would find no data.
                ms.Position = 0;
                return serializer.ReadObject(ms);
            }
        }
    }

    [Serializable()]
    public class Template {
        public PositionType Position { get; set; }
        public SeparatorType Separator { get; set; }
        public string Text { get; set; }
    }

    [Serializable()]
    public class General {
        public bool AutoUpdate { get; set; }
        public bool AutoCloseTweetWindow { get; set; }
        public bool EncryptAccountSettings { get; set; }
        public Template Template { get; set; }
        public string ImageDirectory { get; set; }
    }

    [Serializable()]
    public class Font {
        public string Name { get; set; }
        public double Size { get; set; }
    }

    [Serializable()]
    public class Icon {
        public int Size { get; set; }
    }

    [Serializable()]
    public class Timeline {
        public Font Font { get; set; }
        public Icon Icon { get; set; }
        public bool ShowThumbnail { get; set; }
        public bool AlwaysOnTop { get; set; }
        public WINDOWPLACEMENT WindowPlacement { get; set; }
    }

    [Serializable()]
    public class NewTweet {
        public Font Font { get; set; }
        public bool AlwaysOnTop { get; set; }
        public WINDOWPLACEMENT WindowPlacement { get; set; }
        public ShortcutKeyType ShortcutKey { get; set; }
    }

    [Serializable()]
    public class View {
        public ThemeType Theme { get; set; }
        public Timeline Timeline { get; set; }
        public NewTweet NewTweet { get; set; }
    }

    [Serializable()]
    public class NowPlaying {
        public bool Artwork { get; set; }
        public string Text { get; set; }
    }

    [Serializable()]
    public class Format {
        public QuoteRTType QuoteRT { get; set; }
        public DateTimeType DateTime { get; set; }
        public NowPlaying NowPlaying { get; set; }
    }
}
