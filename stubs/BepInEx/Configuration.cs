// Stand-in for BepInEx: config entries, .cfg file reading/writing and value converters. Not BepInEx's code.
using System;
using System.Collections;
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
        static readonly char[] Invalid = { '=', '\n', '\t', '\\', '"', '[', ']' };
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key) { Section = Check(section, nameof(section)); Key = Check(key, nameof(key)); }

        static string Check(string s, string name) =>
            s == null ? throw new ArgumentNullException(name)
            : s != s.Trim() || s.IndexOfAny(Invalid) >= 0 ? throw new ArgumentException($"Invalid {name} '{s}': no edge whitespace or any of = \\n \\t \\ \" [ ]", name)
            : s;

        public bool Equals(ConfigDefinition other) => other is not null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public static bool operator ==(ConfigDefinition a, ConfigDefinition b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ConfigDefinition a, ConfigDefinition b) => !(a == b);
        public override string ToString() => Section + "." + Key;
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }
        public static ConfigDescription Empty { get; } = new ConfigDescription("");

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
        public abstract bool IsValid(object value);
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

        public override bool IsValid(object value) => MinValue.CompareTo(value) <= 0 && MaxValue.CompareTo(value) >= 0;
        public override string ToDescriptionString() =>
            FormattableString.Invariant($"# Acceptable value range: From {MinValue} to {MaxValue}");
    }

    public class AcceptableValueList<T> : AcceptableValueBase where T : IEquatable<T>
    {
        public virtual T[] AcceptableValues { get; }

        public AcceptableValueList(params T[] acceptableValues) : base(typeof(T))
        {
            if (acceptableValues == null || acceptableValues.Length == 0)
                throw new ArgumentException("At least one acceptable value is needed", nameof(acceptableValues));
            AcceptableValues = acceptableValues;
        }

        public override object Clamp(object value) => IsValid(value) ? value : AcceptableValues[0];
        public override bool IsValid(object value) => value is T v && AcceptableValues.Any(x => x.Equals(v));
        public override string ToDescriptionString() =>
            "# Acceptable values: " + string.Join(", ", AcceptableValues.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
    }

    public sealed class SettingChangedEventArgs : EventArgs
    {
        public ConfigEntryBase ChangedSetting { get; }
        public SettingChangedEventArgs(ConfigEntryBase changedSetting) { ChangedSetting = changedSetting; }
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
            Description = configDescription ?? ConfigDescription.Empty;
            if (Description.AcceptableValues != null && !SettingType.IsAssignableFrom(Description.AcceptableValues.ValueType))
                throw new ArgumentException("AcceptableValues.ValueType and SettingType don't match");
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

        protected T ClampValue<T>(T value) =>
            Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;

        protected void OnSettingChanged(object sender) => ConfigFile.OnSettingChanged(sender, this);

        public void WriteDescription(StreamWriter writer)
        {
            if (!string.IsNullOrEmpty(Description.Description))
                foreach (var line in Description.Description.Split('\n'))
                    writer.WriteLine("## " + line.TrimEnd('\r'));
            writer.WriteLine("# Setting type: " + SettingType.Name);
            writer.WriteLine("# Default value: " + TomlTypeConverter.ConvertToString(DefaultValue, SettingType));
            if (Description.AcceptableValues != null)
                writer.WriteLine(Description.AcceptableValues.ToDescriptionString());
            else if (SettingType.IsEnum)
            {
                writer.WriteLine("# Acceptable values: " + string.Join(", ", Enum.GetNames(SettingType)));
                if (SettingType.IsDefined(typeof(FlagsAttribute), false))
                    writer.WriteLine("# Multiple values can be set at the same time by separating them with , (e.g. Debug, Warning)");
            }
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

        public T Value
        {
            get => _value;
            set
            {
                value = ClampValue(value);
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
                OnSettingChanged(this);
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
        public override string ToString() => $"{Definition} = {GetSerializedValue()}";
    }

    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        readonly object _lock = new object();
        readonly Dictionary<ConfigDefinition, ConfigEntryBase> _entries = new Dictionary<ConfigDefinition, ConfigEntryBase>();
        readonly Dictionary<ConfigDefinition, string> _orphans = new Dictionary<ConfigDefinition, string>();
        readonly BepInPlugin _owner;
        int _noSave; // > 0 while reloading/binding: no save per changed value

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;
        public event EventHandler<SettingChangedEventArgs> SettingChanged;
        public event EventHandler ConfigReloaded;

        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata = null)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            _owner = ownerMetadata;
            if (File.Exists(ConfigFilePath)) Reload();
            else if (saveOnInit) Save();
        }

        // Dictionary-like access
        public int Count { get { lock (_lock) return _entries.Count; } }
        public ICollection<ConfigDefinition> Keys { get { lock (_lock) return _entries.Keys.ToList(); } }
        public ICollection<ConfigEntryBase> Values { get { lock (_lock) return _entries.Values.ToList(); } }
        public IReadOnlyDictionary<ConfigDefinition, string> OrphanedEntries { get { lock (_lock) return new Dictionary<ConfigDefinition, string>(_orphans); } }
        public bool ContainsKey(ConfigDefinition key) { lock (_lock) return _entries.ContainsKey(key); }
        public bool Remove(ConfigDefinition key) { lock (_lock) return _entries.Remove(key); }
        public void Clear() { lock (_lock) _entries.Clear(); }
        public ConfigEntryBase this[ConfigDefinition key] { get { lock (_lock) return _entries[key]; } }
        public ConfigEntryBase this[string section, string key] => this[new ConfigDefinition(section, key)];
        public bool TryGetValue(ConfigDefinition key, out ConfigEntryBase entry) { lock (_lock) return _entries.TryGetValue(key, out entry); }

        public bool TryGetEntry<T>(ConfigDefinition key, out ConfigEntry<T> entry)
        { lock (_lock) return (entry = _entries.TryGetValue(key, out var e) ? e as ConfigEntry<T> : null) != null; }

        public bool TryGetEntry<T>(string section, string key, out ConfigEntry<T> entry) =>
            TryGetEntry(new ConfigDefinition(section, key), out entry);

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() { lock (_lock) return _entries.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            Bind(new ConfigDefinition(section, key), defaultValue, configDescription);

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(new ConfigDefinition(section, key), defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            if (!TomlTypeConverter.CanConvert(typeof(T)))
                throw new ArgumentException($"Type {typeof(T)} is not supported by the config system. Supported types: " +
                                            string.Join(", ", TomlTypeConverter.GetSupportedTypes().Select(t => t.Name)));
            lock (_lock)
            {
                if (_entries.TryGetValue(configDefinition, out var existing))
                    return existing as ConfigEntry<T> ?? throw new ArgumentException(
                        $"The setting {configDefinition} is already bound with type {existing.SettingType.Name}, not {typeof(T).Name}");

                var entry = new ConfigEntry<T>(this, configDefinition, defaultValue, configDescription);
                _entries[configDefinition] = entry;
                if (_orphans.TryGetValue(configDefinition, out var raw))
                {
                    _noSave++;
                    try { entry.SetSerializedValue(raw); } finally { _noSave--; }
                    _orphans.Remove(configDefinition);
                }
                if (SaveOnConfigSet) Save();
                return entry;
            }
        }

        public void Reload()
        {
            lock (_lock)
            {
                _orphans.Clear();
                string section = "";
                _noSave++;
                try
                {
                    foreach (var rawLine in File.ReadAllLines(ConfigFilePath))
                    {
                        string line = rawLine.Trim();
                        if (line.Length == 0 || line.StartsWith("#")) continue;
                        if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                        int eq = line.IndexOf('=');
                        if (eq < 0) continue;
                        ConfigDefinition def;
                        try { def = new ConfigDefinition(section, line.Substring(0, eq).Trim()); }
                        catch (ArgumentException) { continue; }
                        string value = line.Substring(eq + 1).Trim();
                        if (_entries.TryGetValue(def, out var entry)) entry.SetSerializedValue(value);
                        else _orphans[def] = value;
                    }
                }
                finally { _noSave--; }
            }
            ConfigReloaded?.Invoke(this, EventArgs.Empty);
        }

        public void Save()
        {
            lock (_lock)
            {
                string dir = Path.GetDirectoryName(ConfigFilePath);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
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
        }

        internal void OnSettingChanged(object sender, ConfigEntryBase changedEntry)
        {
            SettingChanged?.Invoke(sender, new SettingChangedEventArgs(changedEntry));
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
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly Dictionary<Type, TypeConverter> Converters = new Dictionary<Type, TypeConverter>
        {
            [typeof(string)] = new TypeConverter { ConvertToString = (o, t) => Escape((string)o), ConvertToObject = (s, t) => Unescape(s) },
            [typeof(bool)] = new TypeConverter { ConvertToString = (o, t) => (bool)o ? "true" : "false", ConvertToObject = (s, t) => bool.Parse(s.Trim()) },
            [typeof(Enum)] = new TypeConverter { ConvertToString = (o, t) => o.ToString(), ConvertToObject = (s, t) => Enum.Parse(t, s, true) },
            [typeof(Color)] = new TypeConverter
            {
                ConvertToString = (o, t) => ColorUtility.ToHtmlStringRGBA((Color)o),
                ConvertToObject = (s, t) => ColorUtility.TryParseHtmlString("#" + s.Trim('"', ' ', '#'), out var c) ? c
                    : throw new FormatException("Invalid color string, expected hex #RRGGBBAA"),
            },
        };

        static TomlTypeConverter()
        {
            foreach (var t in new[] { typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
                                      typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal) })
                Converters[t] = new TypeConverter
                {
                    ConvertToString = (o, _) => Convert.ToString(o, Inv),
                    ConvertToObject = (s, type) => Convert.ChangeType(s, type, Inv),
                };
        }

        public static string ConvertToString(object value, Type valueType) =>
            (GetConverter(valueType) ?? throw new InvalidOperationException("Cannot convert from type " + valueType)).ConvertToString(value, valueType);

        public static T ConvertToValue<T>(string value) => (T)ConvertToValue(value, typeof(T));

        public static object ConvertToValue(string value, Type valueType) =>
            (GetConverter(valueType) ?? throw new InvalidOperationException("Cannot convert to type " + valueType)).ConvertToObject(value, valueType);

        public static TypeConverter GetConverter(Type valueType)
        {
            if (valueType == null) throw new ArgumentNullException(nameof(valueType));
            lock (Converters)
                return Converters.TryGetValue(valueType.IsEnum ? typeof(Enum) : valueType, out var c) ? c : null;
        }

        public static bool AddConverter(Type type, TypeConverter converter)
        {
            if (type == null || converter == null) throw new ArgumentNullException(type == null ? nameof(type) : nameof(converter));
            lock (Converters)
            {
                if (CanConvert(type)) { ConfigEntryBase.Log.LogWarning("Tried to add a TomlConverter when one already exists for type " + type.FullName); return false; }
                Converters.Add(type, converter);
                return true;
            }
        }

        public static bool CanConvert(Type type) => GetConverter(type) != null;
        public static IEnumerable<Type> GetSupportedTypes() { lock (Converters) return Converters.Keys.ToList(); }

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
            for (int i = 0; i < (s ?? "").Length; i++)
            {
                int k = s[i] == '\\' && i + 1 < s.Length ? Esc.IndexOf(s[i + 1]) : -1;
                if (k >= 0) { sb.Append(Raw[k]); i++; } else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
