// Stand-in for the game Valheim (assembly_valheim): objects' network data kept in memory, no server. Not the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class StringExtensionMethods
{
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            int h1 = 5381, h2 = h1;
            for (int i = 0; i < str.Length; i += 2)
            {
                h1 = ((h1 << 5) + h1) ^ str[i];
                if (i + 1 < str.Length) h2 = ((h2 << 5) + h2) ^ str[i + 1];
            }
            return h1 + h2 * 1566083941;
        }
    }
}

public static class Utils
{
    public static string GetPrefabName(GameObject gameObject) => GetPrefabName(gameObject.name);
    public static string GetPrefabName(string name)
    {
        int i = name.IndexOf("(Clone)", StringComparison.Ordinal);
        return (i >= 0 ? name.Substring(0, i) : name).Trim();
    }
}

public static class ZDOVars
{
    public static readonly int s_fuel = "fuel".GetStableHashCode();
    public static readonly int s_itemPrefab = "itemPrefab".GetStableHashCode();
    public static readonly int s_text = "text".GetStableHashCode();
    public static readonly int s_items = "items".GetStableHashCode();
    public static readonly int s_creator = "creator".GetStableHashCode();
    public static readonly int s_state = "state".GetStableHashCode();
    public static readonly int s_enabled = "enabled".GetStableHashCode();
    public static readonly int s_tamedName = "TamedName".GetStableHashCode();
    public static readonly int s_tamed = "tamed".GetStableHashCode();
    public static readonly int s_aliveTime = "alive_time".GetStableHashCode();
    public static readonly int s_spawnTime = "spawn_time".GetStableHashCode();
}

/// <summary>One object's saved data: values by hash, its owner and a revision that moves on each change.</summary>
public class ZDO
{
    private readonly Dictionary<int, object> m_values = new();
    public int m_prefab;
    public Vector3 m_position;
    public Quaternion m_rotation = Quaternion.identity;
    public long m_owner;
    public uint DataRevision { get; private set; }

    public long GetOwner() => m_owner;
    public void SetOwner(long uid) => m_owner = uid;
    public bool IsOwner() => m_owner == ZDOMan.GetSessionID();
    public Vector3 GetPosition() => m_position;
    public int GetPrefab() => m_prefab;

    private T Get<T>(int hash, T defaultValue) => m_values.TryGetValue(hash, out var v) && v is T t ? t : defaultValue;
    private void SetValue(int hash, object value)
    {
        if (m_values.TryGetValue(hash, out var old) && Equals(old, value)) return;
        m_values[hash] = value;
        DataRevision++;
    }

    public void Set(string name, int value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, float value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, bool value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, long value) => Set(name.GetStableHashCode(), value);
    public void Set(string name, string value) => Set(name.GetStableHashCode(), value);
    public void Set(int hash, int value) => SetValue(hash, value);
    public void Set(int hash, float value) => SetValue(hash, value);
    public void Set(int hash, bool value) => SetValue(hash, value ? 1 : 0);
    public void Set(int hash, long value) => SetValue(hash, value);
    public void Set(int hash, string value) => SetValue(hash, value);
    public int GetInt(string name, int defaultValue = 0) => GetInt(name.GetStableHashCode(), defaultValue);
    public int GetInt(int hash, int defaultValue = 0) => Get(hash, defaultValue);
    public float GetFloat(string name, float defaultValue = 0f) => GetFloat(name.GetStableHashCode(), defaultValue);
    public float GetFloat(int hash, float defaultValue = 0f) => Get(hash, defaultValue);
    public bool GetBool(string name, bool defaultValue = false) => GetBool(name.GetStableHashCode(), defaultValue);
    public bool GetBool(int hash, bool defaultValue = false) => Get(hash, defaultValue ? 1 : 0) != 0;
    public long GetLong(string name, long defaultValue = 0) => GetLong(name.GetStableHashCode(), defaultValue);
    public long GetLong(int hash, long defaultValue = 0) => Get(hash, defaultValue);
    public string GetString(string name, string defaultValue = "") => GetString(name.GetStableHashCode(), defaultValue);
    public string GetString(int hash, string defaultValue = "") => Get(hash, defaultValue);
}

/// <summary>The world's saved objects. They outlive the world's scene, so an object loads again with its data.</summary>
public class ZDOMan
{
    public static ZDOMan instance = new();
    public readonly List<ZDO> m_objects = new();
    public static long GetSessionID() => ZNet.instance ? ZNet.instance.m_sessionID : 1;

    public ZDO CreateNewZDO(Vector3 position, int prefab)
    {
        var zdo = new ZDO { m_position = position, m_prefab = prefab, m_owner = GetSessionID() };
        m_objects.Add(zdo);
        return zdo;
    }

    public void DestroyZDO(ZDO zdo) => m_objects.Remove(zdo);
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;
    public long m_sessionID = 1;
    /// <summary>Host of a local world; false plays the part of a client on another's server.</summary>
    public bool m_isServer = true;
    public readonly List<string> m_adminList = new();
    /// <summary>
    /// Time stands still here unless SetNetTime moves it, while the game's ZNet advances its
    /// network time as play goes on.
    /// </summary>
    public double m_netTime = 2040.0;

