/*
 * Rebuilds the level-select grid each time the panel is enabled, with one PreLevelItem per level
 * counted by CommonDefine. It sizes the grid to fit its rows and shows how many levels are passed.
 * It also positions the grid near the row of the level after the highest passed. In edit mode,
 * levels with no data file under Resources are marked red.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StartPanel : MonoBehaviour
{
  
    public GameObject preLevelItem;
    public GridLayoutGroup grid;
    public Text passLevlText;

    private List<PreLevelItem> levelItemList = new List<PreLevelItem>();

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {        
        RefreshGameLevels();

        if (GameManager.gameManagerInsta.isEditMode)
        {
            for (int i = 0; i < levelItemList.Count; i++)
            {
                TextAsset levelFile = Resources.Load("GameLevelDatas/" + (i + 1).ToString()) as TextAsset;
                if (levelFile == null)
                {
                    levelItemList[i].levelBkImage.color = Color.red;
                }
            }
        }
    }

    private void RefreshGameLevels()
    {
        foreach (PreLevelItem preLevelItem in levelItemList)
        {
            // DestroyImmediate rather than Destroy, so old items are gone before childCount is
            // read below.
            DestroyImmediate(preLevelItem.gameObject);
        }

        levelItemList.Clear();

        for (int i = 1; i <= CommonDefine.GetSumLvelCount(); i++)
        {
            GameObject preLevel = Instantiate(preLevelItem, grid.transform);
            PreLevelItem levelItem = preLevel.GetComponent<PreLevelItem>();
            levelItem.SetLevelData(i);
            levelItemList.Add(levelItem);
        }

        // Rows are (n + 3) / 4 with integer division, i.e. n / 4 rounded up; e.g. 10 levels give 3
        // rows and a height of 3 cell heights + 3 + 2 spacings.
        int sumItemCount = grid.transform.childCount;
        int constaintCount = 4;
        float height = (sumItemCount + constaintCount - 1) / constaintCount * grid.cellSize.y + 3;
        height += (((sumItemCount + constaintCount - 1) / constaintCount) - 1) * grid.spacing.y;
        grid.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        passLevlText.text = CommonDefine.passLevelList.Count+"/"+CommonDefine.GetSumLvelCount();

        int maxPassLevl = 0;
        foreach(int passLevl in CommonDefine.passLevelList)
        {
            if (passLevl > maxPassLevl)
            {
                maxPassLevl = passLevl;
            }
        }

        maxPassLevl += 1;

        // Row index of the level after the highest passed, using the grid's own column count. The
        // grid is offset by that row minus two; e.g. with 4 columns and level 9 passed, level 10
        // is in row 2 and y becomes 0.
        int moveDis = (maxPassLevl - 1) / grid.constraintCount;

        grid.transform.localPosition = new Vector3(0, (moveDis - 2) * (grid.cellSize.y + grid.spacing.y),0);
       

    }
}
