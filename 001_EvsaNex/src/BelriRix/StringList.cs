/*
 * Keeps the names of a comma-separated config value as a set; the static constructor registers a
 * TOML converter so config entries of this type are read through Parse and written through
 * ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;

namespace BelriRix;

/// <summary>
/// A comma-separated list of names, written to the config file as text.
/// </summary>
public sealed class StringList
{
    public static readonly StringList Empty = new(Array.Empty<string>());
    private readonly HashSet<string> _items;

    static StringList()
    {
        TomlTypeConverter.AddConverter(typeof(StringList), new TypeConverter
        {
            ConvertToString = (value, _) => value.ToString(),
            ConvertToObject = (text, _) => Parse(text)
        });
    }

    public StringList(IEnumerable<string> items)
    {
        _items = new HashSet<string>(items);
    }

    public static StringList Parse(string text)
    {
        // Parse("a, ,b,a") trims each piece, drops the empty one and keeps a only once, so
        // Contains, which compares case-sensitively, matches a and b.
        return new StringList(text.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0));
    }

    public bool Contains(string item) => _items.Contains(item);

    public override string ToString() => string.Join(", ", _items);
}
