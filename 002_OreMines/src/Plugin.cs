/*
 * Loads localization, then binds every configuration entry under three groups ("1- ServerSync",
 * "2- General" and "3- OreDeposits Drop Settings") and registers each with ServerSync so the
 * server can push its values to clients. The values land in public static fields that other code
 * can read without a reference to the plugin instance. Awake has a fixed order: localization, bind
 * entries with auto-save off, MineSetup.Init, one config save, then Harmony patching. OnDestroy
 * saves the config file again on shutdown.
 */
using System.Linq;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using HarmonyLib;
using OreMines.LocalizationManager;
using ServerSync;
using UnityEngine;
using OreMines.Functions;

namespace OreMines;

/// <summary>
/// The BepInEx attribute hands the loader this plugin's GUID, name and version constants.
/// </summary>
[BepInPlugin(modGUID, modName, modVersion)]
public class Plugin : BaseUnityPlugin
{
    private const string modGUID = "seltetor.OreMines";
    public const string modName = "OreMines";
    public const string modAuthor = "seltetor";
    public const string modVersion = "1.1.3";
    public const string modLink = "https://thunderstore.io/c/valheim/p/seltetor/OreMines/";

    /// <summary>
    /// Static and keyed by the plugin GUID, so there is one Harmony instance for the whole process.
    /// </summary>
    private static readonly Harmony _harmony = new Harmony(modGUID);
    /// <summary>
    /// CurrentVersion and MinimumRequiredVersion both take modVersion, so the lowest version this
    /// sync accepts is the running one.
    /// </summary>
    private static readonly ConfigSync _configSync = new ConfigSync(modGUID)
        { DisplayName = modName, CurrentVersion = modVersion, MinimumRequiredVersion = modVersion, ModRequired = true };

    /// <summary>
    /// Assigned in Awake and registered there as the locking entry, which decides whether the
    /// synced values can be edited locally.
    /// </summary>
    private static ConfigEntry<Toggle> _serverConfigLocked = null!;

    /// <summary>
    /// Days between mine resets, limited to 1–200 by the range given at bind time; default is 15.
    /// </summary>
    public static ConfigEntry<int> _resetDay = null!;

    public static ConfigEntry<Toggle> _enableReset = null!;
    public static ConfigEntry<float> _oreSpawnChance = null!;
    public static ConfigEntry<Toggle> _consumableKeys = null!;
    public static ConfigEntry<Toggle> _stackableKeys = null!;
    public static ConfigEntry<int> _coalMineDropMin = null!;
    public static ConfigEntry<int> _coalMineDropMax = null!;
    public static ConfigEntry<int> _copperMineDropMin = null!;
    public static ConfigEntry<int> _copperMineDropMax = null!;
    public static ConfigEntry<int> _flintMineDropMin = null!;
    public static ConfigEntry<int> _flintMineDropMax = null!;
    public static ConfigEntry<int> _ironMineDropMin = null!;
    public static ConfigEntry<int> _ironMineDropMax = null!;
    public static ConfigEntry<int> _silverMineDropMin = null!;
    public static ConfigEntry<int> _silverMineDropMax = null!;
    public static ConfigEntry<int> _tinMineDropMin = null!;
    public static ConfigEntry<int> _tinMineDropMax = null!;
    public static ConfigEntry<int> _blackMetalMineDropMin = null!;
    public static ConfigEntry<int> _blackMetalMineDropMax = null!;
    public static ConfigEntry<int> _flametalMineDropMin = null!;
    public static ConfigEntry<int> _flametalMineDropMax = null!;

