using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Soarer.Settings
{
    /// <summary>
    /// The mute rules. The lists are observable so that the settings window shows each change at
    /// once; none of them is ever null, also when an older file lacks one or holds null.
    /// </summary>
    public class MuteSettings : ISettings
    {
        public string Version { get; set; }
        public ObservableCollection<RegularExpressionMute> Keywords { get; set; }
        public ObservableCollection<string> Users { get; set; }
        public ObservableCollection<string> Clients { get; set; }
        public ObservableCollection<string> HashTags { get; set; }

        public MuteSettings()
        {
            this.Version = Utilities.ApplicationVersion;
            this.Keywords = new ObservableCollection<RegularExpressionMute>();
            this.Users = new ObservableCollection<string>();
            this.Clients = new ObservableCollection<string>();
            this.HashTags = new ObservableCollection<string>();
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            this.Keywords = this.Keywords ?? new ObservableCollection<RegularExpressionMute>();
            this.Users = this.Users ?? new ObservableCollection<string>();
            this.Clients = this.Clients ?? new ObservableCollection<string>();
            this.HashTags = this.HashTags ?? new ObservableCollection<string>();
        }
    }

    /// <summary>
    /// A muted keyword: a case-sensitive regular expression when RegularExpression is set, else
    /// plain text.
    /// </summary>
    public class RegularExpressionMute
    {
        public string Value { get; set; }
        public bool RegularExpression { get; set; }
    }
}
