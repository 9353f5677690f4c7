// Test helpers: the plug-ins start once per test run, as the host starts them; each test enters a new world.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Plugins
{
    public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "plugins-tests-" + Environment.ProcessId);

    static Plugins()
    {
        Paths.ConfigPath = ConfigDir;
        GameRunner.Boot();
        Chainloader.Start(typeof(Jotunn.Main).Assembly, Assembly.Load("EvsaNex"), Assembly.Load("OreMines"));
        GameRunner.ShowTitleScreen();
    }

    public static ConfigFile Config(string guid) => Chainloader.PluginInfos[guid].Instance.Config;
}

/// <summary>A new world with the local player at the origin; leaving it when the test ends.</summary>
public abstract class InWorld : IDisposable
{
    protected readonly Player Player;

    protected InWorld()
    {
        _ = Plugins.ConfigDir;
        GameRunner.EnterWorld();
        Player = Player.m_localPlayer;
    }

    public virtual void Dispose()
    {
        ZInput.ReleaseAll();
        GameRunner.LeaveWorld();
    }

    /// <summary>Sets a setting for this test and gives back the old value when disposed.</summary>
    protected static IDisposable Set<T>(ConfigEntry<T> entry, T value)
    {
        var old = entry.Value;
        entry.Value = value;
        return new Restore(() => entry.Value = old);
    }

    private sealed class Restore(Action undo) : IDisposable
    {
        public void Dispose() => undo();
    }

    protected GameObject Place(string prefab, Vector3 position) => GameRunner.Place(prefab, position, Player);
}