    /// <summary>
    /// Builds a new ConfigDescription that keeps the given acceptable values and tags and adds a
    /// sync note to the text, binds it in the BepInEx config, registers it with ConfigSync and
    /// returns the BepInEx entry. Example: "Reset Day" gets the description "How many in-game days
    /// needed to reset the content of the mine. [Synced with Server]". Every call in Awake leaves
    /// synchronizedConfig at its default of true, so each entry is marked as synced.
    /// </summary>
    private ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description,
        bool synchronizedConfig = true)
    {
        ConfigDescription extendedDescription =
            new(
                description.Description +
                (synchronizedConfig ? " [Synced with Server]" : " [Not Synced with Server]"),
                description.AcceptableValues, description.Tags);
        // Bind takes the value already stored in the config file when one exists; the default is
        // used only when there is none.
        ConfigEntry<T> configEntry = Config.Bind(group, name, value, extendedDescription);

        SyncedConfigEntry<T> syncedConfigEntry = _configSync.AddConfigEntry(configEntry);
        // Tells ServerSync whether the server's value overrides this entry, matching the suffix
        // added to the description.
        syncedConfigEntry.SynchronizedConfig = synchronizedConfig;

        return configEntry;
    }

    public void Awake()
    {
        // Runs first, before any entry is bound or any patch is applied.
        Localizer.Load();

        // Turns off auto-save so the many Bind calls below don't each rewrite the config file; it
        // is turned back on once all entries exist.
        Config.SaveOnConfigSet = false;

        _serverConfigLocked = config("1- ServerSync", "Lock Configuration", Toggle.On,
            new ConfigDescription("If On, the configuration is locked and can be changed by server admins only."));
        // Registers the lock entry with ConfigSync, which ties the lock state to this toggle.
        _configSync.AddLockingConfigEntry(_serverConfigLocked);

        _enableReset = config("2- General", "Enable Mine Reset", Toggle.On,
            new ConfigDescription("If On, mines contents will be reset according to Reset Day value."));
        _resetDay = config("2- General", "Reset Day", 15,
            new ConfigDescription("How many in-game days needed to reset the content of the mine.",
                new AcceptableValueRange<int>(1, 200)));
        // A float percentage; the range rejects values below 1 and above 100, and the default is
        // 50.
        _oreSpawnChance = config("2- General", "Ore Veins Spawn Chance", 50f,
            new ConfigDescription("Percentage chance that the ore veins will spawn upon mine generation and reset.",
                new AcceptableValueRange<float>(1, 100)));
        _consumableKeys = config("2- General", "Consumable Keys", Toggle.Off,
            new ConfigDescription("If On, keys are consumed when you open a mine."));
        _stackableKeys = config("2- General", "Stackable Keys", Toggle.Off,
            new ConfigDescription("If On, keys are stackable upto 10. (Requires a Logout)"));
        // Each resource has a DropMin and a DropMax entry, and each entry gets its own range when
        // it is bound. Most minimums accept 1–10 and the maximums accept 1–15.
        _coalMineDropMin = config("3- OreDeposits Drop Settings", "CoalMine DropMin", 6,
            new ConfigDescription("Minimum drops from coal deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _coalMineDropMax = config("3- OreDeposits Drop Settings", "CoalMine DropMax", 8,
            new ConfigDescription("Maximum drops from coal deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _copperMineDropMin = config("3- OreDeposits Drop Settings", "CopperMine DropMin", 4,
            new ConfigDescription("Minimum drops from copper ore deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _copperMineDropMax = config("3- OreDeposits Drop Settings", "CopperMine DropMax", 6,
            new ConfigDescription("Maximum drops from copper ore deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _flintMineDropMin = config("3- OreDeposits Drop Settings", "FlintMine DropMin", 6,
            new ConfigDescription("Minimum drops from flint deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _flintMineDropMax = config("3- OreDeposits Drop Settings", "FlintMine DropMax", 8,
            new ConfigDescription("Maximum drops from flint deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _ironMineDropMin = config("3- OreDeposits Drop Settings", "IronMine DropMin", 4,
            new ConfigDescription("Minimum drops from iron ore deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _ironMineDropMax = config("3- OreDeposits Drop Settings", "IronMine DropMax", 6,
            new ConfigDescription("Maximum drops from iron ore deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _silverMineDropMin = config("3- OreDeposits Drop Settings", "SilverMine DropMin", 4,
            new ConfigDescription("Minimum drops from silver ore deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _silverMineDropMax = config("3- OreDeposits Drop Settings", "SilverMine DropMax", 6,
            new ConfigDescription("Maximum drops from silver ore deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _tinMineDropMin = config("3- OreDeposits Drop Settings", "TinMine DropMin", 6,
            new ConfigDescription("Minimum drops from tin ore deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _tinMineDropMax = config("3- OreDeposits Drop Settings", "TinMine DropMax", 8,
            new ConfigDescription("Maximum drops from tin deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _blackMetalMineDropMin = config("3- OreDeposits Drop Settings", "BlackMetalMine DropMin", 4,
            new ConfigDescription("Minimum drops from blackmetal scrap deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _blackMetalMineDropMax = config("3- OreDeposits Drop Settings", "BlackMetalMine DropMax", 6,
            new ConfigDescription("Maximum drops from blackmetal scrap deposits.",
                new AcceptableValueRange<int>(1, 15)));
        _flametalMineDropMin = config("3- OreDeposits Drop Settings", "FlametalMine DropMin", 4,
            new ConfigDescription("Minimum drops from flametal ore deposits.",
                new AcceptableValueRange<int>(1, 10)));
        _flametalMineDropMax = config("3- OreDeposits Drop Settings", "FlametalMine DropMax", 6,
            new ConfigDescription("Maximum drops from flametal ore deposits.",
                new AcceptableValueRange<int>(1, 15)));

        // Runs after every field above is assigned, so the static config fields are no longer null
        // when it executes.
        MineSetup.Init();

        Config.SaveOnConfigSet = true;

        // With auto-save back on, a single explicit save writes out all bound entries, including
        // defaults for entries that were not yet in the file.
        Config.Save();

        Assembly assembly = Assembly.GetExecutingAssembly();
        // Applies every Harmony patch class found in this assembly. It runs last, after the config
        // and mine setup are in place.
        _harmony.PatchAll(assembly);
    }

    private void OnDestroy()
    {
        // Writes current config values to disk when the plugin object is destroyed.
        Config.Save();
    }

    /// <summary>
    /// The On and Off values are set explicitly to 1 and 0.
    /// </summary>
    public enum Toggle
    {
        On = 1,
        Off = 0
    }
}
