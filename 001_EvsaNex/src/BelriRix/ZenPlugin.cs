using System;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using BelriRix.Controls;

namespace BelriRix;

/// <summary>
/// Base of a plug-in. Awake runs Setup and applies the assembly's patches; the game then calls
/// TitleScene on each title screen, WorldStart on entering a world and Shutdown on leaving it.
/// </summary>
public abstract class ZenPlugin : BaseUnityPlugin
{
    public static ZenPlugin Instance { get; private set; }

    /// <summary>True from WorldStart until Shutdown.</summary>
    public static bool Initialized { get; private set; }

    /// <summary>Raised by the game's input set-up, after its default bindings.</summary>
    public event Action RegisterInputs;

    private static bool _titleShown;
    private Harmony _harmony;

    protected abstract void Setup();
    protected abstract void TitleScene(bool isFirstBoot);
    protected abstract void WorldStart();
    protected abstract void Shutdown();

    private void Awake()
    {
        Instance = this;
        Setup();
        _harmony = new Harmony(Info.Metadata.GUID);
        _harmony.PatchAll(GetType().Assembly);
        InteractAltButton.CreateInteractAlt();
        Log.Info($"{Info.Metadata.Name} {Info.Metadata.Version} loaded");
    }

    private void OnDestroy()
    {
        _harmony?.UnpatchAll(_harmony.Id);
    }

    internal ManualLogSource LogSource => Logger;

    [HarmonyPatch]
    private static class LifeCycle
    {
        [HarmonyPostfix]
        [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.Awake))]
        private static void FejdStartup_Awake()
        {
            Instance.TitleScene(!_titleShown);
            _titleShown = true;
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(Game), nameof(Game.Start))]
        private static void Game_Start()
        {
            Log.Info("World start");
            Instance.WorldStart();
            Initialized = true;
        }

        [HarmonyPrefix]
        [HarmonyPatch(typeof(Game), nameof(Game.Shutdown))]
        private static void Game_Shutdown()
        {
            Initialized = false;
            Log.Info("Shutdown");
            Instance.Shutdown();
        }

        [HarmonyPostfix]
        [HarmonyPatch(typeof(ZInput), nameof(ZInput.Reset))]
        private static void ZInput_Reset()
        {
            Instance.RegisterInputs?.Invoke();
        }
    }
}
