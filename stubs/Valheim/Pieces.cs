// Stand-in for the game Valheim (assembly_valheim): built pieces (signs, chests, fires, doors, wards) and mined rocks. Not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class Piece : MonoBehaviour
{
    public string m_name = "";
    public ZNetView m_nview;

    public void Awake() => m_nview = GetComponent<ZNetView>();

    public void SetCreator(long uid)
    {
        if (m_nview && m_nview.IsOwner()) m_nview.GetZDO().Set(ZDOVars.s_creator, uid);
    }

    public long GetCreator() => m_nview && m_nview.IsValid() ? m_nview.GetZDO().GetLong(ZDOVars.s_creator) : 0;
    public bool IsPlacedByPlayer() => GetCreator() != 0;
    public bool IsCreator() => Player.m_localPlayer && GetCreator() == Player.m_localPlayer.GetPlayerID();
}

/// <summary>Breaks a piece: its destroyed callbacks run, then it leaves the world.</summary>
public class WearNTear : MonoBehaviour
{
    public Action m_onDestroyed;

    public void Destroy()
    {
        m_onDestroyed?.Invoke();
        ZNetScene.instance.Destroy(gameObject);
    }
}

/// <summary>A ward: where one is enabled, only its creator and permitted players have access.</summary>
public class PrivateArea : MonoBehaviour
{
    public static readonly List<PrivateArea> m_allAreas = new();
    public float m_radius = 32f;
    public ZNetView m_nview;
    public Piece m_piece;
    /// <summary>
    /// Permitted players live only in this in-memory list here, so they are lost when the ward
    /// unloads, while the game keeps them in the ward's ZDO, where they are saved and shared.
    /// </summary>
    public readonly List<long> m_permitted = new();

    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_piece = GetComponent<Piece>();
        m_allAreas.Add(this);
    }

    public void OnDestroy() => m_allAreas.Remove(this);

    public bool IsEnabled() => m_nview.GetZDO().GetBool(ZDOVars.s_enabled);
    public void SetEnabled(bool enabled) => m_nview.GetZDO().Set(ZDOVars.s_enabled, enabled);
    public void AddPermitted(long playerID) => m_permitted.Add(playerID);
    public bool IsInside(Vector3 point, float radius) => Vector3.Distance(transform.position, point) < m_radius + radius;

    public bool HaveLocalAccess()
    {
        var player = Player.m_localPlayer;
        return player && (m_piece.GetCreator() == player.GetPlayerID() || m_permitted.Contains(player.GetPlayerID()));
    }

    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false)
    {
        foreach (var area in m_allAreas)
            if (area && area.IsEnabled() && area.IsInside(point, radius) && !area.HaveLocalAccess())
            {
                if (flash && Player.m_localPlayer) Player.m_localPlayer.Message(MessageHud.MessageType.Center, "$msg_privatezone");
                return false;
            }
        return true;
    }
}

public class Sign : MonoBehaviour, Hoverable, Interactable, TextReceiver
{
    public TextMeshProUGUI m_textWidget;
    public string m_name = "$piece_sign";
    public string m_defaultText = "Sign";
    public int m_characterLimit = 50;
    public ZNetView m_nview;
    public string m_currentText;
    public bool m_isViewable = true;

    public void Awake()
    {
        m_currentText = m_defaultText;
        m_nview = GetComponent<ZNetView>();
        if (!m_nview.IsValid()) return;
        UpdateText();
        InvokeRepeating(nameof(UpdateText), 2f, 2f);
    }

    public string GetHoverText()
    {
        if (!PrivateArea.CheckAccess(transform.position, 0f, false)) return "\"" + GetText() + "\"";
        return Localization.instance.Localize("\"" + GetText() + "\"\n[<color=yellow><b>$KEY_Use</b></color>] $piece_sign_input");
    }

    public string GetHoverName() => m_name;

    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold || !PrivateArea.CheckAccess(transform.position)) return false;
        TextInput.instance.RequestText(this, "$piece_sign_input", m_characterLimit);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    public void UpdateText()
    {
        string text = GetText();
        if (m_currentText == text) return;
        m_currentText = text;
        m_textWidget.text = text;
    }

    public string GetText() => m_nview.GetZDO().GetString(ZDOVars.s_text, m_defaultText);

    public void SetText(string text)
    {
        if (!PrivateArea.CheckAccess(transform.position)) return;
        m_nview.ClaimOwnership();
        m_nview.GetZDO().Set(ZDOVars.s_text, text);
        UpdateText();
    }
}

public class Vagon : MonoBehaviour { }

