// Stand-in for BepInEx's configuration: a .cfg file of [Section] headers, "## description"
// comments and "Key = Value" lines. Values read from the file that no Bind has claimed wait as
// orphaned entries, and are written back on every save.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    public sealed record ConfigDefinition(string Section, string Key);

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; internal set; }
        public string Description { get; internal set; }
        internal ConfigFile File { get; set; }

        internal abstract string GetSerializedValue();
        internal abstract void SetSerializedValue(string text);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        public T DefaultValue { get; internal set; }

        /// <summary>
        /// Setting the value saves the file.
        /// </summary>
        public T Value
        {
            get => m_value;
            set
            {
                m_value = value;
                // Unlike BepInEx, which raises SettingChanged only when the value really changes
                // and saves only while SaveOnConfigSet is on, this stub raises no event and saves
                // on every set, even of the same value.
                File.Save();
            }
        }

        internal void Load(T value)
        {
            m_value = value;
        }

        internal override string GetSerializedValue()
        {
            return ConfigFile.ToText(m_value);
        }

        internal override void SetSerializedValue(string text)
        {
            m_value = (T)ConfigFile.FromText(text, typeof(T));
        }
    }

    public class ConfigFile
    {
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> Entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();

        public string ConfigFilePath { get; }

        private Dictionary<ConfigDefinition, string> OrphanedEntries { get; } = new Dictionary<ConfigDefinition, string>();

        public ICollection<ConfigDefinition> Keys => Entries.Keys;

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            Reload();
            if (saveOnInit)
            {
                Save();
            }
        }

        /// <summary>
        /// Returns the entry already bound under that section and key, or binds a new one that
        /// takes the file's value when one waits; then saves the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            ConfigDefinition definition = new ConfigDefinition(section, key);
            if (Entries.TryGetValue(definition, out ConfigEntryBase existing))
            {
                return (ConfigEntry<T>)existing;
            }
            ConfigEntry<T> entry = new ConfigEntry<T> { Definition = definition, Description = description, DefaultValue = defaultValue, File = this };
            entry.Load(defaultValue);
            if (OrphanedEntries.TryGetValue(definition, out string text))
            {
                entry.SetSerializedValue(text);
                OrphanedEntries.Remove(definition);
            }
            Entries[definition] = entry;
            // BepInEx saves here only while SaveOnConfigSet is on; this stub always saves.
            Save();
            return entry;
        }

        public bool TryGetEntry<T>(string section, string key, out ConfigEntry<T> entry)
        {
            Entries.TryGetValue(new ConfigDefinition(section, key), out ConfigEntryBase found);
            entry = found as ConfigEntry<T>;
            return entry != null;
        }

        /// <summary>
        /// Reads the file again: bound entries take its values, the others wait as orphans.
        /// </summary>
        public void Reload()
        {
            OrphanedEntries.Clear();
            if (!System.IO.File.Exists(ConfigFilePath))
            {
                return;
            }
            string section = "";
            foreach (string rawLine in System.IO.File.ReadAllLines(ConfigFilePath))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }
                int equals = line.IndexOf('=');
                if (line.StartsWith("#") || equals < 0)
                {
                    continue;
                }
                ConfigDefinition definition = new ConfigDefinition(section, line.Substring(0, equals).Trim());
                string text = Unescape(line.Substring(equals + 1).Trim());
                if (Entries.TryGetValue(definition, out ConfigEntryBase entry))
                {
                    entry.SetSerializedValue(text);
                }
                else
                {
                    OrphanedEntries[definition] = text;
                }
            }
        }

        /// <summary>
        /// Writes every entry and every orphan, grouped by section.
        /// </summary>
        public void Save()
        {
            // BepInEx also writes a header and "# Setting type" and "# Default value" comment
            // lines for each entry; this stub writes only the description and the key with its
            // value.
            var lines = Entries.Values.Select(e => (e.Definition, Description: e.Description, Text: e.GetSerializedValue()))
                .Concat(OrphanedEntries.Select(o => (Definition: o.Key, Description: (string)null, Text: o.Value)));
            StringBuilder output = new StringBuilder();
            foreach (var section in lines.GroupBy(l => l.Definition.Section))
            {
                output.AppendLine("[" + section.Key + "]").AppendLine();
                foreach (var line in section)
                {
                    if (line.Description != null)
                    {
                        output.AppendLine("## " + Escape(line.Description));
                    }
                    output.AppendLine(line.Definition.Key + " = " + Escape(line.Text)).AppendLine();
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            System.IO.File.WriteAllText(ConfigFilePath, output.ToString());
        }

        internal static string ToText(object value)
        {
            return value is bool b ? (b ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        internal static object FromText(string text, Type type)
        {
            return type == typeof(string) ? text : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r");
        }

        private static string Unescape(string text)
        {
            StringBuilder output = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    char next = text[++i];
                    output.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next);
                }
                else
                {
                    output.Append(text[i]);
                }
            }
            return output.ToString();
        }
    }
}
