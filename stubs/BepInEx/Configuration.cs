// Stand-in for BepInEx: config entries, .cfg file reading/writing and value converters. Not BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key) { Section = section; Key = key; }

        public bool Equals(ConfigDefinition other) => other is not null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? Array.Empty<object>();
        }
    }

    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }
        protected AcceptableValueBase(Type valueType) { ValueType = valueType; }
        public abstract object Clamp(object value);
        public abstract string ToDescriptionString();
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public virtual T MinValue { get; }
        public virtual T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            if (minValue.CompareTo(maxValue) > 0) throw new ArgumentException("minValue has to be lower than maxValue");
            (MinValue, MaxValue) = (minValue, maxValue);
        }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override string ToDescriptionString() =>
            FormattableString.Invariant($"# Acceptable value range: From {MinValue} to {MaxValue}");
    }

    public abstract class ConfigEntryBase
    {
        internal static readonly ManualLogSource Log = new ManualLogSource("BepInEx");
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType,
            object defaultValue, ConfigDescription configDescription)
        {
            (ConfigFile, Definition, SettingType, DefaultValue) = (configFile, definition, settingType, defaultValue);
            Description = configDescription ?? new ConfigDescription("");
        }

        public string GetSerializedValue() => TomlTypeConverter.ConvertToString(BoxedValue, SettingType);

        public void SetSerializedValue(string value)
        {
            try { BoxedValue = TomlTypeConverter.ConvertToValue(value, SettingType); }
            catch (Exception e)
            {
                Log.LogWarning($"Config value of setting \"{Definition}\" could not be parsed and will be ignored. Reason: {e.Message}; Value: {value}");
            }
        }

        internal void WriteDescription(StreamWriter writer)
        {
            if (Description.Description.Length > 0)
                foreach (var line in Description.Description.Split('\n'))
                    writer.WriteLine("## " + line.TrimEnd('\r'));
            writer.WriteLine("# Setting type: " + SettingType.Name);
            writer.WriteLine("# Default value: " + TomlTypeConverter.ConvertToString(DefaultValue, SettingType));
            if (Description.AcceptableValues != null)
                writer.WriteLine(Description.AcceptableValues.ToDescriptionString());
            else if (SettingType.IsEnum)
                writer.WriteLine("# Acceptable values: " + string.Join(", ", Enum.GetNames(SettingType)));
        }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        T _value;
        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue, ConfigDescription configDescription)
            : base(configFile, definition, typeof(T), defaultValue, configDescription)
        {
            _value = ClampValue(defaultValue);
        }

        T ClampValue(T value) => Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;

        public T Value
        {
            get => _value;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                ConfigFile.OnSettingChanged();
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    public class ConfigFile
    {
        readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        readonly Dictionary<ConfigDefinition, string> _orphans = new Dictionary<ConfigDefinition, string>();
        readonly BepInPlugin _owner;
        int _noSave; // > 0 while reloading/binding: no save per changed value

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;
        public ICollection<ConfigDefinition> Keys => _entries.Keys;
        public ICollection<ConfigEntryBase> Values => _entries.Values;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            _owner = ownerMetadata;
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            if (!TomlTypeConverter.CanConvert(typeof(T)))
                throw new ArgumentException($"Type {typeof(T)} is not supported by the config system.");
            var definition = new ConfigDefinition(section, key);
            if (_entries.TryGetValue(definition, out var existing))
                return existing as ConfigEntry<T> ?? throw new ArgumentException(
                    $"The setting {definition} is already bound with type {existing.SettingType.Name}, not {typeof(T).Name}");

            var entry = new ConfigEntry<T>(this, definition, defaultValue, configDescription);
            _entries[definition] = entry;
            if (_orphans.Remove(definition, out var raw))
            {
                _noSave++;
                entry.SetSerializedValue(raw);
                _noSave--;
            }
            if (SaveOnConfigSet) Save();
            return entry;
        }

        public void Reload()
        {
            var lines = File.ReadAllLines(ConfigFilePath);
            _orphans.Clear();
            string section = "";
            _noSave++;
            foreach (var rawLine in lines)
            {
                string line = rawLine.Trim();
                if (line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                var def = new ConfigDefinition(section, line.Substring(0, eq).Trim());
                string value = line.Substring(eq + 1).Trim();
                if (_entries.TryGetValue(def, out var entry)) entry.SetSerializedValue(value);
                else _orphans[def] = value;
            }
            _noSave--;
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            using var writer = new StreamWriter(ConfigFilePath, false, new UTF8Encoding(false));
            if (_owner != null)
            {
                writer.WriteLine($"## Settings file was created by plugin {_owner.Name} v{_owner.Version}");
                writer.WriteLine($"## Plugin GUID: {_owner.GUID}");
            }
            var all = _entries.Select(e => (def: e.Key, entry: e.Value, raw: (string)null))
                .Concat(_orphans.Select(o => (def: o.Key, entry: (ConfigEntryBase)null, raw: o.Value)));
            foreach (var section in all.GroupBy(x => x.def.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                writer.WriteLine();
                writer.WriteLine($"[{section.Key}]");
                writer.WriteLine();
                foreach (var (def, entry, raw) in section.OrderBy(x => x.def.Key, StringComparer.Ordinal))
                {
                    entry?.WriteDescription(writer);
                    writer.WriteLine($"{def.Key} = {(entry != null ? entry.GetSerializedValue() : raw)}");
                    writer.WriteLine();
                }
            }
        }

        internal void OnSettingChanged()
        {
            if (SaveOnConfigSet && _noSave == 0) Save();
        }
    }

    public class TypeConverter
    {
        public Func<object, Type, string> ConvertToString { get; set; }
        public Func<string, Type, object> ConvertToObject { get; set; }
    }

    public static class TomlTypeConverter
    {
        static readonly TypeConverter Number = new TypeConverter
        {
            ConvertToString = (o, _) => Convert.ToString(o, CultureInfo.InvariantCulture),
            ConvertToObject = (s, type) => Convert.ChangeType(s, type, CultureInfo.InvariantCulture),
        };
        static readonly Dictionary<Type, TypeConverter> Converters = new Dictionary<Type, TypeConverter>
        {
            [typeof(string)] = new TypeConverter { ConvertToString = (o, t) => Escape((string)o), ConvertToObject = (s, t) => Unescape(s) },
            [typeof(bool)] = new TypeConverter { ConvertToString = (o, t) => (bool)o ? "true" : "false", ConvertToObject = (s, t) => bool.Parse(s) },
            [typeof(int)] = Number,
            [typeof(float)] = Number,
            [typeof(double)] = Number,
            [typeof(Enum)] = new TypeConverter { ConvertToString = (o, t) => o.ToString(), ConvertToObject = (s, t) => Enum.Parse(t, s, true) },
            [typeof(Color)] = new TypeConverter
            {
                ConvertToString = (o, t) => ColorUtility.ToHtmlStringRGBA((Color)o),
                ConvertToObject = (s, t) => ColorUtility.TryParseHtmlString("#" + s.Trim('"', ' ', '#'), out var c) ? c
                    : throw new FormatException("Invalid color string, expected hex #RRGGBBAA"),
            },
        };

        public static string ConvertToString(object value, Type valueType) => GetConverter(valueType).ConvertToString(value, valueType);

        public static object ConvertToValue(string value, Type valueType) => GetConverter(valueType).ConvertToObject(value, valueType);

        public static TypeConverter GetConverter(Type valueType) =>
            Converters.TryGetValue(valueType.IsEnum ? typeof(Enum) : valueType, out var c) ? c : null;

        public static bool AddConverter(Type type, TypeConverter converter)
        {
            if (CanConvert(type)) { ConfigEntryBase.Log.LogWarning("Tried to add a TomlConverter when one already exists for type " + type.FullName); return false; }
            Converters.Add(type, converter);
            return true;
        }

        public static bool CanConvert(Type type) => GetConverter(type) != null;

        // Backslash escapes: Raw[i] is written as '\\' + Esc[i].
        const string Raw = "\\\n\t\r\"\a\b\f\v\0", Esc = "\\ntr\"abfv0";

        static string Escape(string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s ?? "") { int i = Raw.IndexOf(c); if (i >= 0) sb.Append('\\').Append(Esc[i]); else sb.Append(c); }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                int k = s[i] == '\\' && i + 1 < s.Length ? Esc.IndexOf(s[i + 1]) : -1;
                if (k >= 0) { sb.Append(Raw[k]); i++; } else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
