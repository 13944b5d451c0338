// Stands in for Android.Content.Res: the app's resources (the head's Resource class, its Resources folder) and the device configuration.
using Android.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.Content.Res
{
    /// <summary>Which way the device is held.</summary>
    public enum Orientation
    {
        Portrait,
        Landscape
    }

    /// <summary>The device configuration the activities see; turning the device changes its Orientation.</summary>
    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
    }

    /// <summary>
    /// The head's resources: ids through its Resource class (nested Layout, Id, String, Style), strings and layouts
    /// from Resources/values and Resources/layout beside the program; a 1080x1920 screen.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        private readonly FieldInfo[] _fields;
        private readonly Dictionary<string, string> _strings;

        internal Resources(Type resourceClass)
        {
            _fields = resourceClass.GetNestedTypes().SelectMany(t => t.GetFields()).ToArray();
            _strings = Directory.GetFiles(Folder("values"), "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements("string"))
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            ViewAssembly = resourceClass.Assembly;
        }

        /// <summary>The running app's resources (set when the device launches it).</summary>
        public static Resources System { get; internal set; }

        public Configuration Configuration { get; } = new Configuration();

        public DisplayMetrics DisplayMetrics => Configuration.Orientation == Orientation.Landscape
            ? new DisplayMetrics { WidthPixels = 1920, HeightPixels = 1080, Density = 3 }
            : new DisplayMetrics { WidthPixels = 1080, HeightPixels = 1920, Density = 3 };

        internal Assembly ViewAssembly { get; }

        public string GetResourceEntryName(int resid) => _fields.First(f => (int)f.GetValue(null) == resid).Name;

        public int GetIdentifier(string name, string defType, string defPackage) =>
            (int)_fields.First(f => f.Name == name && f.DeclaringType.Name.Equals(defType, StringComparison.OrdinalIgnoreCase)).GetValue(null);

        /// <summary>A "@string/name" reference's text; other values as they are.</summary>
        internal string Resolve(string value) => value != null && value.StartsWith("@string/") ? _strings[value.Substring(8)] : value;

        /// <summary>The id a "@+id/name", "@id/name" or "@layout/name" reference names.</summary>
        internal int Reference(string value) => GetIdentifier(value.Substring(value.IndexOf('/') + 1), value.Substring(1, value.IndexOf('/') - 1).TrimStart('+'), null);

        internal string LayoutPath(int id) => Path.Combine(Folder("layout"), GetResourceEntryName(id) + ".xml");

        private static string Folder(string name) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", name);
    }
}
