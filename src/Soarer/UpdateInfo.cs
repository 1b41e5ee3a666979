/*
 * Holds the update-check JSON reply: a version compared as a number, a name, download URI, change
 * log and message.
 */
using System;
using System.Media;
using System.Windows;

using Newtonsoft.Json;

using Soarer.Properties;
using Soarer.Settings;

using TaskDialogInterop;

namespace Soarer
{
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string Name { get; set; }
        public string Uri { get; set; }
        public string ChangeLog { get; set; }
        public string Message { get; set; }
    }
}
