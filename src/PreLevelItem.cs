/*
 * A level button on the start panel: SetLevelData stores and shows its number. A click plays the
 * button sound, hides the start panel and opens the game panel on that level.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreLevelItem : MonoBehaviour
{
    public Image levelBkImage;
    public Text levelText;

    private int gameLevel;

    public void SetLevelData(int gameLevel)
    {
        this.gameLevel = gameLevel;
        levelText.text = gameLevel.ToString();
    }

    public void OnLevelClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        GameManager.gameManagerInsta.startPanel.gameObject.SetActive(false);
        GameManager.gameManagerInsta.gamePanel.ShowPanel(gameLevel);
    }
}
