// Stand-in for the game Valheim (assembly_valheim): the world session, its locations, and the game's own prefabs. Not the game's code.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class Game : MonoBehaviour
{
    public static Game instance;
    public GameObject m_playerPrefab;

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>The world's saved objects load, then the local player spawns.</summary>
    public void Start()
    {
        // Every saved object loads at once, wherever it stands. The game loads only the objects in
        // zones near the player.
        ZNetScene.instance.CreateObjects();
        SpawnPlayer(Vector3.zero);
    }

    public Player SpawnPlayer(Vector3 spawnPoint)
    {
        var player = Instantiate(m_playerPrefab, spawnPoint, Quaternion.identity).GetComponent<Player>();
        Player.m_localPlayer = player;
        return player;
    }

    /// <summary>Logging out: the world's objects unload.</summary>
    public void Shutdown()
    {
        if (Player.m_localPlayer) Destroy(Player.m_localPlayer.gameObject);
        ZNetScene.instance.Shutdown();
    }
}

public class ZoneSystem : MonoBehaviour
{
    public static ZoneSystem instance;
    public List<ZoneLocation> m_locations = new();

    [System.Serializable]
    public class ZoneLocation
    {
        public bool m_enable = true;
        public string m_prefabName;
        public GameObject m_prefab;
        public Heightmap.Biome m_biome;
        public Heightmap.BiomeArea m_biomeArea = Heightmap.BiomeArea.Everything;
        public int m_quantity;
        public string m_group = "";
        public float m_minDistanceFromSimilar;
        public bool m_randomRotation = true;
        public bool m_slopeRotation;
        public float m_minTerrainDelta, m_maxTerrainDelta = 2f;
        public float m_forestTresholdMin, m_forestTresholdMax = 1f;
        public float m_minAltitude = -1000f, m_maxAltitude = 1000f;
        public float m_minDistance, m_maxDistance;
        public bool m_clearArea;
        public int Hash => m_prefabName.GetStableHashCode();
    }

    public static readonly int s_location = "location".GetStableHashCode();

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }

    public ZoneLocation GetLocation(int hash) => m_locations.FirstOrDefault(l => l.Hash == hash);
    public ZoneLocation GetLocation(string name) => GetLocation(name.GetStableHashCode());

    /// <summary>Generates a location of the list in the world: a proxy object that remembers it and loads it.</summary>
    public GameObject SpawnLocation(ZoneLocation location, Vector3 position, Quaternion rotation)
    {
        var zdo = ZDOMan.instance.CreateNewZDO(position, "LocationProxy".GetStableHashCode());
        zdo.m_rotation = rotation;
        zdo.Set(s_location, location.Hash);
        return ZNetScene.instance.CreateObject(zdo);
    }
}

public class LocationProxy : MonoBehaviour
{
    public ZNetView m_nview;
    public GameObject m_instance;

    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        SpawnLocation();
    }

    public bool SpawnLocation()
    {
        var location = ZoneSystem.instance.GetLocation(m_nview.GetZDO().GetInt(ZoneSystem.s_location));
        if (location == null || !location.m_prefab) return false;
        m_instance = Instantiate(location.m_prefab, transform.position, transform.rotation, transform);
        return true;
    }
}

/// <summary>Stand-in only: runs the game for the host example and the tests, from the title screen into a world and out.</summary>
public static class GameRunner
{
    public static List<GameObject> Prefabs { get; private set; } = new();
    private static GameObject s_main;

    public static void Boot()
    {
        Frame.Reset();
        ZInput.InputLayout = InputLayout.Default;
        ZInput.SetGamepadActive(false);
        ZInput.ReleaseAll();
        ZInput.Initialize();
        Localization.instance.Reset();
        Localization.instance.SetLanguage("English");
        foreach (var (key, word) in English) Localization.instance.AddWord(key, word);
        Player.m_localPlayer = null;
        Prefabs = MakePrefabs();
    }

    public static void ShowTitleScreen()
    {
        new GameObject("FejdStartup").AddComponent<FejdStartup>();
        Frame.Step();
    }

    /// <summary>Enters a new world, or with sameWorld the one left last, whose saved objects load again.</summary>
    public static void EnterWorld(bool sameWorld = false)
    {
        if (!sameWorld) ZDOMan.instance = new ZDOMan();
        if (FejdStartup.instance) Object.Destroy(FejdStartup.instance.gameObject);
        s_main = new GameObject("_GameMain");
        s_main.SetActive(false);
        s_main.AddComponent<ZNet>();
        s_main.AddComponent<EnvMan>();
        s_main.AddComponent<ZNetScene>().m_prefabs = Prefabs.ToList();
        s_main.AddComponent<ObjectDB>().m_items = Prefabs.Where(p => p.GetComponent<ItemDrop>()).ToList();
        s_main.AddComponent<ZoneSystem>();
        s_main.AddComponent<Hud>();
        s_main.AddComponent<MessageHud>();
        s_main.AddComponent<KeyHints>();
        s_main.AddComponent<InventoryGui>();
        s_main.AddComponent<TextInput>();
        s_main.AddComponent<Menu>();
        s_main.AddComponent<Game>().m_playerPrefab = Prefab("Player");
        s_main.SetActive(true);
        Frame.Step();
    }

    public static void LeaveWorld()
    {
        Game.instance.Shutdown();
        Object.Destroy(s_main);
        Frame.Step();
    }

    public static GameObject Prefab(string name) => Prefabs.First(p => p.name == name);

