using System.IO;
using System.Reflection;

namespace OreMines.LocalizationManager;

/// <summary>
/// Registers this mod's translations with the game. The embedded translations/{Language}.yml of
/// the selected language is read, and English where there is none; each "key: text" line becomes
/// the word for $key.
/// </summary>
public static class Localizer
{
    public static void Load()
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        string language = Localization.instance.GetSelectedLanguage();
        Stream stream = assembly.GetManifestResourceStream($"{nameof(OreMines)}.translations.{language}.yml")
                        ?? assembly.GetManifestResourceStream($"{nameof(OreMines)}.translations.English.yml");
        if (stream == null)
        {
            return;
        }

        using StreamReader reader = new StreamReader(stream);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            int colon = line.IndexOf(':');
            if (colon <= 0 || line.TrimStart().StartsWith("#"))
            {
                continue;
            }
            Localization.instance.AddWord(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim().Trim('"'));
        }
    }
}
