/*
 * Tracks player-placed, non-private containers so that nearby item signs show current quantities.
 * Containers get this component from a Container.Awake postfix or from Init, and Start removes
 * ignored ones and records the rest with their position in All. Every 2 s each watcher compares
 * the container's revision and data string with its snapshot. If they differ and the local player
 * is within 25 units, it recounts items, diffs them against the previous totals and refreshes
 * signs for the changed names. Harmony patches trigger the same check when a container is placed,
 * destroyed or changed by its owner, and moving a container refreshes signs at both positions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using HarmonyLib;
using BelriRix;
using static UnityEngine.Rendering.VirtualTexturing.Debugging;

namespace EvsaNex;

/// <summary>
/// List of each <see cref="Container"/> that would have a sign placed next to it.
/// Can be used to list all chests with a specific item inside.
/// </summary>
[DisallowMultipleComponent]
public class ContainerWatcher : MonoBehaviour, ISearchable, IRedecorate {
    /// <summary>
    /// Positions are recorded at Start and after a move only, and InRange searches such as the
    /// fireplace fuel lookup read them.
    /// </summary>
    public static readonly Dictionary<ContainerWatcher, Vector3> All = new();

    private Container _watchedContainer;

    /// <summary>
    /// Per-name totals, filled lazily by ItemTotals and replaced by ContainerChanged.
    /// </summary>
    private Tally<string> _itemTotalsCache;
    /// <summary>
    /// Baseline that the next recount is diffed against.
    /// </summary>
    private Tally<string> _itemTotalsLastRevision;
    /// <summary>
    /// Snapshot of the container's revision and data string, compared by IsRevisionCurrent.
    /// </summary>
    private uint _lastDataRevision;
    private string _lastDataBase64;

    Transform ISearchable.transform => transform;
    /// <summary>
    /// Reads cached totals, which may lag the inventory until the next ContainerChanged.
    /// </summary>
    public int GetItemTotal(string itemName) => ItemTotals[itemName];
    /// <summary>
    /// Unlike GetItemTotal, this reads the live inventory.
    /// </summary>
    public bool HaveItem(string itemName) => _watchedContainer.GetInventory().HaveItem(itemName);
    public Container GetContainer() => _watchedContainer;

    public Piece Piece => _watchedContainer.m_piece;
    private ZNetView NetView => _watchedContainer.m_nview;
    private Tally<string> ItemTotals {
        get {
            _itemTotalsCache ??= _watchedContainer.GetInventory().SumItemsByName();
            // Start takes the baseline; until then the current totals become it.
            _itemTotalsLastRevision ??= _itemTotalsCache;
            return _itemTotalsCache;
        }
        // The setter replaces only the cache, and the caller resets the baseline separately.
        set => _itemTotalsCache = value;
    }
    private bool IsPrivateChest => _watchedContainer.m_privacy == Container.PrivacySetting.Private;
    private bool IsPlacedByPlayer => _watchedContainer.m_piece && _watchedContainer.m_piece.IsPlacedByPlayer();
    private bool IsVehicle => _watchedContainer.m_wagon || gameObject.GetComponentInParent<Ship>();
    /// <summary>
    /// Ignored when the container is missing, private, the build ghost, not placed by a player, or
    /// on a wagon or ship.
    /// </summary>
    private bool IsIgnored => !_watchedContainer || IsPrivateChest || IsBuildCursor || !IsPlacedByPlayer || IsVehicle;
    private bool IsBuildCursor => Player.m_localPlayer && Player.m_localPlayer.m_placementGhost == gameObject;

    /// <summary>
    /// Covers containers that exist before the Awake patch applies, and skips any that already have
    /// a watcher.
    /// </summary>
    internal static void Init() {
        foreach (var container in FindObjectsByType<Container>(FindObjectsSortMode.None)) {
            if (!container.gameObject.TryGetComponent(out ContainerWatcher _)) {
                Log.Debug("Init ContainerWatcher");
                container.gameObject.AddComponent<ContainerWatcher>();
            }
        }
    }
    /// <summary>
    /// Each Destroy leads to OnDestroy, which removes the watcher from All.
    /// </summary>
    internal static void Shutdown() {
        var watchers = FindObjectsOfType<ContainerWatcher>();
        Log.Info($"- Containers: {watchers.Length}");
        foreach (var watcher in watchers) {
            Destroy(watcher);
        }
    }

    private void Awake() {
        _watchedContainer = GetComponent<Container>();

        // The parent Piece is needed by IsPlacedByPlayer and by the Piece property.
        if (!_watchedContainer.m_piece) {
            // gate container can not find parent piece?
            _watchedContainer.m_piece = transform.GetComponentInParent<Piece>();
        }
    }

    private void Start() {
        // Ignored watchers remove themselves before joining All.
        if (IsIgnored) {
            Log.Debug($"Ignored: {this}, IsBuildCursor: {IsBuildCursor}");
            Destroy(this);
            return;
        }
        All.Add(this, transform.position);
        RevisionUpdate();
        // Overwrites any baseline set earlier by ItemTotals, so later diffs start from the
        // contents at Start.
        _itemTotalsLastRevision = _watchedContainer.GetInventory().SumItemsByName();
        // The first poll comes 2 s after Start, then one every 2 s.
        InvokeRepeating(nameof(CheckIfContainerChanged), 2f, 2f);
        Log.Debug($"Start Watching: {this}");
    }

    private void OnDestroy() {
        // The network view may be reset by now, so the creator can read as none: no IsIgnored here.
        if (!All.Remove(this))
            return;

        // Only watchers that reached All log here.
        Log.Debug($"Stop Watching: {this}");
    }

    public void OnRedecorateBefore() {

    }

    /// <summary>
    /// before holds the old position and rotation. Signs near the old spot update with no
    /// player-distance limit, then signs near the new spot update within 25 units, skipping those
    /// already done, so a sign near both updates once.
    /// </summary>
    public void OnRedecorateAfter((Vector3, Quaternion) before) {
        Log.Info("After move, updating signs...");

        var afterPos = transform.position;
        All[this] = afterPos;
        // Every item name in the container, not only changed ones, since the container may have
        // left or reached different signs.
        var itemsToUpdate = _watchedContainer.GetInventory().SumItemsByName().Keys.ToHashSet();

        Log.Info($"Updating signs at old position: {before.Item1.XZY()}");
        HashSet<SignItem> justFound = UpdateSigns(itemsToUpdate, before.Item1, float.PositiveInfinity);

        Log.Info($"Updating signs at new position: {afterPos.XZY()}");
        UpdateSigns(itemsToUpdate, afterPos, maxPlayerDistance: 25f, ignoreSigns: justFound);
    }

    private void CheckIfContainerChanged() {
        var player = Player.m_localPlayer;
        if (!player)
            return;
        // The cheap revision comparison runs before the distance check.
        if (IsRevisionCurrent())
            return;
        if (!player.InRange(this, 25f))
            return;
        ContainerChanged();
    }

    /// <summary>
    /// Recounts, diffs against the baseline, then resets both baseline and revision snapshot before
    /// any sign work, so a change that leaves totals equal is not checked again.
    /// </summary>
    private void ContainerChanged() {
        Log.Debug($"Checking content: {this}");
        ItemTotals = _watchedContainer.GetInventory().SumItemsByName();
        var changedItems = ItemTotals.Diff(_itemTotalsLastRevision);
        _itemTotalsLastRevision = ItemTotals;
        RevisionUpdate();

        if (changedItems.Count == 0) {
            return;
        }
        Log.Debug($"Changed Items: {changedItems.Count}: {changedItems.Join()}");
        UpdateSigns(changedItems, transform.position, 25f);
        Log.Debug($"Changed, revision: {_lastDataRevision} owner: {_watchedContainer.IsOwner()} loading: {_watchedContainer.m_loading} {this}");
    }

    private void RevisionUpdate() {
        _lastDataRevision = _watchedContainer.m_lastRevision;
        _lastDataBase64 = _watchedContainer.m_lastDataString;
        Log.Debug($"Update Revision: {this}");
    }

    /// <summary>
    /// Both the revision number and the data string must match.
    /// </summary>
    private bool IsRevisionCurrent() => _lastDataRevision == _watchedContainer.m_lastRevision && _lastDataBase64 == _watchedContainer.m_lastDataString;

    /// <summary>
    /// Updates assigned signs within SignDetectRange of position whose item is in items, without a
    /// ward check, and returns the updated set.
    /// </summary>
    private static HashSet<SignItem> UpdateSigns(HashSet<string> items, Vector3 position, float maxPlayerDistance = 25f, HashSet<SignItem> ignoreSigns = null) {
        System.Diagnostics.Stopwatch sw = new();
        sw.Start();

        var updatedSigns = new HashSet<SignItem>();
        foreach (var sign in SignItem.All.InRange(position, Configs.SignDetectRange.Value)) {
            // The == true comparison treats a null ignoreSigns as excluding nothing.
            if (ignoreSigns?.Contains(sign) == true)
                continue;
            if (sign.IsAssignedItem && items.Contains(sign.ItemName)) {
                sign.UpdateQty(maxPlayerDistance);
                updatedSigns.Add(sign);
            }
        }

        sw.Stop();
        Log.Debug($"Update {updatedSigns.Count} signs in {sw.ElapsedMilliseconds}ms");

        return updatedSigns;
    }

    public override string ToString() => $"{_watchedContainer.m_name} {transform.position.XZY()}";

    // Helpers
    private static bool TryGetContainerWatcher(GameObject gameObject, out ContainerWatcher watcher) {
        // A watcher that is ignored but not yet destroyed by Start counts as absent.
        return gameObject.TryGetComponent(out watcher) && !watcher.IsIgnored;
    }

    private static bool InvokeContainerChanged(GameObject gameObject, float delay = 0f) {
        if (!TryGetContainerWatcher(gameObject, out var watcher)) {
            return false;
        }
        // A delay reschedules any pending run, so changes at 0, 0.05 and 0.08 s with 0.1 s delay
        // give one run at 0.18 s.
        if (delay == 0f) {
            watcher.ContainerChanged();
        } else {
            watcher.CancelInvoke(nameof(ContainerChanged));
            watcher.Invoke(nameof(ContainerChanged), delay);
        }
        return true;
    }

    // Patches
    [HarmonyPatch]
    private static class Patches {
        /// <summary>
        /// Can't subscribe on load
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Container), nameof(Container.Awake))]
        private static void Container_Awake(Container __instance) {
            // Adds the watcher to every container as it wakes.
            if (!__instance.gameObject.GetComponent<ContainerWatcher>()) {
                __instance.gameObject.AddComponent<ContainerWatcher>();
            }
        }

        /// <summary>
        /// Placed has no zdo
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPatch(typeof(Piece), nameof(Piece.SetCreator))]
        private static void ContainerPlaced(Piece __instance) {
            // A newly placed piece triggers an immediate recount and sign update.
            if (InvokeContainerChanged(__instance.gameObject)) {
                Log.Debug($"Container Placed: {__instance.name} {__instance.transform.position.XZY()}");
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Container), nameof(Container.OnDestroyed))]
        private static void Container_Smashed(Container __instance) {
            if (InvokeContainerChanged(__instance.gameObject)) {
                Log.Debug($"Container Smashed: {__instance.name} {__instance.transform.position.XZY()}");
            }
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Container), nameof(Container.OnContainerChanged))]
        private static void Container_OnContainerChanged(Container __instance) {
            // Changes during loading or on non-owners are skipped, and those containers rely on
            // the 2 s poll instead.
            if (__instance.m_loading || !__instance.IsOwner())
                return;
            if (InvokeContainerChanged(__instance.gameObject, 0.1f)) {
                Log.Debug("Container directly changed by current container owner.");
            }
        }
    }

}
