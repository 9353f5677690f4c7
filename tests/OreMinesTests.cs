/*
 * Tests the mine locations: ore drops, door keys, key stacking and consumption, per-world drop
 * settings, ore spawn chance and the reset cycle. Spawn places a location through the zone system,
 * Reload destroys every location proxy and rebuilds them from saved network objects, and Veins and
 * Skeletons count what is present, so a test can compare a mine before and after a reload. Random
 * is seeded wherever counts depend on the spawn chance, so the results repeat.
 */
using System.Linq;
using OreMines;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class OreMinesTests : InWorld
{
    /// <summary>
    /// Spawns the named location at (x, 0, 0) and steps one frame so its contents are built;
    /// callers pass different x values to keep two mines apart.
    /// </summary>
    private static LocationProxy Spawn(string mine, float x = 100f)
    {
        var proxy = ZoneSystem.instance.SpawnLocation(ZoneSystem.instance.GetLocation(mine), new Vector3(x, 0, 0), Quaternion.identity);
        Frame.Step();
        return proxy.GetComponent<LocationProxy>();
    }

    /// <summary>
    /// Single() requires that exactly one location proxy exists after the rebuild, so callers spawn
    /// only one mine.
    /// </summary>
    private static LocationProxy Reload()
    {
        foreach (var proxy in Object.FindObjectsByType<LocationProxy>(FindObjectsSortMode.None)) Object.Destroy(proxy.gameObject);
        ZNetScene.instance.CreateObjects();
        Frame.Step();
        return Object.FindObjectsByType<LocationProxy>(FindObjectsSortMode.None).Single();
    }

    /// <summary>
    /// A vein is either a MineRock or a DropOnDestroyed inside the spawned instance.
    /// </summary>
    private static int Veins(LocationProxy mine) =>
        mine.m_instance.GetComponentsInChildren<MineRock>().Length + mine.m_instance.GetComponentsInChildren<DropOnDestroyed>().Length;

    private static int Skeletons() => Object.FindObjectsByType<Character>(FindObjectsSortMode.None).Count(c => c.name == "Skeleton(Clone)");

    /// <summary>
    /// Counts by the item's shared name, as the inventory stores it.
    /// </summary>
    private int Keys(string key) => Player.m_localPlayer.GetInventory().CountItems(ZNetScene.instance.GetPrefab(key).GetComponent<ItemDrop>().m_itemData.m_shared.m_name);

    /// <summary>
    /// E is held for one frame and released, then a second frame lets the door state settle before
    /// the caller checks it.
    /// </summary>
    private void Use(Component target)
    {
        Player.m_hovering = target.gameObject;
        ZInput.PressKey(KeyCode.E);
        Frame.Step();
        ZInput.ReleaseKey(KeyCode.E);
        Frame.Step();
    }

    [Fact]
    public void O2_MinePartsDropTheirOre_DoorsNeedTheirKeys_KeysStackAfterALogout()
    {
        Random.InitState(1);
        using var all = Set(Plugin._oreSpawnChance, 100f);
        var copper = Spawn("BOM_CopperMine01").m_instance;
        // With the spawn chance at 100 and seed 1 there are four MineRocks, each mined for 4 to 6
        // drops of only CopperOre and Stone.
        var drops = copper.GetComponentsInChildren<MineRock>().Select(r => r.Mine().Select(d => d.name).ToList()).ToList();
        Assert.Equal(4, drops.Count);
        Assert.All(drops, d => Assert.InRange(d.Count, 4, 6));
        Assert.Equal(new[] { "CopperOre", "Stone" }, drops.SelectMany(d => d).Distinct().OrderBy(n => n));
        Assert.Equal("BOM_EikthyrKey", copper.GetComponentInChildren<Door>().m_keyItem.name);
        // Spawned at x=200, clear of the copper mine at the default x=100.
        Assert.Equal("CryptKey", Spawn("BOM_CoalMine01", 200f).m_instance.GetComponentInChildren<Door>().m_keyItem.name);

        Player.GetInventory().AddItem(ZNetScene.instance.GetPrefab("BOM_EikthyrKey"), 2);
        // Two keys take two slots, so keys do not stack while stacking is off.
        Assert.Equal(2, Player.GetInventory().NrOfItems());
        using var stack = Set(Plugin._stackableKeys, Plugin.Toggle.On);
        GameRunner.LeaveWorld();
        GameRunner.EnterWorld();
        // With stacking on after a fresh login, 12 keys split into stacks of 10 and 2.
        Player.m_localPlayer.GetInventory().AddItem(ZNetScene.instance.GetPrefab("BOM_EikthyrKey"), 12);
        Assert.Equal(new[] { 10, 2 }, Player.m_localPlayer.GetInventory().GetAllItems().Select(i => i.m_stack));
    }

    [Fact]
    public void O3_ChangingCopperDropMaxInTheWorld_ChangesEveryCopperPart()
    {
        using var max = Set(Plugin._copperMineDropMax, 12);
        var parts = ZoneSystem.instance.m_locations.Where(l => l.m_prefabName.StartsWith("BOM_CopperMine"))
            .SelectMany(l => l.m_prefab.GetComponentsInChildren<MineRock>(true)).ToList();
        Assert.Equal(8, parts.Count);
        Assert.All(parts, p => Assert.Equal(12, p.m_dropItems.m_dropMax));
    }

    [Fact]
    public void O4_ConsumableKeys_OpeningAMineDoorUsesUpAKey_OnlyWhenOn()
    {
        using var on = Set(Plugin._consumableKeys, Plugin.Toggle.On);
        var door = Spawn("BOM_CoalMine01").m_instance.GetComponentInChildren<Door>();
        // A plain wood door given the same key, to show that only mine doors consume keys.
        var crypt = Place("wood_door", Vector3.one * 5).GetComponent<Door>();
        crypt.m_keyItem = door.m_keyItem;
        Player.GetInventory().AddItem(ZNetScene.instance.GetPrefab("CryptKey"), 3);
        Use(crypt);
        Assert.True(crypt.IsOpen());
        // Opening the plain door leaves all 3 keys.
        Assert.Equal(3, Keys("CryptKey"));
        Use(door);
        Assert.True(door.IsOpen());
        // Opening the mine door uses one key, 3 to 2.
        Assert.Equal(2, Keys("CryptKey"));
        Player.Interact(door.gameObject, true, false);
        Use(door);
        // Closing the mine door again costs no key.
        Assert.False(door.IsOpen());
        Assert.Equal(2, Keys("CryptKey"));
        // With consumption off, opening the mine door keeps the count at 2.
        Plugin._consumableKeys.Value = Plugin.Toggle.Off;
        Use(door);
        Assert.True(door.IsOpen());
        Assert.Equal(2, Keys("CryptKey"));
    }

    [Fact]
    public void O6_EachOreVeinStaysWithTheSpawnChance()
    {
        using var all = Set(Plugin._oreSpawnChance, 100f);
        Assert.Equal(4, Veins(Spawn("BOM_CopperMine01")));
        Plugin._oreSpawnChance.Value = 50f;
        Random.InitState(7);
        // At 50 % with seed 7 the tin mine keeps between 1 and 3 veins.
        Assert.InRange(Veins(Spawn("BOM_TinMine01", 200f)), 1, 3);
    }

    [Fact]
    public void O5_MineResetsOnceResetDayHasPassed_OnlyWhenOn()
    {
        using var half = Set(Plugin._oreSpawnChance, 50f);
        Random.InitState(7);
        // At 50 % with seed 7 the copper mine keeps 1 to 3 veins and spawns 22 skeletons.
        int veins = Veins(Spawn("BOM_CopperMine01"));
        Assert.InRange(veins, 1, 3);
        Assert.Equal(22, Skeletons());
        // Raising the chance to 100 only shows up if the mine actually regenerates.
        Plugin._oreSpawnChance.Value = 100f;
        ZNet.instance.SetNetTime(15 * 1200);
        // At this time the reload must not reset the mine: vein count unchanged.
        Assert.Equal(veins, Veins(Reload()));
        // With reset off, a later time also leaves the mine as it was.
        using (Set(Plugin._enableReset, Plugin.Toggle.Off))
        {
            ZNet.instance.SetNetTime(16 * 1200);
            Assert.Equal(veins, Veins(Reload()));
        }
        Assert.Equal(22, Skeletons());
        // Reset back on: the reload regenerates at 100 %, giving 4 veins and another 22 skeletons,
        // 44 in all.
        Assert.Equal(4, Veins(Reload()));
        Assert.Equal(44, Skeletons());
        // A later reload leaves the skeleton count at 44.
        ZNet.instance.SetNetTime(30 * 1200);
        Reload();
        Assert.Equal(44, Skeletons());
    }
}
