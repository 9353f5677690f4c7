using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using BelriRix;

namespace EvsaNex;

/// <summary>
/// Builds the child named "EvsaNex" under each vanilla sign: a SignItem with the sign's own text as
/// the original layout, and an item layout of icon and quantity that is shown instead while an item
/// is assigned.
/// </summary>
internal static class PrefabInit
{
    private const string StructureName = "EvsaNex";

    /// <summary>Structures built on the sign prefabs, which RemoveStructure takes off again.</summary>
    private static readonly List<GameObject> PrefabStructures = new();

    /// <summary>
    /// Gives every sign prefab its structure, so each sign placed from it has one. False when the
    /// scene is missing, and the signs stay vanilla.
    /// </summary>
    internal static bool SignInit(ZNetScene zNetScene)
    {
        if (!zNetScene)
        {
            Log.Error("ZNetScene not found, signs stay vanilla");
            return false;
        }

        foreach (var prefab in zNetScene.m_prefabs)
        {
            if (prefab.TryGetComponent(out Sign sign))
                PrefabStructures.Add(CreateStructure(sign));
        }

        Log.Info($"Sign prefabs: {PrefabStructures.Count}");
        return true;
    }

    internal static GameObject CreateStructure(Sign sign)
    {
        var existing = sign.transform.Find(StructureName);
        if (existing)
            return existing.gameObject;

        var root = new GameObject(StructureName);
        root.transform.SetParent(sign.transform, false);

        var itemLayout = new GameObject("ItemLayout", typeof(RectTransform));
        itemLayout.transform.SetParent(root.transform, false);
        itemLayout.SetActive(false);

        var icon = new GameObject("Icon", typeof(RectTransform));
        icon.transform.SetParent(itemLayout.transform, false);
        var iconImage = icon.AddComponent<Image>();
        iconImage.preserveAspect = true;
        iconImage.material = Assets.SpriteDiffuse;

        var qty = new GameObject("Qty", typeof(RectTransform));
        qty.transform.SetParent(itemLayout.transform, false);
        var qtyText = qty.AddComponent<TextMeshProUGUI>();
        qtyText.fontStyle = FontStyles.Bold;

        // Only this player sees the color; the sign's text in the ZDO is unchanged.
        sign.m_textWidget.color = Configs.SignTextColor.Value;
        qtyText.color = Configs.SignTextColor.Value;

        var comp = root.AddComponent<SignItem>();
        comp.vanillaSign = sign;
        comp.piece = sign.GetComponent<Piece>();
        comp.origLayout = sign.m_textWidget.gameObject;
        comp.itemLayout = itemLayout;
        comp.iconImage = iconImage;
        comp.qtyText = qtyText;
        return root;
    }

    internal static void RemoveStructure()
    {
        foreach (var structure in PrefabStructures)
        {
            if (structure)
                Object.Destroy(structure);
        }

        PrefabStructures.Clear();
    }
}
