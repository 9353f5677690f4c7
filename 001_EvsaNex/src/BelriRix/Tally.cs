using System.Collections.Generic;
using System.Linq;

namespace BelriRix;

/// <summary>
/// Counts by key. A missing key counts 0, so 20, 0 and 5 added under one key give 25.
/// </summary>
public class Tally<T> : Dictionary<T, int>
{
    public new int this[T key]
    {
        get => TryGetValue(key, out var count) ? count : 0;
        set => base[key] = value;
    }

    /// <summary>Keys whose count differs between the two, either way.</summary>
    public HashSet<T> Diff(Tally<T> other)
    {
        return Keys.Union(other.Keys).Where(key => this[key] != other[key]).ToHashSet();
    }
}
