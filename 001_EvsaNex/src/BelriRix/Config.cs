using System;
using BepInEx.Configuration;
using Jotunn.Configs;

namespace BelriRix;

/// <summary>
/// Settings bound on the running plug-in's config file.
/// </summary>
public static class Config
{
    /// <summary>
    /// A synced setting is the server admin's to set and is shared with every client; any other
    /// setting stays local to this player.
    /// </summary>
    public static ConfigEntry<T> DefineConfig<T>(bool synced, string section, string key, T defaultValue,
        AcceptableValueBase acceptableValues, string description)
    {
        var attributes = new ConfigurationManagerAttributes { IsAdminOnly = synced };
        return ZenPlugin.Instance.Config.Bind(section, key, defaultValue,
            new ConfigDescription(description, acceptableValues, attributes));
    }

    public static AcceptableValueRange<T> AcceptRange<T>(T min, T max) where T : IComparable
    {
        return new AcceptableValueRange<T>(min, max);
    }
}
