// Stand-in for the game Valheim (assembly_valheim): items, inventories, drop tables, ObjectDB and translations. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    [Serializable]
    public class ItemData
    {
        public int m_stack = 1;
        public float m_durability = 100f;
        public int m_quality = 1;
        public int m_variant;
        public Vector2i m_gridPos;
        public bool m_equipped;
        public SharedData m_shared = new();
        [NonSerialized] public GameObject m_dropPrefab;

        public ItemData Clone() => (ItemData)MemberwiseClone();
        public Sprite GetIcon() => m_shared.m_icons.Length > 0 ? m_shared.m_icons[Mathf.Clamp(m_variant, 0, m_shared.m_icons.Length - 1)] : null;
        /// <summary>
        /// Only these two item types count as equipable here; the game's IsEquipable also takes
        /// other weapons, armour, shields, tools and more.
        /// </summary>
        public bool IsEquipable() => m_shared.m_itemType is ItemType.OneHandedWeapon or ItemType.Helmet;

        [Serializable]
        public class SharedData
        {
            public string m_name = "";
            public string m_description = "";
            public int m_maxStackSize = 1;
            public float m_weight = 1f;
            public ItemType m_itemType = ItemType.Material;
            public Sprite[] m_icons = new Sprite[0];
        }

        public enum ItemType { None, Material, Consumable, OneHandedWeapon, Helmet, Misc = 16 }
    }

    public void Awake()
    {
        // A dropped copy shares the data of its prefab, as items made from the same prefab do.
        if (ObjectDB.instance && ObjectDB.instance.GetItemPrefab(Utils.GetPrefabName(gameObject)) is { } prefab)
        {
            m_itemData.m_dropPrefab = prefab;
            m_itemData.m_shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        }
    }
}

public struct Vector2i
{
    public int x, y;
    public Vector2i(int x, int y) { this.x = x; this.y = y; }
}

public class Inventory
{
    public string m_name;
    public int m_width, m_height;
    public readonly List<ItemDrop.ItemData> m_inventory = new();
    public Action m_onChanged;

    /// <summary>
    /// The background sprite is ignored in this stub, unlike the game's Inventory, which keeps it
    /// for the inventory's display.
    /// </summary>
    public Inventory(string name, Sprite bkg, int w, int h) { m_name = name; m_width = w; m_height = h; }

    public List<ItemDrop.ItemData> GetAllItems() => m_inventory;
    public int NrOfItems() => m_inventory.Count;
    public int GetWidth() => m_width;
    public int GetHeight() => m_height;
    public ItemDrop.ItemData GetItemAt(int x, int y) => m_inventory.FirstOrDefault(i => i.m_gridPos.x == x && i.m_gridPos.y == y);
    /// <summary>
    /// matchWorldLevel is ignored here, so any item of that name matches; in the game it restricts
    /// the match to items of at least the current world level.
    /// </summary>
    public bool HaveItem(string name, bool matchWorldLevel = true) => m_inventory.Any(i => i.m_shared.m_name == name);
    public int CountItems(string name) => m_inventory.Where(i => name == null || i.m_shared.m_name == name).Sum(i => i.m_stack);
    public ItemDrop.ItemData GetItem(string name) => m_inventory.FirstOrDefault(i => i.m_shared.m_name == name);

    /// <summary>Fills existing stacks of the prefab first, then free slots.</summary>
    public bool AddItem(GameObject prefab, int amount)
    {
        var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
        foreach (var stack in m_inventory.Where(i => i.m_shared.m_name == shared.m_name))
        {
            int add = Math.Min(amount, shared.m_maxStackSize - stack.m_stack);
            if (add > 0) { stack.m_stack += add; amount -= add; }
        }
        while (amount > 0 && FindEmptySlot(out var pos))
        {
            var item = NewItem(prefab, Math.Min(amount, shared.m_maxStackSize), pos);
            amount -= item.m_stack;
            m_inventory.Add(item);
        }
        Changed();
        return amount == 0;
    }

    public bool AddItem(ItemDrop.ItemData item)
    {
        if (!FindEmptySlot(out var pos)) return false;
        item.m_gridPos = pos;
        m_inventory.Add(item);
        Changed();
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item)
    {
        if (!m_inventory.Remove(item)) return false;
        Changed();
        return true;
    }

    public bool RemoveItem(ItemDrop.ItemData item, int amount)
    {
        item.m_stack -= amount;
        if (item.m_stack <= 0) m_inventory.Remove(item);
        Changed();
        return true;
    }

    public void RemoveItem(string name, int amount)
    {
        foreach (var item in m_inventory.Where(i => i.m_shared.m_name == name).ToList())
        {
            int take = Math.Min(amount, item.m_stack);
            item.m_stack -= take;
            amount -= take;
            if (item.m_stack <= 0) m_inventory.Remove(item);
            if (amount <= 0) break;
        }
        Changed();
    }

    public void RemoveAll()
    {
        m_inventory.Clear();
        Changed();
    }

    /// <summary>A stack made from the prefab; like every item of that prefab, it shares the prefab's data.</summary>
    private static ItemDrop.ItemData NewItem(GameObject prefab, int stack, Vector2i pos)
    {
        var item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
        item.m_dropPrefab = prefab;
        item.m_stack = stack;
        item.m_gridPos = pos;
        return item;
    }

    private bool FindEmptySlot(out Vector2i pos)
    {
        for (int y = 0; y < m_height; y++)
            for (int x = 0; x < m_width; x++)
                if (GetItemAt(x, y) == null) { pos = new Vector2i(x, y); return true; }
        pos = default;
        return false;
    }

    public void Changed() => m_onChanged?.Invoke();

