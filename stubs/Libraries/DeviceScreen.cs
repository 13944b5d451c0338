// Stands in for the phone's screen: the text lines the stand-in libraries show (dialogs, toasts, browser, share, crash log).
using System;
using System.Collections.Generic;

namespace Stubs
{
    /// <summary>The device's text screen: prints each line to the console and keeps it.</summary>
    public static class DeviceScreen
    {
        private static readonly List<string> _lines = new List<string>();

        public static List<string> Lines
        {
            get { lock (_lines) return new List<string>(_lines); }
        }

        public static void Print(string kind, string text)
        {
            var line = $"[{kind}] {text}";
            lock (_lines) _lines.Add(line);
            Console.Out.WriteLine(line);
        }

        public static void Clear()
        {
            lock (_lines) _lines.Clear();
        }
    }
}
