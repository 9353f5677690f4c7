/*
 * Two callbacks around a relocation; the after hook receives the earlier position and rotation.
 */
using UnityEngine;

namespace BelriRix;

public interface IRedecorate
{
    void OnRedecorateBefore();
    void OnRedecorateAfter((Vector3 position, Quaternion rotation) before);
}
