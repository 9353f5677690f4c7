/*
 * Sends each message to the BepInEx log source of ZenPlugin.Instance, so a call only works once a
 * plug-in's Awake has set Instance; Message puts its context in brackets first.
 */
namespace BelriRix;

/// <summary>
/// Writes to the running plug-in's BepInEx log.
/// </summary>
public static class Log
{
    public static void Info(string message) => ZenPlugin.Instance.LogSource.LogInfo(message);
    public static void Warning(string message) => ZenPlugin.Instance.LogSource.LogWarning(message);
    public static void Error(string message) => ZenPlugin.Instance.LogSource.LogError(message);
    public static void Message(string message, string context) => ZenPlugin.Instance.LogSource.LogMessage($"[{context}] {message}");

    public static void Debug(string message) => ZenPlugin.Instance.LogSource.LogDebug(message);
}
