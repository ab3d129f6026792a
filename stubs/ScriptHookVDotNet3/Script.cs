// Stand-in for ScriptHookVDotNet v3's GTA.Script and GTA.ScriptSettings. The script host
// (stubs/ScriptHost) raises the events; ScriptSettings really reads and writes an ini file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyDown;
        public event EventHandler Aborted;

        /// <summary>Ends the current frame and moves the game clock on by the given time.</summary>
        public static void Wait(int ms) => Game.EndFrame(ms);

        /// <summary>
        /// Tick is raised only by the host; Wait returns at once without yielding, unlike
        /// ScriptHookVDotNet, where it pauses the script while the game runs frames.
        /// </summary>
        internal void RaiseTick() => Tick?.Invoke(this, EventArgs.Empty);

        internal void RaiseKeyDown(Keys key) => KeyDown?.Invoke(this, new KeyEventArgs(key));

        internal void RaiseAborted() => Aborted?.Invoke(this, EventArgs.Empty);
    }

    public sealed class ScriptSettings
    {
        private readonly string _path;
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private ScriptSettings(string path) { _path = path; }

        public static ScriptSettings Load(string path)
        {
            var settings = new ScriptSettings(path);
            if (!File.Exists(path)) return settings;
            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (line.Contains("="))
                    settings.Set(section, line.Substring(0, line.IndexOf('=')).Trim(), line.Substring(line.IndexOf('=') + 1).Trim());
            }
            return settings;
        }

        /// <summary>The value under the key, or the default when the key is missing or its value does not parse.</summary>
        public T GetValue<T>(string section, string name, T defaultValue)
        {
            if (!_sections.TryGetValue(section, out var keys) || !keys.TryGetValue(name, out string value))
                return defaultValue;
            try
            {
                return typeof(T).IsEnum
                    ? (T)Enum.Parse(typeof(T), value, true)
                    : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                return defaultValue;
            }
        }

        public void SetValue<T>(string section, string name, T value) =>
            Set(section, name, Convert.ToString(value, CultureInfo.InvariantCulture));

        public bool Save()
        {
            File.WriteAllLines(_path, _sections.SelectMany(s =>
                new[] { "[" + s.Key + "]" }.Concat(s.Value.Select(k => k.Key + "=" + k.Value)).Concat(new[] { "" })));
            return true;
        }

        private void Set(string section, string name, string value)
        {
            if (!_sections.TryGetValue(section, out var keys))
                _sections[section] = keys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            keys[name] = value;
        }
    }
}
