// Stands in for Xamarin.Essentials (device APIs only): preferences in a file, screen, browser, share, app data folder.
using Stubs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Key/value settings kept in &lt;AppDataDirectory&gt;/preferences.json, so they last between launches.</summary>
    public static class Preferences
    {
        private static readonly object _lock = new object();
        private static readonly DataContractJsonSerializer _serializer = new DataContractJsonSerializer(
            typeof(Dictionary<string, string>), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static bool Get(string key, bool defaultValue) => bool.Parse(Get(key, defaultValue.ToString()));

        public static string Get(string key, string defaultValue)
        {
            lock (_lock) return Load().TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void Set(string key, bool value) => Set(key, value.ToString());

        public static void Set(string key, string value) => Change(values => values[key] = value);

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            using (var stream = File.OpenRead(FilePath)) return (Dictionary<string, string>)_serializer.ReadObject(stream);
        }

        private static void Change(Action<Dictionary<string, string>> change)
        {
            lock (_lock)
            {
                var values = Load();
                change(values);
                using (var stream = File.Create(FilePath)) _serializer.WriteObject(stream, values);
            }
        }
    }

    /// <summary>The phone's display.</summary>
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    /// <summary>Opens web pages; the device shows the address it would open.</summary>
    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            DeviceScreen.Print("browser", uri);
            return Task.CompletedTask;
        }
    }

    /// <summary>How the browser opens.</summary>
    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    /// <summary>Shares text; the device shows what it would share.</summary>
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceScreen.Print("share", request.Uri);
            return Task.CompletedTask;
        }
    }

    /// <summary>What to share.</summary>
    public class ShareTextRequest
    {
        public string Uri { get; set; }
    }

    /// <summary>The app's data folder: DEVICE_DATA_DIR, else a folder in the temp folder; created on access.</summary>
    public static class FileSystem
    {
        public static string AppDataDirectory =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable("DEVICE_DATA_DIR") ?? Path.Combine(Path.GetTempPath(), "lorveRix-device")).FullName;
    }
}
