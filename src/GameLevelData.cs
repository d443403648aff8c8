/*
 * Plain shape of one level's JSON, filled by Json.NET in GameManager.ReadGameLevelData.
 */
using System.Collections.Generic;

public class GameLevelData
{
    public int passScore;
    public Dictionary<int, string> ziDatas;
    public Dictionary<string, List<int>> zuHeZiDatas;
}
