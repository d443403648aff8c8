/*
 * Holds shared game data and saves progress and settings through PlayerPrefs, storing lists as
 * comma-joined strings. Passed levels are cached in passLevelList, which ReadPassLevelList
 * replaces from the saved value. Unlocked characters are read from PlayerPrefs again on every
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CommonDefine
{
    public static List<int> passLevelList = new List<int>();

    // Three-of-a-kind characters, scored double; each maps to its piece.
    public static Dictionary<string, string> teShuZis = new Dictionary<string, string>()
    {
        { "森", "木" },
        { "晶", "日" },
        { "焱", "火" },
    };

    private const int sumLevelCount = 3;

    public static int GetSumLvelCount()
    {
        return sumLevelCount;
    }

    /// <summary>
    /// Inclusive on both ends: RandomInt(1, 3) calls Range(1, 4) and gives 1, 2 or 3.
    /// </summary>
    public static int RandomInt(int min, int max)
    {
        return Random.Range(min, max + 1);
    }

    public static void ReadPassLevelList()
    {
        // A saved entry that is not an integer makes int.Parse throw.
        passLevelList = ReadList("PassLevels").ConvertAll(int.Parse);
    }

    public static void SavePassLevel(int gameLevel)
    {
        // Adding a level that is already saved writes nothing.
        if (!passLevelList.Contains(gameLevel))
        {
            passLevelList.Add(gameLevel);
            PlayerPrefs.SetString("PassLevels", string.Join(",", passLevelList));
        }
    }

    public static List<string> GetYiJieSuoZiList()
    {
        return ReadList("YiJieSuoZi");
    }

    public static void SaveYiJieSuoZi(string zi)
    {
        List<string> ziList = GetYiJieSuoZiList();
        if (!ziList.Contains(zi))
        {
            ziList.Add(zi);
            PlayerPrefs.SetString("YiJieSuoZi", string.Join(",", ziList));
        }
    }

    public static bool GetSound()
    {
        // A missing key reads as 1, so sound starts on.
        return PlayerPrefs.GetInt("Sound", 1) == 1;
    }

    public static void SetSound(bool isOpen)
    {
        PlayerPrefs.SetInt("Sound", isOpen ? 1 : 0);
    }

    private static List<string> ReadList(string key)
    {
        // A missing key reads as an empty string, which splits into an empty list.
        return new List<string>(PlayerPrefs.GetString(key).Split(',', System.StringSplitOptions.RemoveEmptyEntries));
    }
}