    /// <summary>The items as "prefab:stack:x:y" entries, to keep in a ZDO.</summary>
    public string Save()
    {
        // The game's Inventory.Save writes to a ZPackage, with each item's durability, quality,
        // variant and equipped state as well; this one keeps only the prefab name, stack and grid
        // position, so after Load those other values come from the prefab's data.
        var sb = new StringBuilder();
        foreach (var i in m_inventory)
            sb.Append($"{(i.m_dropPrefab ? i.m_dropPrefab.name : "")}:{i.m_stack}:{i.m_gridPos.x}:{i.m_gridPos.y};");
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(sb.ToString()));
    }

    public void Load(string data)
    {
        m_inventory.Clear();
        foreach (var entry in Encoding.UTF8.GetString(Convert.FromBase64String(data ?? "")).Split(';', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = entry.Split(':');
            var prefab = ObjectDB.instance ? ObjectDB.instance.GetItemPrefab(parts[0]) : null;
            if (!prefab) continue;
            m_inventory.Add(NewItem(prefab, int.Parse(parts[1]), new Vector2i(int.Parse(parts[2]), int.Parse(parts[3]))));
        }
        Changed();
    }
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;
    public List<GameObject> m_items = new();
    private readonly Dictionary<int, GameObject> m_itemByHash = new();

    public void Awake()
    {
        instance = this;
        UpdateRegisters();
    }

    public void OnDestroy() { if (instance == this) instance = null; }

    public void UpdateRegisters()
    {
        m_itemByHash.Clear();
        foreach (var item in m_items) m_itemByHash[item.name.GetStableHashCode()] = item;
    }

    public GameObject GetItemPrefab(int hash) => m_itemByHash.TryGetValue(hash, out var item) ? item : null;
    public GameObject GetItemPrefab(string name) => GetItemPrefab(name.GetStableHashCode());
}

[Serializable]
public class DropTable
{
    public List<DropData> m_drops = new();
    public int m_dropMin = 1;
    public int m_dropMax = 1;
    public float m_dropChance = 1f;
    public bool m_oneOfEach;

    [Serializable]
    public struct DropData
    {
        public GameObject m_item;
        public int m_stackMin;
        public int m_stackMax;
        public float m_weight;
        public bool m_dontScale;
    }

    /// <summary>Makes between m_dropMin and m_dropMax picks, each chosen by weight.</summary>
    public List<GameObject> GetDropList() => GetDropList(UnityEngine.Random.Range(m_dropMin, m_dropMax + 1));

    public List<GameObject> GetDropList(int amount)
    {
        var result = new List<GameObject>();
        if (m_drops.Count == 0 || UnityEngine.Random.value > m_dropChance) return result;
        var pool = new List<DropData>(m_drops);
        for (int i = 0; i < amount && pool.Count > 0; i++)
        {
            float roll = UnityEngine.Random.Range(0f, pool.Sum(d => d.m_weight));
            var pick = pool.Last();
            foreach (var d in pool)
            {
                if (roll <= d.m_weight) { pick = d; break; }
                roll -= d.m_weight;
            }
            int stack = UnityEngine.Random.Range(Math.Max(1, pick.m_stackMin), Math.Max(1, pick.m_stackMax) + 1);
            for (int s = 0; s < stack; s++) result.Add(pick.m_item);
            if (m_oneOfEach) pool.Remove(pick);
        }
        return result;
    }
}

public class CharacterDrop : MonoBehaviour
{
    public List<Drop> m_drops = new();

    [Serializable]
    public class Drop
    {
        public GameObject m_prefab;
        public int m_amountMin = 1;
        public int m_amountMax = 1;
        public float m_chance = 1f;
        public bool m_onePerPlayer;
        public bool m_levelMultiplier = true;
        public bool m_dontScale;
    }

    /// <summary>
    /// m_onePerPlayer and m_dontScale are not read in this stub, so every drop rolls its amount and
    /// is multiplied by level alone; in the game a one-per-player drop gives one item per player
    /// instead of a rolled amount.
    /// </summary>
    public List<KeyValuePair<GameObject, int>> GenerateDropList()
    {
        var result = new List<KeyValuePair<GameObject, int>>();
        int level = GetComponent<Character>() ? GetComponent<Character>().m_level : 1;
        foreach (var drop in m_drops)
        {
            if (!drop.m_prefab || UnityEngine.Random.value > drop.m_chance) continue;
            int amount = UnityEngine.Random.Range(drop.m_amountMin, drop.m_amountMax + 1);
            if (drop.m_levelMultiplier) amount *= level;
            if (amount > 0) result.Add(new KeyValuePair<GameObject, int>(drop.m_prefab, amount));
        }
        return result;
    }
}

/// <summary>Translations of "$token" words, and "$KEY_button" as the key bound to that button.</summary>
public class Localization
{
    private static Localization m_instance;
    public static Localization instance => m_instance ??= new Localization();
    private readonly Dictionary<string, string> m_translations = new();
    private string m_language = "English";

    public string GetSelectedLanguage() => m_language;
    public void SetLanguage(string language) => m_language = language;
    public void AddWord(string key, string value) => m_translations[key] = value;
    public bool TryTranslate(string word, out string translated) => m_translations.TryGetValue(word, out translated);
    public void Reset() => m_translations.Clear();

    public string Localize(string text, params string[] words)
    {
        string result = Regex.Replace(text ?? "", @"\$(KEY_)?([\w]+)", m =>
        {
            if (m.Groups[1].Success)
                return ZInput.instance != null ? ZInput.instance.GetBoundKeyString(m.Groups[2].Value) : m.Value;
            return m_translations.TryGetValue(m.Groups[2].Value, out var t) ? t : m.Value;
        });
        for (int i = 0; i < words.Length; i++) result = result.Replace("$" + (i + 1), Localize(words[i]));
        return result;
    }
}
