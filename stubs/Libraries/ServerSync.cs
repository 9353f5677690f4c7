// Stand-in for ServerSync: config sync registry with no server, so local values are the truth. Not ServerSync's code.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;

namespace ServerSync
{
    public abstract class OwnConfigEntryBase
    {
        public abstract ConfigEntryBase BaseConfig { get; }
        public bool SynchronizedConfig = true;
    }

    public class SyncedConfigEntry<T> : OwnConfigEntryBase
    {
        public readonly ConfigEntry<T> SourceConfig;
        public override ConfigEntryBase BaseConfig => SourceConfig;
        public SyncedConfigEntry(ConfigEntry<T> sourceConfig) { SourceConfig = sourceConfig; }

        public T Value { get => SourceConfig.Value; set => SourceConfig.Value = value; }
    }

    public class ConfigSync
    {
        public static readonly List<ConfigSync> All = new List<ConfigSync>();

        public readonly string Name;
        public string DisplayName;
        public string CurrentVersion;
        public string MinimumRequiredVersion;
        public bool ModRequired;
        public readonly List<OwnConfigEntryBase> Entries = new List<OwnConfigEntryBase>();
        public OwnConfigEntryBase LockingEntry { get; private set; }

        // No server exists here: the local config is the source of truth and nobody is an admin.
        public bool IsSourceOfTruth => true;
        public bool IsLocked
        {
            get
            {
                try { return LockingEntry != null && Convert.ToInt32(LockingEntry.BaseConfig.BoxedValue) != 0; }
                catch (Exception) { return false; }
            }
        }

        public ConfigSync(string name)
        {
            Name = name;
            lock (All) All.Add(this);
        }

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            if (Entries.OfType<SyncedConfigEntry<T>>().FirstOrDefault(e => e.SourceConfig == configEntry) is { } known)
                return known;
            var synced = new SyncedConfigEntry<T>(configEntry);
            Entries.Add(synced);
            return synced;
        }

        public SyncedConfigEntry<T> AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) where T : IConvertible
        {
            var synced = AddConfigEntry(lockingConfig);
            synced.SynchronizedConfig = true;
            LockingEntry = synced;
            return synced;
        }
    }
}