public class Ship : MonoBehaviour { }

public class Container : MonoBehaviour, Hoverable, Interactable
{
    public enum PrivacySetting { Private, Group, Public }
    public string m_name = "Container";
    public int m_width = 3;
    public int m_height = 2;
    public PrivacySetting m_privacy = PrivacySetting.Public;
    public Vagon m_wagon;
    public Piece m_piece;
    public ZNetView m_nview;
    public Inventory m_inventory;
    public bool m_loading;
    public uint m_lastRevision = uint.MaxValue;
    public string m_lastDataString = "";

    public void Awake()
    {
        m_nview = GetComponentInParent<ZNetView>();
        if (!m_piece) m_piece = GetComponent<Piece>();
        m_inventory = new Inventory(m_name, null, m_width, m_height);
        m_inventory.m_onChanged = OnContainerChanged;
        if (GetComponent<WearNTear>() is { } wearNTear) wearNTear.m_onDestroyed += OnDestroyed;
        if (m_nview && m_nview.IsValid()) InvokeRepeating(nameof(CheckForChanges), 0f, 1f);
    }

    public Inventory GetInventory() => m_inventory;
    public bool IsOwner() => m_nview.IsOwner();
    public string GetHoverText() => Localization.instance.Localize(m_name + "\n[<color=yellow><b>$KEY_Use</b></color>] $piece_container_open");
    public string GetHoverName() => m_name;

    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold) return false;
        if (m_privacy == PrivacySetting.Private && !m_piece.IsCreator())
        {
            character.Message(MessageHud.MessageType.Center, "$piece_noaccess");
            return true;
        }
        if (InventoryGui.instance) InventoryGui.instance.Show(this);
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    /// <summary>Items changed here: the owner saves them to the ZDO.</summary>
    public void OnContainerChanged()
    {
        if (m_loading || !IsOwner()) return;
        Save();
    }

    private void Save()
    {
        string data = m_inventory.Save();
        m_nview.GetZDO().Set(ZDOVars.s_items, data);
        m_lastRevision = m_nview.GetZDO().DataRevision;
        m_lastDataString = data;
    }

    private void CheckForChanges()
    {
        if (m_nview.IsValid()) Load();
    }

    /// <summary>Reads items that another client saved to the ZDO.</summary>
    private void Load()
    {
        var zdo = m_nview.GetZDO();
        if (zdo.DataRevision == m_lastRevision) return;
        string data = zdo.GetString(ZDOVars.s_items, "");
        if (data == m_lastDataString) { m_lastRevision = zdo.DataRevision; return; }
        m_loading = true;
        m_inventory.Load(data);
        m_loading = false;
        m_lastRevision = zdo.DataRevision;
        m_lastDataString = data;
    }

    /// <summary>Smashed: the contents fall out.</summary>
    public void OnDestroyed()
    {
        if (m_nview.IsOwner()) m_inventory.RemoveAll();
    }
}

public class Fireplace : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "Fire";
    public Piece m_piece;
    public ZNetView m_nview;
    public float m_startFuel = 3f;
    public float m_maxFuel = 10f;
    public ItemDrop m_fuelItem;
    public bool m_infiniteFuel;
    public bool m_canRefill = true;
    public bool m_canTurnOff;

    public void Awake()
    {
        m_nview = GetComponent<ZNetView>();
        m_piece = GetComponent<Piece>();
        if (m_nview.IsOwner() && m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, -1f) < 0f) m_nview.GetZDO().Set(ZDOVars.s_fuel, m_startFuel);
        m_nview.Register(nameof(RPC_AddFuel), RPC_AddFuel);
    }

    public string GetHoverText() => Localization.instance.Localize($"{m_name} ( $piece_fire_fuel {Mathf.Ceil(m_nview.GetZDO().GetFloat(ZDOVars.s_fuel))}/{m_maxFuel} )\n[<color=yellow><b>$KEY_Use</b></color>] $piece_use {m_fuelItem.m_itemData.m_shared.m_name}");
    public string GetHoverName() => m_name;

    public bool Interact(Humanoid user, bool hold, bool alt)
    {
        if (hold) return false;
        var inventory = user.GetInventory();
        string fuel = m_fuelItem.m_itemData.m_shared.m_name;
        if (!inventory.HaveItem(fuel))
        {
            user.Message(MessageHud.MessageType.Center, "$msg_outof " + fuel);
            return false;
        }
        if (Mathf.CeilToInt(m_nview.GetZDO().GetFloat(ZDOVars.s_fuel)) >= m_maxFuel)
        {
            user.Message(MessageHud.MessageType.Center, Localization.instance.Localize("$msg_cantaddmore", fuel));
            return false;
        }
        user.Message(MessageHud.MessageType.Center, "$msg_fireadding " + fuel);
        inventory.RemoveItem(fuel, 1);
        m_nview.InvokeRPC(nameof(RPC_AddFuel));
        return true;
    }

    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;

    /// <summary>
    /// Fuel here only ever rises, through this RPC, and nothing burns it down, while the game's
    /// fireplace uses up fuel over time unless m_infiniteFuel is set.
    /// </summary>
    private void RPC_AddFuel(long sender)
    {
        if (!m_nview.IsOwner()) return;
        var zdo = m_nview.GetZDO();
        zdo.Set(ZDOVars.s_fuel, Mathf.Clamp(zdo.GetFloat(ZDOVars.s_fuel) + 1f, 0f, m_maxFuel));
    }
}

