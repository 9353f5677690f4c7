/*
 * Marks containers as ignored by the MultiUserChest mod when they carry a component of one of the
 * types registered through DisableAttribute. A postfix on Container.Awake checks each container
 * for those components and calls Disable, which writes a "MUC_Ignore" flag to the container's ZDO
 * if this client owns the network view.
 */
using HarmonyLib;
using System;

namespace BelriRix.Compatibility;
/// <summary>
/// Ignore when MultiUserChest init
/// </summary>
[HarmonyPatch]
internal static class MultiUserChest {

    /// <summary>
    /// Each constructed DisableAttribute replaces this whole array rather than adding to it.
    /// </summary>
    private static Type[] _disabledTypes = Array.Empty<Type>();
    [AttributeUsage(AttributeTargets.Class)]
    internal sealed class DisableAttribute : Attribute {
        public DisableAttribute(params Type[] types) {
            _disabledTypes = types;
        }
    }

    /// <summary>
    /// Ordered before the MultiUserChest patch on the same method.
    /// </summary>
    [HarmonyBefore("com.maxsch.valheim.MultiUserChest")]
    [HarmonyPostfix]
    [HarmonyPatch(typeof(Container), nameof(Container.Awake))]
    private static void Container_Awake(Container __instance) {
        foreach (var type in _disabledTypes) {
            if (__instance.GetComponent(type)) {
                // Several matching types may call Disable more than once, which is harmless
                // because the flag is only written while unset.
                Disable(__instance);
            }
        }
    }

    internal static void Disable(Container container) {
        // Only the owner writes the ZDO.
        if (!container.m_nview.IsOwner())
            return;

        Log.Info("Disable Multi User Chest");
        var zdo = container.m_nview.GetZDO();
#pragma warning disable CS0618 // Type or member is obsolete
        if (!zdo.GetBool("MUC_Ignore")) {
            zdo.Set("MUC_Ignore", true);
        }
#pragma warning restore CS0618 // Type or member is obsolete
    }
}
