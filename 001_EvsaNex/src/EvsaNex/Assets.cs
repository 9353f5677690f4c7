using System;
using BelriRix;
using Jotunn.Utils;
using UnityEngine;

namespace EvsaNex;
public static class Assets {

    private static readonly AssetBundle Bundle;
    public static readonly Material SpriteDiffuse;
    public static readonly Material LitTransparent;

    /// <summary>
    /// Any load failure is rethrown. Because this is a static constructor, the type cannot be used
    /// afterwards.
    /// </summary>
    static Assets() {
        try {
            Bundle = AssetUtils.LoadAssetBundleFromResources("Resources.assets.bundle");
            SpriteDiffuse = Bundle.LoadAsset<Material>("SpriteDiffuse");
            LitTransparent = Bundle.LoadAsset<Material>("LitTransparent");
        }
        catch (Exception e) {
            throw new Exception($"Assets failed to load: {e}");
        }
    }

    public static void Unload() {
        try {
            // Passing false keeps the loaded materials for the next world. A second call fails and
            // is only logged.
            Bundle.Unload(false);
        } catch {
            Log.Info("Assets already unloaded.");
        }
    }
}
