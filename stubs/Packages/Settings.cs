// Stands in for Xam.Plugins.Settings (Plugin.Settings): CrossSettings.Current keeps values in an XML file,
// as a phone keeps an app's preferences. Folder: $ELNEREN_HOME/settings, else <LocalApplicationData>/ElneRen/settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null);
        bool AddOrUpdateValue<T>(string key, T value, string fileName = null);
        void Remove(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();
    }

    public class SettingsImplementation : ISettings
    {
        readonly Dictionary<string, Dictionary<string, string>> files = new Dictionary<string, Dictionary<string, string>>();

        public static string SettingsFolder
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("ELNEREN_HOME");
                if (string.IsNullOrEmpty(home))
                    home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ElneRen");
                return Path.Combine(home, "settings");
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue, string fileName = null)
        {
            lock (files)
            {
                if (!Load(fileName, out _).TryGetValue(key, out string text))
                    return defaultValue;
                try
                {
                    if (typeof(T) == typeof(DateTime))
                        return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
                {
                    // Stored under another type (e.g. "S" read as a bool): not a value of the asked type.
                    return defaultValue;
                }
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value, string fileName = null)
        {
            lock (files)
            {
                var values = Load(fileName, out string path);
                // Every value is kept as invariant text, a DateTime in round-trip "o" form, and a
                // null value removes the key. Plugin.Settings on Android writes typed values into
                // SharedPreferences instead.
                if (value == null)
                    values.Remove(key);
                else if (value is DateTime date)
                    values[key] = date.ToString("o", CultureInfo.InvariantCulture);
                else
                    values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                Save(values, path);
                return true;
            }
        }

        public void Remove(string key, string fileName = null)
        {
            lock (files)
            {
                var values = Load(fileName, out string path);
                if (values.Remove(key))
                    Save(values, path);
            }
        }

        // One file per name, like a phone's named preference files; null is the app's default file.
        Dictionary<string, string> Load(string fileName, out string path)
        {
            path = Path.Combine(SettingsFolder, (fileName ?? "preferences") + ".xml");
            if (!files.TryGetValue(path, out var values))
            {
                values = File.Exists(path)
                    ? XDocument.Load(path).Root.Elements("string").ToDictionary(e => (string)e.Attribute("name"), e => e.Value)
                    : new Dictionary<string, string>();
                files[path] = values;
            }
            return values;
        }

        static void Save(Dictionary<string, string> values, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XDocument(new XElement("map", values.Select(kv => new XElement("string", new XAttribute("name", kv.Key), kv.Value)))).Save(path);
        }
    }
}
