using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BelriRix;

namespace EvsaNex;

/// <summary>
/// Finds the searchables in range that hold an item and highlights them for Highlight Duration.
/// </summary>
internal static class Search
{
    public static Result Result { get; private set; } = new(string.Empty, Vector3.zero, new List<ISearchable>());

    /// <summary>
    /// With cancelDoubleSearch, the same search again while its highlights still show is skipped.
    /// With searchAdditional, the new finds are added to those already shown instead of replacing
    /// them.
    /// </summary>
    public static void Find<T>(Dictionary<T, Vector3> all, string itemName, Vector3 position, float range,
        bool cancelDoubleSearch = false, bool searchAdditional = false) where T : ISearchable
    {
        if (cancelDoubleSearch && Result.IsShowing && Result.ItemName == itemName && Result.Position == position)
        {
            Log.Debug($"Search already showing: {itemName}");
            return;
        }

        var found = all.InRange(position, range).Where(s => s.HaveItem(itemName)).Cast<ISearchable>().ToList();
        Log.Info($"Search {itemName.Localize()}: found {found.Count} in {range}m");

        if (searchAdditional && Result.IsShowing)
            found = Result.Found.Where(s => (Object)s).Union(found).ToList();
        else
            Result.Clear();

        Result = new Result(itemName, position, found);
        var duration = Configs.HighlightDuration.Value;
        if (duration <= 0f)
            return;
        foreach (var searchable in found)
            QuickOutline.Highlight(searchable.transform.gameObject, duration, Configs.HighlightBlinkPerSecond.Value);
        Result.ShowUntil = Time.time + duration;
    }

    public static void Reset()
    {
        Result.Clear();
        Result = new Result(string.Empty, Vector3.zero, new List<ISearchable>());
    }
}

internal class Result
{
    public readonly string ItemName;
    public readonly Vector3 Position;
    public readonly List<ISearchable> Found;
    public float ShowUntil;

    public Result(string itemName, Vector3 position, List<ISearchable> found)
    {
        ItemName = itemName;
        Position = position;
        Found = found;
    }

    public bool IsShowing => Time.time < ShowUntil;

    /// <summary>Turns the local player toward the closest find, over LookAnimationTime.</summary>
    public void LookAtClosest()
    {
        var player = Player.m_localPlayer;
        if (!player)
            return;
        var from = player.transform.position;
        var closest = Found.Where(s => (Object)s)
            .OrderBy(s => s.transform.position.DistanceToSqr(from))
            .FirstOrDefault();
        if (closest == null)
            return;
        player.SetLookDir(closest.transform.position - from, Configs.LookAnimationTime);
    }

    /// <summary>Takes the highlights off.</summary>
    public void Clear()
    {
        foreach (var searchable in Found.Where(s => (Object)s))
        {
            var outline = searchable.transform.GetComponent<QuickOutline>();
            if (outline)
                Object.Destroy(outline);
        }

        ShowUntil = 0f;
    }
}
