/*
 * InRange filters a dictionary of objects and positions by distance. FindLightsFuel patches
 * fireplace interaction. When a fireplace can take fuel and the player carries none, it searches
 * the watched containers in ContainerWatcher.All for the fuel item and turns the player toward the
 * closest match. A full fireplace shows a message and skips the game's own handling.
 */
using BepInEx.Configuration;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using HarmonyLib;
using BelriRix;

namespace EvsaNex;

/// <summary>
/// Extensions
/// </summary>
internal static class Extensions {

    /// <summary>
    /// Compares squared distances, so a range of 10 keeps positions under 100 squared units away.
    /// With ignoreWards false, the ward check uses the query position and so keeps or drops every
    /// entry alike.
    /// </summary>
    internal static IEnumerable<T> InRange<T>(this Dictionary<T, Vector3> dict, Vector3 position, float range, bool ignoreWards = true) {
        return dict.Where(objLoc => objLoc.Value.DistanceToSqr(position) < range * range && (ignoreWards || position.CanAccessWard()))
                .Select(objLoc => objLoc.Key);
    }
}

/// <summary>
/// FindLights FindFuel - All fireplaces will auto-search for fuel upon Interact
/// </summary>
[HarmonyPatch]
public static class FindLightsFuel {
    /// <summary>
    /// Returning true lets the game's Interact run, and returning false skips it.
    /// </summary>
    [HarmonyPrefix]
    [HarmonyPatch(typeof(Fireplace), nameof(Fireplace.Interact))]
    private static bool Fireplace_Interact(Fireplace __instance, Humanoid user, bool hold) {
        Log.Info("Interact with " + __instance.m_piece.m_name);
        var fuel = __instance.m_nview.GetZDO().GetFloat(ZDOVars.s_fuel, 0f);
        // Fireplaces with infinite fuel, no refill, or a lit fire that can be turned off go
        // straight to the game's own handling.
        if (__instance.m_infiniteFuel || !__instance.m_canRefill || (__instance.m_canTurnOff && fuel > 0f))
            return true;

        string itemName = __instance.m_fuelItem?.GetName();
        if (itemName == null)
            return true;

        // If the player already has the fuel, the game adds it. Otherwise containers within
        // FuelSearchRange are searched, and the game's Interact still runs afterwards.
        if (!__instance.IsFuelDaysFull()) {
            if (user.GetInventory().HaveItem(itemName))
                return true;

            Search.Find<ContainerWatcher>(ContainerWatcher.All, itemName, __instance.transform.position, Configs.FuelSearchRange.Value);
            Search.Result.LookAtClosest();
        }
        else {
            Log.Info("Can not add more fuel");
            var text = Localization.instance.Localize("$msg_cantaddmore", itemName);
            Player.m_localPlayer.Message(MessageHud.MessageType.Center, text);
            // A full fireplace blocks the game's Interact after showing the message.
            return false;
        }
        return true;
    }
}
