/*
 * Holds the panel and sound references that the scene wires in. Awake publishes the manager
 * through the static gameManagerInsta and loads the passed levels. It reads a level's JSON from
 * Resources into GameLevelData. When a game ends, it shows the win or lose prompt and saves the
 * current level only on a win.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager gameManagerInsta;

    public bool isEditMode;
    public Text promptText;
    public SoundManager soundManager;
    public StartPanel startPanel;
    public GamePanel gamePanel;
    public ZiKuPanel ziKuPanel;

    void Awake()
    {
        gameManagerInsta = this;
        CommonDefine.ReadPassLevelList();
    }

    public GameLevelData ReadGameLevelData(int gameLevel)
    {
        TextAsset levelFile = Resources.Load("GameLevelDatas/" + gameLevel.ToString()) as TextAsset;
        return JsonConvert.DeserializeObject<GameLevelData>(levelFile.text);
    }

    public void DoGameOver(bool isWin)
    {
        gamePanel.gameEndBk.SetActive(true);
        promptText.gameObject.SetActive(true);
        if (isWin)
        {
            promptText.text = "恭喜过关！";
            CommonDefine.SavePassLevel(gamePanel.currentGameLevel);
        }
        else
        {
            promptText.text = "游戏失败！";
        }
    }
}
