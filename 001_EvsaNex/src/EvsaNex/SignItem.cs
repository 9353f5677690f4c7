/*
 * Adds item tracking to placed signs and keeps each sign's assigned item in sync across peers. An
 * assignment travels as a stable hash of the drop prefab's name in a ZNetView RPC sent to
 * everybody. Each peer resolves the hash through ObjectDB and updates the icon and sign text, and
 * only the owner writes to the ZDO, which LoadFromZDO reads back in Start. The quantity is summed
 * from ContainerWatcher.All within SignDetectRange, and the label is refreshed from it every 0.05
 * seconds. The static All and LookupCache tables are filled in Start and Lookup and emptied in
 * OnDestroy and Shutdown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using BepInEx;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelriRix;

namespace EvsaNex;

/// <summary>
/// Sits on a child named "EvsaNex" under a vanilla Sign, which is the child that Lookup finds. It
/// tags the sign with an item and keeps the total of that item found in nearby containers.
/// </summary>
[DisallowMultipleComponent]
public class SignItem : MonoBehaviour, ISearchable, IRedecorate
{
    /// <summary>
    /// Null means no item is assigned; IsAssignedItem uses Unity's bool conversion, so a destroyed
    /// ItemDrop also reads as unassigned.
    /// </summary>
    private ItemDrop _item;

    [SerializeField] internal Sign vanillaSign;
    [SerializeField] internal Piece piece;
    [SerializeField] internal GameObject origLayout;
    [SerializeField] internal GameObject itemLayout;
    [SerializeField] internal TextMeshProUGUI qtyText;
    [SerializeField] internal Image iconImage;
    public enum ViewMode { Normal, ItemQty }
    public ViewMode Mode { get; private set; }

    /// <summary>
    /// Maps each live sign to its last known position; placement ghosts are never added, and
    /// OnRedecorateAfter refreshes the stored position.
    /// </summary>
    public static readonly Dictionary<SignItem, Vector3> All = new();
    private static readonly Dictionary<Sign, SignItem> LookupCache = new();

    public bool IsAssignedItem => _item;
    public string Text => IsAssignedItem ? ItemName : vanillaSign ? vanillaSign.GetText() : string.Empty;
    public string ItemName => _item ? _item.GetName() : string.Empty;
    /// <summary>
    /// Unlike ItemName, which falls back to an empty string, this throws when no item is assigned.
    /// </summary>
    public string ItemPrefabName => _item ? _item.GetPrefabName() : throw new NullReferenceException("Attempt to access prefab name when item is null");
    public int ItemQty { get; private set; }

    public bool HaveItem(string itemName)
    {
        return IsAssignedItem && ItemName == itemName;
    }

    /// <summary>
    /// The argument is not checked; any assigned sign reports its whole ItemQty, so matching the
    /// name depends on HaveItem.
    /// </summary>
    public int GetItemTotal(string itemName)
    {
        return IsAssignedItem ? ItemQty : 0;
    }

    Transform ISearchable.transform => transform;
    public Piece Piece => piece;

    /// <summary>
    /// The component sits on a child, so the parent is the object compared with the player's
    /// placement ghost.
    /// </summary>
    private bool IsBuildCursor =>
        Player.m_localPlayer && Player.m_localPlayer.m_placementGhost == transform.parent.gameObject;

    private ZNetView ZNview => vanillaSign.m_nview;

    internal static SignItem Lookup(Sign sign)
    {
        // Cached on first use. Throws NullReferenceException if the sign has no "EvsaNex" child.
        return LookupCache.TryGetValue(sign, out var comp)
            ? comp
            : LookupCache[sign] = sign.transform.Find("EvsaNex").GetComponent<SignItem>();
    }

    internal static void Init()
    {
        if (!PrefabInit.SignInit(ZNetScene.instance))
            return;

        var signs = FindObjectsByType<Sign>(FindObjectsSortMode.None);
        Log.Warning($"Hotreload {nameof(SignItem)} x{signs.Length}");
        foreach (var sign in signs)
            PrefabInit.CreateStructure(sign);
    }

    internal static void Shutdown()
    {
        LookupCache.Clear();
        All.Clear();

        PrefabInit.RemoveStructure();

        var signs = Resources.FindObjectsOfTypeAll<SignItem>();
        Log.Info($"Cleaning up Signs: {signs.Length}");
        foreach (var sign in signs)
            Destroy(sign);
    }


    /// <summary>
    /// Preview ghosts skip all setup. RPC handlers are registered before LoadFromZDO, and
    /// IsAssignedItem is read after it, so range polling only starts for signs that loaded a saved
    /// item.
    /// </summary>
    void Start()
    {
        if (IsBuildCursor)
            return;

        var position = transform.position;
        All.Add(this, position);

        ZNview.Register<int>(nameof(RPC_AssignItem), RPC_AssignItem);
        ZNview.Register(nameof(RPC_ResetSign), RPC_ResetSign);

        Log.Debug($"Starting {position}");
        LoadFromZDO();

        // Refreshes the label 20 times per second from the cached ItemQty; counting happens
        // elsewhere.
        InvokeRepeating(nameof(DisplayQty), 0f, .05f);
        if (IsAssignedItem)
            InvokeRepeating(nameof(InitWhenPlayerInRange), 0f, 0.2f);
    }

    void Update()
    {
        // Runs every frame, but SetViewMode returns early when the mode is unchanged, so layouts
        // only switch on a change.
        SetViewMode(IsAssignedItem ? ViewMode.ItemQty : ViewMode.Normal);
    }

    /// <summary>
    /// Shows the vanilla layout while disabled; the next Update after re-enabling restores the item
    /// layout if an item is assigned.
    /// </summary>
    void OnDisable() {
        SetViewMode(ViewMode.Normal);
    }

    /// <summary>
    /// Undoes exactly what Start did, so ghosts that never registered are skipped here too.
    /// </summary>
    void OnDestroy()
    {
        if (IsBuildCursor)
            return;
        Log.Debug($"Destroy {nameof(SignItem)} {transform.position.XZY()}");

        ZNview.Unregister(nameof(RPC_AssignItem));
        ZNview.Unregister(nameof(RPC_ResetSign));

        All.Remove(this);
        LookupCache.Remove(vanillaSign);
        Destroy(gameObject);
    }

    /// <summary>
    /// Polled every 0.2 s. It waits until a local, non-teleporting player is within 25 units, then
    /// cancels itself and runs the first count, so far-off signs do not scan containers at load.
    /// </summary>
    public void InitWhenPlayerInRange()
    {
        var player = Player.m_localPlayer;
        if (!player || !IsAssignedItem || player.IsTeleporting())
            return;
        if (player.InRange(this, 25f))
        {
            CancelInvoke(nameof(InitWhenPlayerInRange));
            UpdateQty(25f);
        }
    }

    public void OnRedecorateBefore()
    {
    }

    /// <summary>
    /// The stored position is updated before the recount so All matches the new location.
    /// </summary>
    public void OnRedecorateAfter((Vector3 position, Quaternion rotation) before)
    {
        Log.Info("Position changed, updating sign from nearby containers");
        All[this] = transform.position;
        UpdateQty();
    }

    /// <summary>
    /// Leaves ItemQty unchanged when no item is assigned or the player is out of range. Otherwise
    /// it sums GetItemTotal(ItemName) over containers in range; for example, containers holding 12,
    /// 0 and 30 give ItemQty 42.
    /// </summary>
    public void UpdateQty(float maxPlayerDistance = 25f)
    {
        if (!IsAssignedItem)
            return;

        var player = Player.m_localPlayer;
        if (!player || !player.InRange(this, maxPlayerDistance))
            return;
        Log.Debug("UpdateQty: " + this);

        var containersInRange = ContainerWatcher.All.InRange(transform.position, Configs.SignDetectRange.Value);
        var qty = 0;
        var containerCount = 0;
        var sw = new Stopwatch();
        sw.Start();
        foreach (var container in containersInRange)
        {
            containerCount++;
            var containerQty = container.GetItemTotal(ItemName);
            if (containerQty > 0)
            {
                qty += containerQty;
                Log.Debug($"+ {containerQty} from {container}");
            }
        }
        sw.Stop();
        // ItemQty is stored before the timing check; the check below only decides whether the
        // summary is logged as a warning or at debug level.
        ItemQty = qty;
        var msg = $"= {qty} Scan {containerCount} containers in {sw.ElapsedMilliseconds}ms: {this}";

        // protection against performance problems
        if (sw.ElapsedMilliseconds > 2)
        {
            Log.Warning(msg);
            return;
        }

        Log.Debug(msg);
    }

    /// <summary>
    /// The early return keeps SetActive calls to actual changes; an unlisted mode throws.
    /// </summary>
    private void SetViewMode(ViewMode newMode)
    {
        if (Mode == newMode)
            return;
        Mode = newMode;
        switch (Mode)
        {
            case ViewMode.Normal:
                origLayout.SetActive(true);
                itemLayout.SetActive(false);
                break;
            case ViewMode.ItemQty:
                origLayout.SetActive(false);
                itemLayout.SetActive(true);
                break;
            default:
                throw new Exception($"Unknown view mode: {newMode}");
        }
    }

    /// <summary>
    /// Sent to everybody, including the sender, so the local sign resets through the same handler
    /// as remote ones.
    /// </summary>
    public void ResetSign()
    {
        ZNview.InvokeRPC(ZNetView.Everybody, nameof(RPC_ResetSign));
    }

    /// <summary>
    /// Every peer clears its own state; only the owner writes the cleared value to the ZDO.
    /// </summary>
    private void RPC_ResetSign(long sender)
    {
        _item = null;
        SetVanillaSignText(null);
        if (ZNview.IsOwner())
            Save();
    }

    /// <summary>
    /// Null falls back to the sign's default text. The owner goes through Sign.SetText, which the
    /// SignPatch.SetText prefix also filters; non-owners only change the local fields and widget.
    /// </summary>
    private void SetVanillaSignText(string text)
    {
        text ??= vanillaSign.m_defaultText;
        if (ZNview.IsOwner())
        {
            vanillaSign.SetText(text);
        }
        else
        {
            vanillaSign.m_currentText = text;
            vanillaSign.m_textWidget.text = text;
            vanillaSign.m_isViewable = true;
        }
    }

    private void SetItem(ItemDrop item)
    {
        _item = item;
        iconImage.sprite = _item.GetIcon();
    }

    /// <summary>
    /// Only the hash of the drop prefab's name is sent; each receiver resolves it back through
    /// ObjectDB.GetItemPrefab.
    /// </summary>
    public void AssignItem(ItemDrop.ItemData item)
    {
        var hash = item.m_dropPrefab.name.GetStableHashCode();
        ZNview.InvokeRPC(ZNetView.Everybody, nameof(RPC_AssignItem), hash);
    }

    private void RPC_AssignItem(long sender, int itemHash)
    {
        Log.Debug($"Sender: {sender} Player's SessionID: {ZDOMan.GetSessionID()}");
        Log.Debug("PlayerName: " + Player.m_localPlayer?.GetPlayerName());
        Log.Debug($"ZNetView Owner? {ZNview.IsOwner()}");
        // A hash that this peer cannot resolve throws here instead of leaving a partly assigned
        // sign.
        if (!TryGetItemFromHash(itemHash, out var item))
            throw new Exception($"Unable to assign item. Could not get item from hash: {itemHash}");
        Log.Info("AssignItem: " + item.GetName());
        SetItem(item);

        if (ZNview.IsOwner())
            Save();

        // The localized item name becomes the sign's text, then the count is refreshed for the new
        // item.
        var name = Localization.instance.Localize(item.GetName());
        SetVanillaSignText(name);
        UpdateQty();
    }

    private void DisplayQty()
    {
        if (!IsAssignedItem)
            return;
        qtyText.text = ItemQty.ToHumanString();
    }

    /// <summary>
    /// Fails when no prefab matches the hash, or when the prefab has no ItemDrop; in the second
    /// case TryGetComponent has already set item to null.
    /// </summary>
    private static bool TryGetItemFromHash(int itemHash, out ItemDrop item)
    {
        var itemPrefab = ObjectDB.instance.GetItemPrefab(itemHash);
        if (!itemPrefab)
        {
            Log.Error($"Prefab not found for itemhash {itemHash}.  Was the mod removed?");
            item = null;
            return false;
        }

        if (!itemPrefab.TryGetComponent(out item))
        {
            Log.Error("ItemDrop component missing from " + itemPrefab.name);
            return false;
        }
        return true;
    }

    private void LoadFromZDO()
    {
        var zdo = ZNview.GetZDO();

        // Zero is the value Save writes when the item is cleared.
        var itemHash = zdo.GetInt(ZDOVars.s_itemPrefab);
        if (itemHash == 0) return; // unassigned item:
        if (TryGetItemFromHash(itemHash, out var item))
            SetItem(item);
    }

    private void Save()
    {
        if (!ZNview.IsOwner())
            return;
        if (_item != null)
            Log.Debug("Save item: " + _item.GetName());
        ZNview.GetZDO().Set(ZDOVars.s_itemPrefab, _item ? _item.GetStableHashCode() : 0);
    }

    // for logging / debugging
    public override string ToString()
    {
        // Falls back from the item name to the vanilla sign text, and uses "(unknown)" when both
        // are empty.
        var text = Text != string.Empty ? Text : "(unknown)";
        return $"{text} {transform.position.XZY()}";
    }
}
