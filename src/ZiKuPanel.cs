/*
 * Lists the unlocked characters saved in PlayerPrefs, joined with "、". On close it plays the
 * button sound, sets the time scale back to 1 and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZiKuPanel : MonoBehaviour
{
    public Text ziKuText;

    public void ShowPanel()
    {
        gameObject.SetActive(true);
        ziKuText.text = string.Join("、", CommonDefine.GetYiJieSuoZiList());
    }

    // GamePanel paused the game before opening the library.
    public void OnCloseClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        Time.timeScale = 1;
        gameObject.SetActive(false);
    }
}