    public void Awake() => instance = this;
    public void OnDestroy() { if (instance == this) instance = null; }
    public bool IsServer() => m_isServer;
    public bool LocalPlayerIsAdminOrHost() => m_isServer || (Player.m_localPlayer && m_adminList.Contains(Player.m_localPlayer.GetPlayerName()));
    public double GetTimeSeconds() => m_netTime;
    public void SetNetTime(double time) => m_netTime = time;
}

/// <summary>Ties a scene object to its ZDO. RPCs run locally, at once.</summary>
public class ZNetView : MonoBehaviour
{
    public const long Everybody = 0;
    /// <summary>Set by ZNetScene while it loads a saved object.</summary>
    public static ZDO m_initZDO;
    private ZDO m_zdo;
    private readonly Dictionary<string, Delegate> m_functions = new();

    public void Awake()
    {
        m_zdo = m_initZDO ?? ZDOMan.instance.CreateNewZDO(transform.position, Utils.GetPrefabName(gameObject).GetStableHashCode());
        m_initZDO = null;
        if (ZNetScene.instance) ZNetScene.instance.m_instances[m_zdo] = this;
    }

    public void OnDestroy()
    {
        if (ZNetScene.instance && m_zdo != null) ZNetScene.instance.m_instances.Remove(m_zdo);
    }

    public ZDO GetZDO() => m_zdo;
    /// <summary>The object leaves the world (destroyed, or its zone unloads): it no longer has a ZDO.</summary>
    public void ResetZDO() => m_zdo = null;
    public bool IsValid() => m_zdo != null;
    public bool IsOwner() => m_zdo != null && m_zdo.IsOwner();
    public bool HasOwner() => m_zdo != null && m_zdo.m_owner != 0;
    public void ClaimOwnership() => m_zdo?.SetOwner(ZDOMan.GetSessionID());

    public void Register(string name, Action<long> f) => m_functions[name] = f;
    public void Register<T>(string name, Action<long, T> f) => m_functions[name] = f;
    public void Register<T, U>(string name, Action<long, T, U> f) => m_functions[name] = f;
    public void Unregister(string name) => m_functions.Remove(name);

    public void InvokeRPC(string method, params object[] parameters) => InvokeRPC(ZDOMan.GetSessionID(), method, parameters);
    /// <summary>
    /// targetID is ignored here, and the handler registered on this view runs at once for any
    /// target, while the game routes the call to the given peer, or to all with Everybody.
    /// </summary>
    public void InvokeRPC(long targetID, string method, params object[] parameters)
    {
        if (!m_functions.TryGetValue(method, out var f)) return;
        var args = new object[parameters.Length + 1];
        args[0] = ZDOMan.GetSessionID();
        parameters.CopyTo(args, 1);
        f.DynamicInvoke(args);
    }
}

/// <summary>The game's prefab table and the loaded objects of the world.</summary>
public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;
    public List<GameObject> m_prefabs = new();
    public List<GameObject> m_nonNetViewPrefabs = new();
    public readonly Dictionary<int, GameObject> m_namedPrefabs = new();
    public readonly Dictionary<ZDO, ZNetView> m_instances = new();

    public void Awake()
    {
        instance = this;
        foreach (var prefab in m_prefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
        foreach (var prefab in m_nonNetViewPrefabs) m_namedPrefabs[prefab.name.GetStableHashCode()] = prefab;
    }

    public void OnDestroy() { if (instance == this) instance = null; }

    public GameObject GetPrefab(int hash) => m_namedPrefabs.TryGetValue(hash, out var prefab) ? prefab : null;
    public GameObject GetPrefab(string name) => GetPrefab(name.GetStableHashCode());

    /// <summary>Loads every saved object of the world.</summary>
    public void CreateObjects()
    {
        // Every saved object loads at once here, wherever it lies, while the game's ZNetScene
        // creates only the objects in zones near the player and keeps creating and removing them
        // as the player moves.
        foreach (var zdo in ZDOMan.instance.m_objects.ToArray())
            if (!m_instances.ContainsKey(zdo)) CreateObject(zdo);
    }

    public GameObject CreateObject(ZDO zdo)
    {
        var prefab = GetPrefab(zdo.m_prefab);
        if (!prefab) return null;
        ZNetView.m_initZDO = zdo;
        var go = Instantiate(prefab, zdo.m_position, zdo.m_rotation);
        ZNetView.m_initZDO = null;
        return go;
    }

    /// <summary>
    /// The ZDO is deleted here whoever owns it, while the game deletes it only when this client
    /// owns it and otherwise just drops the local object.
    /// </summary>
    public void Destroy(GameObject go)
    {
        var nview = go.GetComponent<ZNetView>();
        if (nview && nview.GetZDO() != null)
        {
            m_instances.Remove(nview.GetZDO());
            ZDOMan.instance.DestroyZDO(nview.GetZDO());
            nview.ResetZDO();
        }
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>Leaving the world: the loaded objects go, their saved data stays.</summary>
    public void Shutdown()
    {
        foreach (var view in new List<ZNetView>(m_instances.Values))
            if (view) UnityEngine.Object.Destroy(view.gameObject);
        m_instances.Clear();
    }
}