public class Door : MonoBehaviour, Hoverable, Interactable
{
    public string m_name = "$piece_door";
    public ItemDrop m_keyItem;
    public ZNetView m_nview;

    public void Awake() => m_nview = GetComponentInParent<ZNetView>();

    public bool IsOpen() => m_nview.GetZDO().GetInt(ZDOVars.s_state) != 0;
    public string GetHoverText() => Localization.instance.Localize(m_name + "\n[<color=yellow><b>$KEY_Use</b></color>] " + (IsOpen() ? "$piece_door_close" : "$piece_door_open"));
    public string GetHoverName() => m_name;

    /// <summary>
    /// No ward check is made here, so anyone may open the door inside an enabled ward, while the
    /// game's Door by default refuses players who lack access.
    /// </summary>
    public bool Interact(Humanoid character, bool hold, bool alt)
    {
        if (hold) return false;
        if (!IsOpen() && m_keyItem && !HaveKey(character))
        {
            character.Message(MessageHud.MessageType.Center, Localization.instance.Localize("$msg_door_needkey", m_keyItem.m_itemData.m_shared.m_name));
            return true;
        }
        // Only the open state 1 is written here, while the game writes 1 or -1 depending on which
        // side the user stands, so the door swings away from them.
        m_nview.GetZDO().Set(ZDOVars.s_state, IsOpen() ? 0 : 1);
        return true;
    }

    private bool HaveKey(Humanoid character) => character.GetInventory().HaveItem(m_keyItem.m_itemData.m_shared.m_name);
    public bool UseItem(Humanoid user, ItemDrop.ItemData item) => false;
}

public class MineRock : MonoBehaviour
{
    public string m_name = "";
    public float m_health = 2f;
    public DropTable m_dropItems = new();

    /// <summary>Mined out: the drops fall where it stood, and it is gone.</summary>
    public List<GameObject> Mine()
    {
        var drops = m_dropItems.GetDropList();
        foreach (var drop in drops) Instantiate(drop, transform.position, Quaternion.identity);
        Destroy(gameObject);
        return drops;
    }
}

public class DropOnDestroyed : MonoBehaviour
{
    public DropTable m_dropWhenDestroyed = new();
}

/// <summary>Places its creature once, unless that creature still lives.</summary>
public class CreatureSpawner : MonoBehaviour
{
    public GameObject m_creaturePrefab;
    public ZNetView m_nview;
    public GameObject m_spawned;

    public void Awake()
    {
        m_nview = GetComponentInParent<ZNetView>();
        InvokeRepeating(nameof(UpdateSpawner), 0f, 1f);
    }

    private void UpdateSpawner()
    {
        if (!m_creaturePrefab || m_spawned) return;
        var zdo = m_nview ? m_nview.GetZDO() : null;
        string key = "spawned_" + name;
        if (zdo != null && zdo.GetBool(key)) return;
        m_spawned = Instantiate(m_creaturePrefab, transform.position, transform.rotation);
        zdo?.Set(key, true);
    }
}

public class Heightmap : MonoBehaviour
{
    [Flags]
    public enum Biome { None = 0, Meadows = 1, Swamp = 2, Mountain = 4, BlackForest = 8, Plains = 16, AshLands = 32, DeepNorth = 64, Ocean = 256, Mistlands = 512, All = 895 }

    [Flags]
    public enum BiomeArea { Edge = 1, Median = 2, Everything = 3 }
}

public class EnvMan : MonoBehaviour
{
    public static EnvMan instance;
    public long m_dayLengthSec = 1200;

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }
    public int GetDay(double time) => (int)(time / m_dayLengthSec);
    public int GetCurrentDay() => GetDay(ZNet.instance.GetTimeSeconds());
}
