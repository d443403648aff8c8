using UnityEngine;
using UnityEngine.UI;

public class PreZiItem : MonoBehaviour
{
    [HideInInspector]
    public int ziIndex;
    [HideInInspector]
    public int ziId;

    public Image ziImage;
    public Text ziText;

    public void SetZiId(int ziId)
    {
        this.ziId = ziId;
        ziText.text = GameManager.gameManagerInsta.gamePanel.gameLevelData.ziDatas[ziId];
    }

    // Shows a formed character, or a single piece that a clear-all character wipes.
    public void ShowXiaoChuZi(string zi, bool isZuHeZi)
    {
        ziText.text = zi;
        ziImage.color = isZuHeZi ? Color.yellow : Color.gray;
    }
}
