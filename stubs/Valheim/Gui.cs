// Stand-in for the game Valheim (assembly_valheim): the title screen and the in-game windows and hints. Not the game's code.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>The title screen.</summary>
public class FejdStartup : MonoBehaviour
{
    public static FejdStartup instance;

    public void Awake()
    {
        instance = this;
        ZInput.instance.Load();
    }

    public void OnDestroy() { if (instance == this) instance = null; }
}

public class Hud : MonoBehaviour
{
    public static Hud instance;
    public TMP_Text m_hoverName;
    public bool m_radialOpen;

    public void Awake()
    {
        instance = this;
        m_hoverName = new GameObject("HoverName").AddComponent<TextMeshProUGUI>();
        m_hoverName.transform.SetParent(transform);
    }

    public void OnDestroy() { if (instance == this) instance = null; }
    public static bool InRadial() => instance && instance.m_radialOpen;

    public void Update()
    {
        var player = Player.m_localPlayer;
        var hoverable = player && player.m_hovering ? player.m_hovering.GetComponentInParent<Hoverable>() : null;
        m_hoverName.text = hoverable != null ? hoverable.GetHoverText() : "";
    }
}

public class MessageHud : MonoBehaviour
{
    public enum MessageType { TopLeft = 1, Center = 2 }
    public static MessageHud instance;
    public TMP_Text m_messageCenterText;
    public readonly List<string> m_messages = new();

    public void Awake()
    {
        instance = this;
        m_messageCenterText = new GameObject("CenterMessage").AddComponent<TextMeshProUGUI>();
        m_messageCenterText.transform.SetParent(transform);
    }

    public void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>
    /// The amount and icon are ignored here, and every message is only localized, put into the
    /// center text if it is a center message, and added to m_messages; the game's MessageHud queues
    /// top-left messages and shows them with their amount and icon.
    /// </summary>
    public void ShowMessage(MessageType type, string text, int amount = 0, Sprite icon = null)
    {
        text = Localization.instance.Localize(text);
        if (type == MessageType.Center) m_messageCenterText.text = text;
        m_messages.Add(text);
    }
}

/// <summary>The key hints shown at the screen's edge, one group per context.</summary>
public class KeyHints : MonoBehaviour
{
    public static KeyHints instance;
    public GameObject m_buildHints;
    public GameObject m_combatHints;
    public GameObject m_bowHints;
    public GameObject m_inventoryHints;
    public GameObject m_barberHints;
    public GameObject m_fishingHints;
    public GameObject m_radialHints;

    public void Awake()
    {
        instance = this;
        m_buildHints = Group("BuildHints");
        m_combatHints = Group("CombatHints");
        m_bowHints = Group("BowHints");
        m_inventoryHints = Group("InventoryHints");
        m_barberHints = Group("BarberHints");
        m_fishingHints = Group("FishingHints");
        m_radialHints = Group("RadialHints");
    }

    private GameObject Group(string name)
    {
        var group = new GameObject(name);
        group.transform.SetParent(transform);
        var hint = new GameObject("Hint");
        hint.transform.SetParent(group.transform);
        new GameObject("Text").AddComponent<TextMeshProUGUI>().transform.SetParent(hint.transform);
        return group;
    }

    public void OnDestroy() { if (instance == this) instance = null; }

    /// <summary>
    /// Only the inventory group is switched here; the game's KeyHints.Update picks among the build,
    /// combat, bow and other groups by what the player is doing.
    /// </summary>
    public void Update()
    {
        m_inventoryHints.SetActive(InventoryGui.IsVisible());
    }
}

public class InventoryGrid : MonoBehaviour
{
    public class Element
    {
        public Vector2i m_pos;
    }

    public Inventory m_inventory;
    private Element m_hovered;

    public Inventory GetInventory() => m_inventory;
    public Element GetHoveredElement() => m_hovered;

    // Stand-in only: the mouse over an item of the grid, or over nothing.
    public void Hover(ItemDrop.ItemData item) => m_hovered = item == null ? null : new Element { m_pos = item.m_gridPos };
}

public class InventoryGui : MonoBehaviour
{
    public static InventoryGui instance;
    public InventoryGrid m_playerGrid;
    public Container m_currentContainer;
    private bool m_visible;

    public void Awake()
    {
        instance = this;
        m_playerGrid = new GameObject("PlayerGrid").AddComponent<InventoryGrid>();
        m_playerGrid.transform.SetParent(transform);
    }

    public void OnDestroy() { if (instance == this) instance = null; }
    public static bool IsVisible() => instance && instance.m_visible;

    public void Show(Container container)
    {
        m_visible = true;
        m_currentContainer = container;
        m_playerGrid.m_inventory = Player.m_localPlayer ? Player.m_localPlayer.GetInventory() : null;
    }

    public void Hide()
    {
        m_visible = false;
        m_currentContainer = null;
        m_playerGrid.Hover(null);
    }

    public void Update()
    {
        if (ZInput.GetButtonDown("Inventory") && !TextInput.IsVisible())
        {
            if (m_visible) Hide();
            else Show(null);
        }
    }
}

/// <summary>The text entry box that signs and renames open.</summary>
public class TextInput : MonoBehaviour
{
    public static TextInput instance;
    public TextReceiver m_queuedSign;
    public string m_topic;
    private bool m_visible;

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }
    public static bool IsVisible() => instance && instance.m_visible;

    /// <summary>
    /// charLimit is ignored in this stub, so any length of text reaches SetText; the game's
    /// TextInput limits the entry to that many characters.
    /// </summary>
    public void RequestText(TextReceiver sign, string topic, int charLimit)
    {
        m_queuedSign = sign;
        m_topic = topic;
        m_visible = true;
    }

    /// <summary>The player confirms the text entered.</summary>
    public void OnEnter(string text)
    {
        m_visible = false;
        m_queuedSign?.SetText(text);
        m_queuedSign = null;
    }

    public void Hide()
    {
        m_visible = false;
        m_queuedSign = null;
    }
}

public class Menu : MonoBehaviour
{
    public static Menu instance;
    public bool m_visible;

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }
    public static bool IsVisible() => instance && instance.m_visible;
}
