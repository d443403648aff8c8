/*
 * Runs one level of a falling-piece puzzle on a board of 7 columns by 9 rows, where each piece
 * carries a character id and pieces forming a level-defined combination in connected cells are
 * cleared for score. ShowPanel resets the board and opens the rules panel, which pauses time.
 * Confirming that panel starts the CreateZiIe coroutine: it spawns pieces from the preview queue
 * and drops them one row per step. After each landing it repeatedly runs CheckXiaoChu, then
 * clears, scores and compacts pieces until no match remains. OnTiaoClick moves the falling piece
 * between columns or speeds its fall by restarting the coroutine. Board cells are integer indices
 * row * GeZiLie + column with row 0 at the top; each PreZiItem keeps one in ziIndex, in step with
 * its local position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
    /// <summary>
    /// Prefab instantiated for every falling piece; it must carry a PreZiItem component.
    /// </summary>
    public GameObject preZiItemGo;
    /// <summary>
    /// Parent for pieces and score popups; every position set below is local to it.
    /// </summary>
    public Transform pianPangZiRoot;
    /// <summary>
    /// Only its cell height is read, to place a new piece's starting height.
    /// </summary>
    public GridLayoutGroup clickTiaoGrid;
    /// <summary>
    /// Every piece on the board, including the falling one; a piece stays here after landing until
    /// it is cleared. ziIndex values must be unique across it, since CheckXiaoChu keys a dictionary
    /// by them.
    /// </summary>
    [HideInInspector]
    public List<PreZiItem> ziItemList = new List<PreZiItem>();

    public Text scoreText;
    /// <summary>
    /// Score popup prefab; it must carry a PreScoreItem component.
    /// </summary>
    public GameObject preScoreItemGo;

    /// <summary>
    /// Preview queue of upcoming pieces, front first. Each Text's name holds the piece id as a
    /// string and its text the character; an empty name marks a slot that RandomNextZi must refill.
    /// </summary>
    public List<Text> nextZiTextList=new List<Text>();
    /// <summary>
    /// Rules text on the rules panel, rebuilt by OnWanFaClick.
    /// </summary>
    public Text diaoLuoZiText;

    public GameObject closeSoundFlg;
    public GameObject gameEndBk;
    public Text currentLevelText;
    public GameObject wanFaPanelGo;   

    [HideInInspector]
    public int currentGameLevel;

    [HideInInspector]
    public GameLevelData gameLevelData;

    [HideInInspector]
    public float startTime;

    /// <summary>
    /// Popups spawned during clearing, kept so ShowPanel can destroy any still alive; entries may
    /// already be destroyed, hence the null check there.
    /// </summary>
    private List<GameObject> scoreGoList = new List<GameObject>();

    /// <summary>
    /// The piece currently falling; null before the first spawn and from landing until the next
    /// spawn, which makes OnTiaoClick ignore taps while matches resolve.
    /// </summary>
    private PreZiItem currentZiItem;
    private int currentScore;

    /// <summary>
    /// Board size is 9 rows by 7 columns; a cell index is row * GeZiLie + column, e.g. index 17 is
    /// row 2, column 3.
    /// </summary>
    public const int GeZiHang=9;
    public const int GeZiLie =7;
    /// <summary>
    /// Local distance between neighbouring cells; each one-cell move changes position by this and
    /// ziIndex by 1 (sideways) or GeZiLie (down).
    /// </summary>
    public const float geZiJianJu =128f;

    /// <summary>
    /// From this level on, the first combination in the level data acts as a bomb that clears the
    /// whole board when formed.
    /// </summary>
    private const int zhaDanZiLevel = 3;

    /// <summary>
    /// Handle of the running CreateZiIe, needed to restart it in OnTiaoClick; null means no game
    /// loop has been started for this level.
    /// </summary>
    private Coroutine createZiCoroutine;

    /// <summary>
    /// When true the falling piece drops one row per frame instead of once per second; reset on
    /// every spawn.
    /// </summary>
    private bool isZiMoveJiaSu;

    // Start is called before the first frame update
    void Start()
    {    
      

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Resets the board for the given level and opens the rules panel; the game loop only starts
    /// once the player confirms in OnWanFaQuRenClick. Level data must be loaded before
    /// RefreshCurrentScore and RandomNextZi, which both read it.
    /// </summary>
    public void ShowPanel(int currentGameLevel)
    {
        this.gameObject.SetActive(true);
        gameEndBk.SetActive(false);
        GameManager.gameManagerInsta.promptText.gameObject.SetActive(false);
        this.currentGameLevel = currentGameLevel;
        currentLevelText.text = LocalizationManager.GetGameString(enStringEnum.GuanKaTitle).Replace("&",currentGameLevel.ToString());
        currentScore = 0;
        currentZiItem = null;
        // Cleared so OnWanFaQuRenClick starts a fresh loop; deactivating the panel in
        // OnHomeButtonClick stops its coroutines but leaves this field set.
        createZiCoroutine = null;
        isZiMoveJiaSu = false;
       
        // Emptying every name makes RandomNextZi fill the whole queue anew.
        foreach (Text nextZiText in nextZiTextList)
        {
            nextZiText.text = string.Empty;
            nextZiText.name = string.Empty;
        }

        startTime = Time.time;

        foreach(PreZiItem preZiItem in ziItemList)
        {
            Destroy(preZiItem.gameObject);
        }
        ziItemList.Clear();

        foreach (GameObject scoreGo in scoreGoList)
        {         
            if (scoreGo != null)
            {
                Destroy(scoreGo);
            }
        }
        scoreGoList.Clear();

        gameLevelData = GameManager.gameManagerInsta.ReadGameLevelData(currentGameLevel);

        RefreshCurrentScore();

        RandomNextZi();

        // Passing false skips the button sound; this call also sets Time.timeScale to 0 until the
        // rules are confirmed.
        OnWanFaClick(false);
       
        
    }

    /// <summary>
    /// Fills each empty preview slot with a random id from the keys of gameLevelData.ziDatas,
    /// storing the id in the Text's name and the character in its text. Filled slots are left
    /// alone, so after the queue shifts only the last slot changes.
    /// </summary>
    private void RandomNextZi()
    {
        foreach (Text nextZiText in nextZiTextList)
        {
            if (nextZiText.name == string.Empty)
            {              
                List<int> ziIdList = new List<int>();
                foreach (var ziData in gameLevelData.ziDatas)
                {
                    ziIdList.Add(ziData.Key);
                }
                int randomZiId = ziIdList[CommonDefine.RandomInt(0, ziIdList.Count - 1)];

                nextZiText.name = randomZiId.ToString();
                nextZiText.text = gameLevelData.ziDatas[randomZiId];                
                
            }
        }
    }

    /// <summary>
    /// Game loop, one iteration per step of the falling piece. It spawns when no piece is falling
    /// and waits. Then it either moves the piece down a row, or, if the piece has landed, resolves
    /// matches and checks for a win before the next spawn. WaitForSeconds uses scaled time, so
    /// Time.timeScale 0 holds the one-second steps.
    /// </summary>
    IEnumerator CreateZiIe()
    {
        while (true)
        {
            // Spawn step: the level is lost if any piece already sits in the spawn cell, index
            // GeZiLie / 2 = 3 (top row, middle column).
            if (currentZiItem == null)
            {
                bool hasGameOver = false;
                foreach (PreZiItem preZiItem in ziItemList)
                {
                    if (preZiItem.ziIndex == GeZiLie / 2)
                    {
                        GameManager.gameManagerInsta.DoGameOver(false);
                        hasGameOver = true;
                        break;
                    }
                }

                if (hasGameOver)
                {
                    break;
                }

                GameManager.gameManagerInsta.soundManager.PlayZiDiaoLuoAudio();

                // The new piece takes the id at the front of the preview queue; the queue then
                // shifts one slot toward the front.
                GameObject ziGo = Instantiate(preZiItemGo, pianPangZiRoot);
                currentZiItem = ziGo.GetComponent<PreZiItem>();
                currentZiItem.ziIndex = GeZiLie / 2;
                ziGo.transform.localPosition = new Vector3(0, -100 + clickTiaoGrid.cellSize.y/2f - 70f + 8, 0);

                ziItemList.Add(currentZiItem);
                currentZiItem.SetZiId(int.Parse(nextZiTextList[0].name));

                for (int i = 0; i < nextZiTextList.Count - 1; i++)
                {
                    nextZiTextList[i].text = nextZiTextList[i + 1].text;
                    nextZiTextList[i].name = nextZiTextList[i + 1].name;
                }

            
                // Emptying the last name is what tells RandomNextZi to refill only that slot.
                nextZiTextList[nextZiTextList.Count - 1].name = string.Empty;

                RandomNextZi();

                isZiMoveJiaSu = false;
            }

            // A new piece also waits here before its first landing check, so it shows in the top
            // row for one step.
            if (isZiMoveJiaSu)
            {            
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForSeconds(1f);
            }
            

            // Landed when its row reaches the lowest free row of its column, counting every other
            // piece there; e.g. 3 pieces already in the column put the limit at row 9 - 1 - 3 = 5.
            if ((currentZiItem.ziIndex / GeZiLie) >= GetLieMaxYiDongHang(currentZiItem.ziIndex % GeZiLie, currentZiItem))
            {
                // Nulling the piece makes taps ignored during clearing. Each pass of the inner
                // loop clears one set of matches and lets pieces fall, then checks again so
                // chained matches clear too.
                currentZiItem = null;

                while (true)
                {
                    Dictionary<string, List<int>> yiXiaoChuPositionList = CheckXiaoChu();
                    if (yiXiaoChuPositionList.Count <= 0)
                    {
                        break;
                    }

                    foreach (var kvp in yiXiaoChuPositionList)
                    {
                        for(int i = 0; i < kvp.Value.Count; i++)
                        {
                            foreach (PreZiItem preZiItem in ziItemList)
                            {
                                if (preZiItem.ziIndex == kvp.Value[i])
                                {
                                    // Highlights matched cells for half a second before they
                                    // change.
                                    preZiItem.ziImage.color = new Color32(203, 235, 235, 255);
                                }
                            }
                        }
                    }

                    yield return new WaitForSeconds(.5f);

                    // Bomb character: from zhaDanZiLevel on, the first key of zuHeZiDatas; below
                    // that level it stays empty.
                    string teShuZi = string.Empty; 
                    bool hasTeShuZi = false;
                    if (currentGameLevel >= zhaDanZiLevel)
                    {
                        foreach (var kvp in gameLevelData.zuHeZiDatas)
                        {
                            teShuZi = kvp.Key;
                            break;
                        }
                    }                    

                    foreach (var kvp in yiXiaoChuPositionList)
                    {
                        // In each match the piece with the largest index (lowest row, then
                        // rightmost column) shows the combined character and takes the score; the
                        // other pieces in the match are hidden.
                        int maxZiPos = 0;
                        foreach (int position in kvp.Value)
                        {
                            if (position > maxZiPos)
                            {
                                maxZiPos = position;
                            }
                        }

                        for (int i = 0; i < kvp.Value.Count; i++)
                        {
                            foreach (PreZiItem preZiItem in ziItemList)
                            {
                                if (preZiItem.ziIndex == kvp.Value[i])
                                {
                                    if (preZiItem.ziIndex == maxZiPos)
                                    {
                                        preZiItem.ShowXiaoChuZi(kvp.Key,true);
                                        CommonDefine.SaveYiJieSuoZi(kvp.Key);
                                        if (kvp.Key == teShuZi)
                                        {
                                            hasTeShuZi = true;
                                        }

                                        // An n-piece match scores n * (n - 1): 2 pieces give 2, 3
                                        // give 6, doubled to 12 when the character is in
                                        // CommonDefine.teShuZis.
                                        int plusScore = kvp.Value.Count * (kvp.Value.Count-1);
                                        if (CommonDefine.teShuZis.ContainsKey(kvp.Key))
                                        {
                                            plusScore *= 2;
                                        }

                                        GameObject scoreGo = Instantiate(preScoreItemGo, pianPangZiRoot);
                                        scoreGo.transform.localPosition = preZiItem.transform.localPosition;
                                        scoreGoList.Add(scoreGo);

                                        PreScoreItem preScoreItem = scoreGo.GetComponent<PreScoreItem>();
                                        preScoreItem.ShowScore(plusScore);

                                        if (CommonDefine.teShuZis.ContainsKey(kvp.Key))
                                        {
                                            preScoreItem.numberText.text += "（特殊字）";
                                        }

                                        currentScore += plusScore;
                                        RefreshCurrentScore();
                                    }
                                    else
                                    {
                                        preZiItem.gameObject.SetActive(false);
                                    }
                                }
                            }
                        }                       
                    }

                    GameManager.gameManagerInsta.soundManager.PlaySuccessAudio();

                    // A formed bomb also clears every other piece on the board, one each 0.1
                    // seconds at 1 point each. Each is added as a single-cell entry keyed by its
                    // character plus index, which keeps keys distinct, so the removal and drop
                    // steps below treat it like any match.
                    if (hasTeShuZi)
                    {
                        foreach (PreZiItem preZiItem in ziItemList)
                        {
                            bool hasInList = false;
                            foreach(var kvp in yiXiaoChuPositionList)
                            {
                                foreach (var position in kvp.Value)
                                {
                                    if (preZiItem.ziIndex == position)
                                    {
                                        hasInList = true;
                                        break;
                                    }
                                }

                                if (hasInList)
                                {
                                    break;
                                }
                            }

                            if (!hasInList)
                            {
                                yield return new WaitForSeconds(.1f);
                                GameManager.gameManagerInsta.soundManager.PlaySuccessAudio();

                                string ziName = gameLevelData.ziDatas[preZiItem.ziId];
                                yiXiaoChuPositionList.Add(ziName + preZiItem.ziIndex, new List<int>() { preZiItem.ziIndex });

                                preZiItem.ShowXiaoChuZi(ziName,false);

                                int plusScore = 1;

                                GameObject scoreGo = Instantiate(preScoreItemGo, pianPangZiRoot);
                                scoreGoList.Add(scoreGo);
                                scoreGo.transform.localPosition = preZiItem.transform.localPosition;

                                PreScoreItem preScoreItem = scoreGo.GetComponent<PreScoreItem>();
                                preScoreItem.ShowScore(plusScore);
                                currentScore += plusScore;
                                RefreshCurrentScore();                                

                            }
                        }
                    }

                    // Destroys every piece in any match, including the one showing the combined
                    // character, then removes them from ziItemList by position.
                    yield return new WaitForSeconds(1f);

                    foreach (var kvp in yiXiaoChuPositionList)
                    {
                        for(int i = 0; i < kvp.Value.Count; i++)
                        {
                            foreach (PreZiItem preZiItem in ziItemList)
                            {
                                if (preZiItem.ziIndex == kvp.Value[i])
                                {
                                    Destroy(preZiItem.gameObject);
                                }
                            }
                        }
                    }

                    ziItemList.RemoveAll(ziItem => {
                        foreach (var kvp in yiXiaoChuPositionList)
                        {
                            foreach (int position in kvp.Value)
                            {
                                if (ziItem.ziIndex == position)
                                {
                                    return true;
                                }
                            }
                        }
                        return false; });


                    yield return new WaitForSeconds(.5f);

                    // Each remaining piece falls by the number of cleared cells below it in its
                    // column; e.g. a piece at row 4 with cleared cells at rows 6 and 7 of its
                    // column moves to row 6. This keeps every column stacked from the bottom.
                    foreach (PreZiItem preZiItem in ziItemList)
                    {
                        int sumXiaoChu = 0;
                        int itemLie = preZiItem.ziIndex % GeZiLie;
                        foreach (var kvp in yiXiaoChuPositionList)
                        {
                            foreach (int position in kvp.Value)
                            {
                                if (position % GeZiLie == itemLie)
                                {
                                    if (position > preZiItem.ziIndex)
                                    {
                                        sumXiaoChu++;
                                    }
                                }
                            }
                        }

                        if (sumXiaoChu > 0)
                        {
                            preZiItem.transform.localPosition -= new Vector3(0,geZiJianJu*sumXiaoChu,0);
                            preZiItem.ziIndex += sumXiaoChu * GeZiLie;
                        }
                    }


                }


                // The win is checked only after all chains resolve; otherwise continue skips the
                // drop below and goes straight to the next spawn.
                if (currentScore >= gameLevelData.passScore)
                {
                    GameManager.gameManagerInsta.DoGameOver(true);
                    break;
                }
                continue;                
            }
           
                    

            // Not landed: move one row down.
            currentZiItem.transform.localPosition -= new Vector3(0, geZiJianJu, 0);
            currentZiItem.ziIndex += GeZiLie;

            if (!isZiMoveJiaSu)
            {
                GameManager.gameManagerInsta.soundManager.PlayZiDiaoLuoAudio();
            }
                  
            
        }
    }

    /// <summary>
    /// Reads gameLevelData.passScore, so level data must be loaded first.
    /// </summary>
    private void RefreshCurrentScore()
    {
        scoreText.text = "过关 " + currentScore.ToString() + "/"  + gameLevelData.passScore;
    }

    /// <summary>
    /// Tap on a column button. A tap on the piece's own column speeds its fall; any other column
    /// moves the piece there if that column's free space reaches its row. Nothing happens while no
    /// piece is falling.
    /// </summary>
    public void OnTiaoClick(int lie)
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();

        if (currentZiItem == null)
        {
            return;
        }

        int ziLie = currentZiItem.ziIndex%GeZiLie;
        if (ziLie == lie)
        {
            // Restarting the coroutine drops the pending one-second wait; because currentZiItem is
            // set, the new loop skips spawning and goes straight to per-frame drops.
            isZiMoveJiaSu = true;
            StopCoroutine(createZiCoroutine);
            createZiCoroutine = StartCoroutine(CreateZiIe());
            return;
        }

        int ziHang = currentZiItem.ziIndex / GeZiLie;

        // Blocked when the target column is stacked above the piece's row; e.g. 3 pieces in the
        // column leave row 5 as its lowest free row, so a piece at row 5 may move there but one at
        // row 6 may not.
        if (GetLieMaxYiDongHang(lie) - ziHang < 0)
        {
            return;
        }

        currentZiItem.transform.localPosition += new Vector3((lie - ziLie) * geZiJianJu, 0, 0);
        currentZiItem.ziIndex += (lie - ziLie);
    }

    /// <summary>
    /// Finds which combinations of gameLevelData.zuHeZiDatas (combined character mapped to the ids
    /// of its parts) are on the board as connected groups, then resolves overlaps so no cell serves
    /// two results. Returns a map from combined character to the cell indices used, empty when
    /// nothing matches.
    /// </summary>
    private Dictionary<string,List<int>> CheckXiaoChu()
    {
        Dictionary<string, List<int>> checkedXiaoChuPositionList = new Dictionary<string, List<int>>();

        foreach (var kvp in gameLevelData.zuHeZiDatas)
        {
            // Cell index to id for every piece whose id is a part of this combination; each piece
            // is taken once, so a part id listed twice does not add the same cell twice.
            Dictionary<int, int> idPositions = new Dictionary<int, int>();

            List<PreZiItem> tempZiItem = new List<PreZiItem>();
            tempZiItem.AddRange(ziItemList);

            foreach (int id in kvp.Value)
            {
                foreach (PreZiItem preZiItem in tempZiItem)
                {
                    if (preZiItem.ziId == id)
                    {
                        idPositions.Add(preZiItem.ziIndex, id);
                    }
                }

                tempZiItem.RemoveAll((ziItem)=> { return idPositions.ContainsKey(ziItem.ziIndex); });

            }

            // Fewer candidate cells than parts means the combination cannot be complete.
            if (idPositions.Count >= kvp.Value.Count)
            {
                List<int> tempPositionList = new List<int>();

                if (kvp.Key == "贵")
                {
                    foreach (var idPos in idPositions)
                    {
                        Debug.Log(idPos.Key + "," + idPos.Value);
                    }
                }
                
                // DoCheck fills tempPositionList with one connected choice of cells, in the order
                // of the parts.
                if (DoCheck(idPositions, kvp.Value,tempPositionList))
                {
                    checkedXiaoChuPositionList.Add(kvp.Key, tempPositionList);
                }                


            }


        }


        // Cell index to every found combination using that cell, with the combination's size.
        Dictionary<int, Dictionary<string,int>> checkJianChaList = new Dictionary<int, Dictionary<string,int>>();

        foreach(var checkedKvp in checkedXiaoChuPositionList)
        {
            foreach(var position in checkedKvp.Value)
            {
                if (!checkJianChaList.ContainsKey(position))
                {
                    checkJianChaList.Add(position, new Dictionary<string, int>());
                }

                checkJianChaList[position].Add(checkedKvp.Key, checkedKvp.Value.Count);
            }
        }


        // Overlaps are resolved in dictionary order. A combination is rejected when a cell it uses
        // is shared with a larger combination not yet rejected. Otherwise it is accepted and every
        // combination sharing a cell with it is rejected. On equal size the one met first wins;
        // e.g. a 2-part match sharing a cell with a 3-part match is dropped in favour of the
        // 3-part one.
        Dictionary<string, List<int>> newCheckedXiaoChuPositionList = new Dictionary<string, List<int>>();

        // Names of rejected combinations; a rejected combination no longer blocks others.
        List<string> ziRecord = new List<string>();



        foreach (var checkedKvp in checkedXiaoChuPositionList)
        {
            if (!ziRecord.Contains(checkedKvp.Key))
            {
                bool isSafeAdd = true;

                foreach (int checkPosition in checkedKvp.Value)
                {
                    if(checkJianChaList[checkPosition].Count != 1)
                    {
                        foreach(var checkKvp in checkJianChaList[checkPosition])
                        {
                            if (checkKvp.Key != checkedKvp.Key)
                            {
                                if(!ziRecord.Contains(checkKvp.Key))
                                {
                                    if (checkKvp.Value > checkedKvp.Value.Count)
                                    {                                        
                                        isSafeAdd = false;                                       
                                        break;
                                    }
                                }
                            }
                        }

                    }

                    if (!isSafeAdd)
                    {
                        ziRecord.Add(checkedKvp.Key);                      
                        break;
                    }                    

                }

                if (isSafeAdd)
                {
                    foreach (int checkPosition in checkedKvp.Value)
                    {
                        if (checkJianChaList[checkPosition].Count != 1)
                        {
                            foreach (var checkKvp in checkJianChaList[checkPosition])
                            {
                                if (checkKvp.Key != checkedKvp.Key)
                                {
                                    ziRecord.Add(checkKvp.Key);
                                }
                            }
                        }
                    }

                    newCheckedXiaoChuPositionList.Add(checkedKvp.Key, checkedKvp.Value);
                }


            }
        }

        return newCheckedXiaoChuPositionList;
    }

    /// <summary>
    /// Backtracking search: picks an unused cell holding the first remaining part id and recurses
    /// on the rest. Once every part has a cell, the choice counts only if IsXiangLian finds the
    /// cells connected. On success the chosen cells replace the contents of tempPositionList; on
    /// failure it is left untouched. Each level works on copies, so a failed branch does not affect
    /// its siblings.
    /// </summary>
    private bool DoCheck(Dictionary<int,int> idPositions, List<int> tempFindIdList, List<int> tempPositionList)
    {
        foreach (var idPosition in idPositions)
        {
            if (idPosition.Value == tempFindIdList[0])
            {
                if (!tempPositionList.Contains(idPosition.Key))
                {
                    List<int> tempPositionList2 = new List<int>();
                    tempPositionList2.AddRange(tempPositionList);
                    tempPositionList2.Add(idPosition.Key);

                    List<int> tempFindIdList2 = new List<int>();
                    tempFindIdList2.AddRange(tempFindIdList);
                    tempFindIdList2.RemoveAt(0);

                    if (tempFindIdList2.Count == 0)
                    {
                        if (IsXiangLian(tempPositionList2))
                        {
                            tempPositionList.Clear();
                            tempPositionList.AddRange(tempPositionList2);
                            return true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (DoCheck(idPositions, tempFindIdList2, tempPositionList2))
                        {
                            tempPositionList.Clear();
                            tempPositionList.AddRange(tempPositionList2);
                            return true;
                        }
                    } 
                }
              


            }


        }

        return false;
    }

    /// <summary>
    /// Flood fill from the first cell over up, down, left and right neighbours within positionList;
    /// true once every cell is reached. A one-cell list returns false, since the count is only
    /// compared after an addition.
    /// </summary>
    private bool IsXiangLian(List<int> positionList)
    {
        List<int> checkedPositions = new List<int>();
        checkedPositions.Add(positionList[0]);

        bool hasAdd;
        do
        {
            hasAdd = false;
            // After each addition both loops break and the scan restarts, which also keeps
            // checkedPositions from changing while it is being enumerated.
            foreach (int position in checkedPositions)
            {
                int itemLie = position % GeZiLie;
                int itemHang = position / GeZiLie;

                for(int i = 0; i < positionList.Count; i++)
                {
                    if (!checkedPositions.Contains(positionList[i]))
                    {
                        bool hasFind = false;

                        // The row and column checks stop neighbours wrapping across board edges;
                        // e.g. index 6 (row 0, column 6) and 7 (row 1, column 0) differ by 1 but
                        // are not adjacent.
                        if(!hasFind) { if (itemHang != 0) { if (position - GeZiLie == positionList[i]) { hasFind = true; } } }
                        if(!hasFind) { if (itemHang != GeZiHang - 1) { if (position + GeZiLie == positionList[i]) { hasFind = true; } } }
                        if (!hasFind) { if (itemLie != 0) {if(position - 1 == positionList[i]) { hasFind = true; } } }
                        if (!hasFind) { if (itemLie != GeZiLie - 1) { if (position + 1 == positionList[i]) { hasFind = true; } } }

                        if (hasFind)
                        {
                            hasAdd = true;
                            checkedPositions.Add(positionList[i]);
                            if (checkedPositions.Count == positionList.Count)
                            {
                                return true;
                            }

                            break;
                        }

                    }

                }

                if (hasAdd)
                {
                    break;
                }
            }

        } while (hasAdd);


        return false;
    }

    /// <summary>
    /// Id of the piece at the given cell index, or 0 when no piece is there.
    /// </summary>
    private int GetZiId(int index)
    {
        int ziId = 0;
        foreach (PreZiItem ziItem in ziItemList)
        {
            if (ziItem.ziIndex == index)
            {
                ziId = ziItem.ziId;
                break;
            }
        }
        return ziId;
    } 

    /// <summary>
    /// Lowest row a piece can reach in column lie: the bottom row minus the number of pieces in
    /// that column, e.g. 2 pieces give row 6. PaiChuZiItem is left out so the falling piece does
    /// not count itself. Relies on columns being stacked from the bottom.
    /// </summary>
    private int GetLieMaxYiDongHang(int lie,PreZiItem PaiChuZiItem=null)
    {
        int maxHang = GeZiHang - 1;

        foreach (PreZiItem ziItem in ziItemList)
        {
            if (ziItem == PaiChuZiItem)
            {
                continue;
            }
            if (lie == ziItem.ziIndex % GeZiLie)
            {
                maxHang--;
            }
        }

        return maxHang;
    }

    public void CheckGameOver()
    {
        
    }

    /// <summary>
    /// Returns to the start panel; deactivating this panel also stops the game loop coroutine.
    /// </summary>
    public void OnHomeButtonClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();       
        this.gameObject.SetActive(false);
        GameManager.gameManagerInsta.startPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Flips the stored sound setting through the sound manager before playing the click.
    /// </summary>
    public void OnSoundClick()
    {
        GameManager.gameManagerInsta.soundManager.RefreshSoundButton(!CommonDefine.GetSound());
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
    }

    /// <summary>
    /// Opens the rules panel and pauses the game by setting Time.timeScale to 0. Its text lists the
    /// level's falling characters and, from zhaDanZiLevel on, the bomb character. It also lists the
    /// characters with ids above 100, which the text describes as forming no combination.
    /// </summary>
    public void OnWanFaClick(bool isClick=true)
    {
        if (isClick)
        {
            GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        }
        Time.timeScale = 0;
        wanFaPanelGo.SetActive(true);
        diaoLuoZiText.text = string.Empty;

        foreach (var ziData in gameLevelData.ziDatas)
        {
            if(diaoLuoZiText.text != string.Empty)
            {
                diaoLuoZiText.text += "、";
            }
            diaoLuoZiText.text += ziData.Value;
        }

        if (currentGameLevel >= zhaDanZiLevel)
        {
            string teShuZi = string.Empty;
            foreach (var kvp in gameLevelData.zuHeZiDatas)
            {
                teShuZi = kvp.Key;
                break;
            }

            diaoLuoZiText.text += "\r\n\r\n本局出现【" + teShuZi + "】字时消除所有字";
        }

        string tipZiStr = string.Empty;
        foreach (var ziData in gameLevelData.ziDatas)
        {
            if (ziData.Key > 100)
            {
                if (tipZiStr != string.Empty)
                {
                    tipZiStr += "、";
                }

                tipZiStr += "【" + ziData.Value + "】";
            }
        }

        if (tipZiStr != string.Empty)
        {
            diaoLuoZiText.text += "\r\n本局" + tipZiStr + "字无法与任何字形成组合字";
        }
    }

    /// <summary>
    /// Closes the rules panel and restores time. The loop starts only if none is running, so the
    /// first confirm after ShowPanel starts play and later ones just resume.
    /// </summary>
    public void OnWanFaQuRenClick()
    {
        Time.timeScale = 1;
        wanFaPanelGo.SetActive(false);
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();

        if (createZiCoroutine == null)
        {
            createZiCoroutine = StartCoroutine(CreateZiIe());
        }
        
    }

    /// <summary>
    /// Pauses time and opens ziKuPanel.
    /// </summary>
    public void OnZiKuClick()
    {
        GameManager.gameManagerInsta.soundManager.PlayButtonAudio();
        Time.timeScale = 0;
        GameManager.gameManagerInsta.ziKuPanel.ShowPanel();
    }
   
}
