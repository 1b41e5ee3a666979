using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Soarer.Settings
{
    public static class Utilities
    {
        /// <summary>
        /// "major.minor" of the assembly version, so that it parses with double.Parse.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                var version = typeof(Utilities).Assembly.GetName().Version;
                return version.Major + "." + version.Minor;
            }
        }

        /// <summary>
        /// The folder of Soarer.exe, with no trailing separator.
        /// </summary>
        public static string StartupPath
        {
            get { return Path.GetDirectoryName(typeof(Utilities).Assembly.Location); }
        }

        public static string GetOperatingSystemVersion()
        {
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)");
        }

        /// <summary>
        /// Reads name.json in the folder of Soarer.exe, which App makes the current folder, where
        /// ReportException and Updater look too, plain or encrypted for the current user. A missing
        /// or unreadable file gives a new T.
        /// </summary>
        public static T LoadSettings<T>(string name) where T : ISettings, new()
        {
            try
            {
                var bytes = File.ReadAllBytes(Path.Combine(StartupPath, name + ".json"));
                var text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
                // Plain settings are a JSON object; anything else is taken as encrypted.
                if (!text.StartsWith("{"))
                {
                    text = Encoding.UTF8.GetString(ProtectedData.Unprotect(bytes, null, DataProtectionScope.CurrentUser));
                }
                var settings = JsonConvert.DeserializeObject<T>(text);
                return settings == null ? new T() : settings;
            }
            catch
            {
                return new T();
            }
        }

        /// <summary>
        /// Writes the settings to name.json in the folder of Soarer.exe (the type name when no name
        /// is given), encrypted with the current user's key when encrypt is set. Null is not saved.
        /// </summary>
        public static void SaveSettings(ISettings settings, bool encrypt = false, string name = null)
        {
            if (settings == null)
            {
                return;
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(settings, Formatting.Indented));
            if (encrypt)
            {
                bytes = ProtectedData.Protect(bytes, null, DataProtectionScope.CurrentUser);
            }
            File.WriteAllBytes(Path.Combine(StartupPath, (name ?? settings.GetType().Name) + ".json"), bytes);
        }
    }
}