    /// <summary>Places a prefab in the world; with a player, built by that player.</summary>
    public static GameObject Place(string prefab, Vector3 position, Player builder = null)
    {
        var go = builder ? builder.PlacePiece(Prefab(prefab), position, Quaternion.identity) : Object.Instantiate(Prefab(prefab), position, Quaternion.identity);
        Frame.Step();
        return go;
    }

    private static readonly (string, string)[] English =
    {
        ("piece_sign", "Sign"), ("piece_sign_input", "Write"), ("hud_switchitem", "Switch item"), ("hud_rename", "Rename"),
        ("piece_chestwood", "Chest"), ("piece_chestprivate", "Private chest"), ("piece_firepit", "Campfire"),
        ("msg_cantaddmore", "Can't add more $1"), ("msg_outof", "Out of"), ("msg_fireadding", "Adding"),
        ("msg_door_needkey", "You need $1"), ("msg_privatezone", "Private zone"), ("piece_use", "Use"),
        ("hud_pet", "Pet"), ("hud_tame", "Tame"), ("hud_tamelove", "loves you"), ("piece_door_open", "Open"), ("piece_door_close", "Close"),
    };

    private static readonly string[] Items =
        { "Wood", "Resin", "Flint", "Stone", "CopperOre", "TinOre", "Coal", "IronOre", "SilverOre", "BlackMetalScrap", "FlametalOreNew", "CryptKey", "Sword" };

    private static readonly string[] Creatures =
    {
        "Neck", "Boar", "Wolf", "Greydwarf", "Greydwarf_Elite", "Greydwarf_Shaman", "Skeleton", "Draugr", "Ulv", "Goblin",
        "GoblinBrute", "GoblinShaman", "Charred_Melee", "Charred_Archer", "Charred_Mage", "Eikthyr", "Bonemass", "Dragon", "SeekerQueen"
    };

    private static List<GameObject> MakePrefabs()
    {
        var prefabs = new List<GameObject>();
        GameObject Make(string name, params System.Type[] components)
        {
            var go = GameObject.CreateAsset(name);
            foreach (var type in components) go.AddComponent(type);
            prefabs.Add(go);
            return go;
        }
        foreach (var name in Items)
        {
            var item = Make(name, typeof(ZNetView), typeof(ItemDrop)).GetComponent<ItemDrop>().m_itemData;
            Localization.instance.AddWord("item_" + name.ToLowerInvariant(), System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", " "));
            item.m_shared.m_name = "$item_" + name.ToLowerInvariant();
            item.m_shared.m_maxStackSize = name is "CryptKey" or "Sword" ? 1 : 50;
            item.m_shared.m_itemType = name == "Sword" ? ItemDrop.ItemData.ItemType.OneHandedWeapon : ItemDrop.ItemData.ItemType.Material;
            var icon = Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), Vector2.zero);
            icon.name = name;
            item.m_shared.m_icons = new[] { icon };
        }
        foreach (var name in Creatures)
        {
            var creature = Make(name, typeof(ZNetView), typeof(Humanoid), typeof(CharacterDrop));
            creature.GetComponent<Character>().m_name = "$enemy_" + name.ToLowerInvariant();
            creature.GetComponent<Character>().m_boss = name is "Eikthyr" or "Bonemass" or "Dragon" or "SeekerQueen";
            if (name == "Boar") creature.AddComponent<Tameable>();
        }
        Make("Player", typeof(ZNetView), typeof(Player));
        Make("LocationProxy", typeof(ZNetView), typeof(LocationProxy));

        var sign = Make("sign", typeof(ZNetView), typeof(Piece), typeof(WearNTear), typeof(Sign));
        sign.GetComponent<Piece>().m_name = "$piece_sign";
        var text = new GameObject("Text", typeof(RectTransform));
        text.transform.SetParent(sign.transform, false);
        sign.GetComponent<Sign>().m_textWidget = text.AddComponent<TextMeshProUGUI>();

        GameObject Chest(string name, string label, System.Type vehicle = null)
        {
            var chest = Make(name, typeof(ZNetView), typeof(Piece), typeof(WearNTear), typeof(Container));
            chest.GetComponent<Piece>().m_name = label;
            chest.GetComponent<Container>().m_name = label;
            if (vehicle != null) chest.AddComponent(vehicle);
            return chest;
        }
        Chest("piece_chest_wood", "$piece_chestwood").GetComponent<Container>().m_width = 5;
        Chest("piece_chest_private", "$piece_chestprivate").GetComponent<Container>().m_privacy = Container.PrivacySetting.Private;
        var cart = Chest("Cart", "$tool_cart", typeof(Vagon));
        cart.GetComponent<Container>().m_wagon = cart.GetComponent<Vagon>();
        Chest("Karve", "$ship_karve", typeof(Ship));

        var fire = Make("fire_pit", typeof(ZNetView), typeof(Piece), typeof(WearNTear), typeof(Fireplace));
        fire.GetComponent<Piece>().m_name = "$piece_firepit";
        fire.GetComponent<Fireplace>().m_name = "$piece_firepit";
        fire.GetComponent<Fireplace>().m_fuelItem = prefabs.First(p => p.name == "Wood").GetComponent<ItemDrop>();
        Make("guard_stone", typeof(ZNetView), typeof(Piece), typeof(PrivateArea));
        Make("wood_door", typeof(ZNetView), typeof(Piece), typeof(Door));
        return prefabs;
    }
}
