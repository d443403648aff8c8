/*
 * Maps each text key to a fixed Chinese string. Asking for a key not in the table throws
 * KeyNotFoundException.
 */
using System.Collections.Generic;

public enum enStringEnum
{
    GuanKaTitle,
}

public static class LocalizationManager
{
    private static Dictionary<enStringEnum, string> gameStrings = new Dictionary<enStringEnum, string>()
    {
        { enStringEnum.GuanKaTitle, "第&关" },
    };

    public static string GetGameString(enStringEnum stringEnum)
    {
        return gameStrings[stringEnum];
    }
}
