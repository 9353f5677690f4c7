/*
 * Lets search code ask any object for a per-item count by name.
 */
using UnityEngine;

namespace EvsaNex;

public interface ISearchable
{
    bool HaveItem(string itemName);
    int GetItemTotal(string itemName);
    Piece Piece { get; }
    Transform transform { get; }
}
