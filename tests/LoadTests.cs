/*
 * Checks that both plugins load with their settings, patches, prefabs and translations. One test
 * runs a separate host process twice and reads its console log and the config file it writes. The
 * others inspect in-process config objects, Harmony patch data, zone locations, the object
 * database and localization. Settings() counts only real setting lines in a plugin's config file,
 * so totals ignore comments and section headers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvsaNex;
using HarmonyLib;
using OreMines.LocalizationManager;
using ServerSync;
using UnityEngine;
using Xunit;

public class LoadTests : InWorld
{
    /// <summary>
    /// The pattern keeps lines whose first character is neither '#' nor '[' and that contain " = ",
    /// i.e. "Name = value" setting lines.
    /// </summary>
    private static string[] Settings(string guid) =>
        File.ReadAllLines(Path.Combine(Plugins.ConfigDir, guid + ".cfg")).Where(l => Regex.IsMatch(l, "^[^#\\[].* = ")).ToArray();

    private static readonly char Sep = Path.DirectorySeparatorChar;
    /// <summary>
    /// The host build lives beside the tests' build, so its directory is the test binary directory
    /// with the tests/bin segment swapped for host/bin.
    /// </summary>
    private static readonly string HostDir = AppContext.BaseDirectory.Replace($"{Sep}tests{Sep}bin{Sep}", $"{Sep}host{Sep}bin{Sep}");

    /// <summary>
    /// Runs host.dll under dotnet from its own directory and returns everything it printed,
    /// asserting a zero exit code.
    /// </summary>
    private static string RunHost()
    {
        var run = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(HostDir, "host.dll")) { RedirectStandardOutput = true, WorkingDirectory = HostDir })!;
        // Standard output is read to the end before waiting, so a full output pipe cannot block
        // the child while this side waits for it to exit.
        var log = run.StandardOutput.ReadToEnd();
        run.WaitForExit();
        Assert.Equal(0, run.ExitCode);
        return log;
    }

    [Fact]
    public void Host_LoadsBothPlugins_PassesAWorld_AndClampsTheFileOnTheNextStart()
    {
        var cfg = Path.Combine(HostDir, "BepInEx", "config", "RenvoTro.EvsaNex.cfg");
        // Deleting the config makes the first run write it with default values.
        if (File.Exists(cfg)) File.Delete(cfg);
        var log = RunHost();
        foreach (var line in new[] { "Loading [EvsaNex 1.0.5]", "Loading [OreMines 1.1.3]", "EvsaNex 1.0.5 loaded", "World start", "Shutdown", "Quit" })
            Assert.Contains(line, log);
        Assert.DoesNotContain("Exception", log);

        // Writes 40 into the file; after one more host start the file must read 25, so the
        // out-of-range value is clamped and written back.
        File.WriteAllText(cfg, File.ReadAllText(cfg).Replace("Sign Search Radius = 20", "Sign Search Radius = 40"));
        RunHost();
        Assert.Contains("Sign Search Radius = 25", File.ReadAllText(cfg));
    }

    [Fact]
    public void EvsaNex_HasItsSettingsAndPatches_AndBuildsAndRemovesItsPartsWithTheWorld()
    {
        var config = Plugins.Config("RenvoTro.EvsaNex");
        // Eleven setting lines, in exactly three sections, all still at their defaults.
        Assert.Equal(11, Settings("RenvoTro.EvsaNex").Length);
        Assert.Equal(new[] { "Fuel", "General", "Input" }, config.Keys.Select(k => k.Section).Distinct().OrderBy(s => s));
        Assert.All(config.Values, e => Assert.Equal(e.DefaultValue, e.BoxedValue));
        // The Sign hover-text patch must be registered under this plugin's guid.
        Assert.Contains("RenvoTro.EvsaNex", Harmony.GetPatchInfo(AccessTools.Method(typeof(Sign), nameof(Sign.GetHoverText))).Owners);

        // Same clamp as in the host test, but through an in-process Reload: 40 becomes 25.
        File.WriteAllText(config.ConfigFilePath, File.ReadAllText(config.ConfigFilePath).Replace("Sign Search Radius = 20", "Sign Search Radius = 40"));
        config.Reload();
        Assert.Equal(25f, Configs.SignDetectRange.Value);
        // Put back to 20 so the later sign and chest checks run with the default radius.
        Configs.SignDetectRange.Value = 20f;

        var sign = Place("sign", Vector3.one);
        var chest = Place("piece_chest_wood", Vector3.one * 2);
        // Leaving the world must remove every container watcher and sign item, loaded or not.
        GameRunner.LeaveWorld();
        Assert.Empty(ContainerWatcher.All);
        Assert.Empty(Resources.FindObjectsOfTypeAll<SignItem>());

        // Back in the same world, one frame is enough for the saved sign to get its EvsaNex child,
        // for one watcher to come back and for the inventory key hint to exist again.
        GameRunner.EnterWorld(sameWorld: true);
        Frame.Step();
        sign = UnityEngine.Object.FindObjectsByType<Sign>(FindObjectsSortMode.None).Single().gameObject;
        Assert.True(sign.transform.Find("EvsaNex").GetComponent<SignItem>());
        Assert.Single(ContainerWatcher.All);
        Assert.True(KeyHints.instance.m_inventoryHints.transform.Find("EvsaNex_InventorySearch"));

        chest = UnityEngine.Object.FindObjectsByType<Container>(FindObjectsSortMode.None).Single().gameObject;
        // The outline check looks for OutlineFill among this renderer's shared materials.
        var renderer = chest.AddComponent<Renderer>();
        chest.GetComponent<Container>().GetInventory().AddItem(GameRunner.Prefab("Wood"), 1);
        Frame.Run(0.2f);
        // Interacting with a fire pit is expected to highlight the chest, which now holds Wood, as
        // a fuel source.
        Player.Interact(Place("fire_pit", Vector3.one * 3), false, false);
        Assert.Contains(renderer.sharedMaterials, m => m.name == "OutlineFill");
    }

    [Fact]
    public void OreMines_HasItsSyncedSettings_MinesKeysAndEffects()
    {
        // Twenty-one settings apart from the lock line; the sync list below holds 22, those 21
        // plus the lock entry.
        Assert.Equal(21, Settings("seltetor.OreMines").Count(l => !l.StartsWith("Lock Configuration = ")));
        var config = Plugins.Config("seltetor.OreMines");
        Assert.Equal(new[] { "1- ServerSync", "2- General", "3- OreDeposits Drop Settings" }, config.Keys.Select(k => k.Section).Distinct().OrderBy(s => s));
        Assert.All(config.Values, e => Assert.EndsWith("[Synced with Server]", e.Description.Description));
        // Setting the reset day to 500 must read back as 200, so the value is clamped.
        using (Set(OreMines.Plugin._resetDay, 500))
            Assert.Equal(200, OreMines.Plugin._resetDay.Value);
        var sync = ConfigSync.All.Single(s => s.Name == "seltetor.OreMines");
        Assert.Equal(22, sync.Entries.Count);
        Assert.Equal("Lock Configuration", sync.LockingEntry.BaseConfig.Definition.Key);

        var mines = ZoneSystem.instance.m_locations.Where(l => l.m_prefabName.StartsWith("BOM_")).ToList();
        Assert.Equal(16, mines.Count);
        var flint = mines.Single(l => l.m_prefabName == "BOM_FlintMine01");
        // One location is checked field by field: biome, biome area, quantity, group and slope
        // rotation.
        Assert.Equal((Heightmap.Biome.Meadows, Heightmap.BiomeArea.Median, 70, "OreMines", true), (flint.m_biome, flint.m_biomeArea, flint.m_quantity, flint.m_group, flint.m_slopeRotation));
        Assert.Equal("Neck", flint.m_prefab.transform.Find("ExteriorSpawner_Neck (3)").GetComponent<CreatureSpawner>().m_creaturePrefab.name);

        // Each boss must drop exactly one entry, its matching key with a count of 1.
        foreach (var (boss, key) in new[] { ("Bonemass", "BOM_BonemassKey"), ("Eikthyr", "BOM_EikthyrKey"), ("Dragon", "BOM_CrystalKey"), ("SeekerQueen", "BOM_LavaKey") })
        {
            Assert.True(ObjectDB.instance.GetItemPrefab(key));
            var drop = ZNetScene.instance.GetPrefab(boss).GetComponent<CharacterDrop>().GenerateDropList().Single();
            Assert.Equal((key, 1), (drop.Key.name, drop.Value));
        }
        // Sound and visual effect prefabs must be registered with the scene.
        Assert.All(new[] { "bom_sfx_rock_destroyed", "bom_sfx_rock_hit", "bom_vfx_RockDestroyed_Obsidian", "bom_vfx_RockHit_Obsidian", "bom_sfx_metalgate_close", "bom_sfx_metalgate_open" },
            name => Assert.True(ZNetScene.instance.GetPrefab(name)));
    }

    [Fact]
    public void OreMines_Translations_NameTheKeys_InEnglishWhereTheLanguageHasNone()
    {
        var key = ObjectDB.instance.GetItemPrefab("BOM_LavaKey").GetComponent<ItemDrop>().m_itemData.m_shared.m_name;
        Assert.Equal("Lava Key", Localization.instance.Localize(key));

        // A placeholder "?" word is added for the key, then the language is switched to German,
        // reloaded and switched back, and the English name must again read Lava Key.
        Localization.instance.AddWord(key.TrimStart('$'), "?");
        Localization.instance.SetLanguage("German");
        Localizer.Load();
        Localization.instance.SetLanguage("English");
        Assert.Equal("Lava Key", Localization.instance.Localize(key));
    }
}
