/*
 * Runs xUnit tests against a built game scene. The constructor clears PlayerPrefs and builds a
 * fresh scene for each test, and Dispose destroys it afterwards. Tests act through the panels'
 * click handlers, advance time with Engine.Step and check texts, piece indexes and saved lists.
 * Board cells are numbered row by row, seven to a row: a piece spawns at index 3, and each row it
 * falls adds 7. Play starts a level, Drop gives the falling piece an id and lands it in a column,
 * and Wait turns seconds into tenth-second steps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one shared state, so all tests are in this one class, which runs them one at a time.
public class GameTests : IDisposable
{
    private readonly GameManager gameManager;
    private readonly GamePanel gamePanel;

    public GameTests()
    {
        // Clearing PlayerPrefs first stops saves made by an earlier test, such as passed levels or
        // unlocked characters, from reaching this one.
        PlayerPrefs.DeleteAll();
        gameManager = Scene.Build(false);
        gamePanel = gameManager.gamePanel;
        Engine.Step(0);
    }

    public void Dispose()
    {
        // Destroying the GameManager's parent, not just the manager, removes the root that
        // Scene.Build made, so the next test starts from a new scene.
        UnityEngine.Object.Destroy(gameManager.transform.parent.gameObject);
    }

    private PreLevelItem LevelItem(int level)
    {
        // Level items are the grid's children in level order, so 1-based level n is child n - 1;
        // for example, level 1 is child 0.
        return gameManager.startPanel.grid.transform.GetChild(level - 1).GetComponent<PreLevelItem>();
    }

    private PreZiItem Play(int level)
    {
        LevelItem(level).OnLevelClick();
        // Closing the rules panel starts play and spawns the first piece, which is returned.
        gamePanel.OnWanFaQuRenClick();
        return gamePanel.ziItemList[0];
    }

    // Gives the falling piece the id, taps it over to the column and again to drop it until it lands.
    private void Drop(int ziId, int lie)
    {
        // The falling piece is the last entry of ziItemList: after four pieces have landed, the
        // new one is at index 4.
        gamePanel.ziItemList[gamePanel.ziItemList.Count - 1].SetZiId(ziId);
        gamePanel.OnTiaoClick(lie);
        gamePanel.OnTiaoClick(lie);
        // Zero-time steps carry the drop through without waiting on the one-row-a-second timer,
        // and GeZiHang of them cover a fall through every row.
        for (int i = 0; i < GamePanel.GeZiHang; i++)
        {
            Engine.Step(0);
        }
    }

    private static void Wait(float seconds)
    {
        // Each step is 0.1 s, so Wait(3) runs 30 steps and Wait(2.5f) runs 25.
        for (int i = 0; i < seconds * 10; i++)
        {
            Engine.Step(0.1f);
        }
    }

    /// <summary>
    /// In edit mode a level whose JSON is missing is marked red, while level 1, whose file is
    /// present, is not.
    /// </summary>
    [Fact]
    public void StartPanelListsLevelsAndMarksMissingFilesInEditMode()
    {
        StartPanel startPanel = gameManager.startPanel;
        Assert.Equal(3, startPanel.grid.transform.childCount);
        Assert.Equal("0/3", startPanel.passLevlText.text);
        // Three levels fill one row of four: one cell high, no gap.
        Assert.Equal(startPanel.grid.cellSize.y + 3, startPanel.grid.GetComponent<RectTransform>().sizeDelta.y);

        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "GameLevelDatas", "2.json");
        string aside = Path.Combine(AppContext.BaseDirectory, "2.json");
        File.Move(file, aside);
        try
        {
            gameManager.isEditMode = true;
            // Turning the panel off and on makes it rebuild its grid with edit mode now set.
            startPanel.gameObject.SetActive(false);
            startPanel.gameObject.SetActive(true);
            Assert.Equal(3, startPanel.grid.transform.childCount);
            Assert.Equal(Color.red, LevelItem(2).levelBkImage.color);
            Assert.NotEqual(Color.red, LevelItem(1).levelBkImage.color);
        }
        finally
        {
            // The file is restored in finally so later tests that read level 2 still find it, even
            // when an assertion fails.
            File.Move(aside, file);
        }
    }

    [Fact]
    public void OpeningALevelShowsTitleScorePreviewsAndRules()
    {
        LevelItem(3).OnLevelClick();
        Assert.False(gameManager.startPanel.gameObject.activeSelf);
        Assert.Equal("第3关", gamePanel.currentLevelText.text);
        // Level 3's pass score is 12, shown as current score over pass score.
        Assert.Equal("过关 0/12", gamePanel.scoreText.text);
        Assert.All(gamePanel.nextZiTextList, next => Assert.Contains(next.text, new[] { "火", "土" }));
        Assert.True(gamePanel.wanFaPanelGo.activeSelf);
        Assert.StartsWith("火、土", gamePanel.diaoLuoZiText.text);
        Assert.Contains("【炎】字时消除所有字", gamePanel.diaoLuoZiText.text);

        gamePanel.ShowPanel(2);
        Assert.Contains("本局【口】字无法与任何字形成组合字", gamePanel.diaoLuoZiText.text);
    }

    [Fact]
    public void EveryPieceOfALevelCanComeNext()
    {
        LevelItem(1).OnLevelClick();
        HashSet<string> ziIds = new HashSet<string>();
        // The preview's object name holds the piece id, as the next test compares it with ziId; a
        // hundred rerolls through ShowPanel(1) should show all three of level 1's ids.
        for (int i = 0; i < 100; i++)
        {
            gamePanel.ShowPanel(1);
            ziIds.Add(gamePanel.nextZiTextList[0].name);
        }
        Assert.Equal(3, ziIds.Count);
    }

    [Fact]
    public void ClosingTheRulesStartsPiecesFallingOneRowASecond()
    {
        LevelItem(1).OnLevelClick();
        string next = gamePanel.nextZiTextList[0].name;
        // Two seconds with the rules still open spawn nothing.
        Engine.Step(2);
        Assert.Empty(gamePanel.ziItemList);

        gamePanel.OnWanFaQuRenClick();
        PreZiItem ziItem = gamePanel.ziItemList[0];
        Assert.Equal(3, ziItem.ziIndex);
        Assert.Equal(next, ziItem.ziId.ToString());
        float y = ziItem.transform.localPosition.y;
        // The piece falls one row per whole second: it is still at 3 after 0.5 s, and after 1 s it
        // is at 10, one row of seven lower and geZiJianJu lower on screen.
        Engine.Step(0.5f);
        Assert.Equal(3, ziItem.ziIndex);
        Engine.Step(0.5f);
        Assert.Equal(10, ziItem.ziIndex);
        Assert.Equal(y - GamePanel.geZiJianJu, ziItem.transform.localPosition.y);

        // Reopening the rules pauses the fall.
        gamePanel.OnWanFaClick();
        Engine.Step(3);
        Assert.Equal(10, ziItem.ziIndex);
    }

    [Fact]
    public void TapsMoveThePieceUnlessStackedAboveAndDropItInItsOwnColumn()
    {
        // The spawn cell is in row 0 and the bottom row is eight rows lower, so bottomY is the
        // height at which a piece rests in the bottom row.
        float bottomY = Play(1).transform.localPosition.y - 8 * GamePanel.geZiJianJu;
        // Three drops stack column 0 at 56, 49 and 42.
        Drop(2, 0);
        Drop(2, 0);
        Drop(2, 0);
        PreZiItem ziItem = gamePanel.ziItemList[3];
        ziItem.SetZiId(2);
        // Six one-second steps move the fourth piece through 10, 17, 24, 31 and 38 to 45, which is
        // row 6 of column 3.
        for (int i = 0; i < 6; i++)
        {
            Engine.Step(1);
        }
        Assert.Equal(45, ziItem.ziIndex);

        // Column 0 is filled up to row 6, so the move is refused and the index stays 45.
        gamePanel.OnTiaoClick(0);
        Assert.Equal(45, ziItem.ziIndex);
        // Column 1 is free, so 45 becomes 43, and x sits two cell widths left because column 1 is
        // two columns left of column 3.
        gamePanel.OnTiaoClick(1);
        Assert.Equal(43, ziItem.ziIndex);
        Assert.Equal(-2 * GamePanel.geZiJianJu, ziItem.transform.localPosition.x);

        // Tapping the column the piece is already in drops it; three zero-time steps land it at 57
        // and spawn the next piece at 3.
        gamePanel.OnTiaoClick(1);
        Engine.Step(0);
        Engine.Step(0);
        Engine.Step(0);
        Assert.Equal(57, ziItem.ziIndex);
        Assert.Equal(bottomY, ziItem.transform.localPosition.y);
        Assert.Equal(3, gamePanel.ziItemList[4].ziIndex);
    }

    [Fact]
    public void PiecesFormingACharacterClearScoreAndLetThoseAboveDrop()
    {
        // 木 pieces at 56 and 57 sit side by side, with 日 at 49 above the left one.
        Play(1);
        Drop(1, 0);
        Drop(2, 0);
        PreZiItem riZi = gamePanel.ziItemList[1];
        float bottomY = gamePanel.ziItemList[0].transform.localPosition.y;
        Drop(1, 1);
        Wait(0.6f);
        // The two cleared pieces count two points toward the pass score of 8, and 林 is saved as
        // unlocked.
        Assert.Equal("过关 2/8", gamePanel.scoreText.text);
        Assert.Equal("林", gamePanel.ziItemList[2].ziText.text);
        Assert.Equal(new[] { "林" }, CommonDefine.GetYiJieSuoZiList());

        // Once the clear finishes, only 日 and the falling piece remain, and 日 has dropped to 56 at
        // the bottom row's height.
        Wait(2.5f);
        Assert.Equal(2, gamePanel.ziItemList.Count);
        Assert.Equal(56, riZi.ziIndex);
        Assert.Equal(bottomY, riZi.transform.localPosition.y);
    }

    [Fact]
    public void TheClearAllCharacterClearsEveryOtherPieceForOnePointEach()
    {
        Play(3);
        Drop(2, 4);
        Drop(2, 5);
        Drop(1, 0);
        Drop(1, 1);
        Wait(3);
        Assert.Equal("过关 4/12", gamePanel.scoreText.text);
        Assert.Single(gamePanel.ziItemList);
    }

    // 森 wins over the 林 that two of its pieces also form, and scores double as a special character.
    [Fact]
    public void ReachingThePassScoreWinsAndSavesTheLevel()
    {
        // 木 pieces at 56 and 58 do not touch, so nothing forms until the third lands at 57 between
        // them.
        Play(1);
        Drop(1, 0);
        Drop(1, 2);
        Drop(1, 1);
        Wait(3);
        Assert.Equal("过关 12/8", gamePanel.scoreText.text);
        Assert.True(gameManager.promptText.gameObject.activeInHierarchy);
        Assert.Equal("恭喜过关！", gameManager.promptText.text);

        // The list is read back before going home, so the start panel's count comes from what was
        // saved.
        CommonDefine.ReadPassLevelList();
        gamePanel.OnHomeButtonClick();
        Assert.Equal("1/3", gameManager.startPanel.passLevlText.text);
    }

    [Fact]
    public void APieceLeftOnTheSpawnCellLoses()
    {
        Play(1);
        // GeZiHang drops into the spawn column stack it up to the spawn cell.
        for (int i = 0; i < GamePanel.GeZiHang; i++)
        {
            Drop(2, 3);
        }
        Assert.True(gameManager.promptText.gameObject.activeInHierarchy);
        Assert.Equal("游戏失败！", gameManager.promptText.text);
        CommonDefine.ReadPassLevelList();
        // A loss saves no passed level.
        Assert.Empty(CommonDefine.passLevelList);
    }

    [Fact]
    public void HomeShowsTheStartPanelAndStopsTheGame()
    {
        PreZiItem ziItem = Play(1);
        gamePanel.OnHomeButtonClick();
        // Two seconds after going home the piece is still at 3, so play has stopped.
        Engine.Step(1);
        Engine.Step(1);
        Assert.True(gameManager.startPanel.gameObject.activeSelf);
        Assert.False(gamePanel.gameObject.activeSelf);
        Assert.Equal(3, ziItem.ziIndex);
    }

    [Fact]
    public void TheSoundButtonMutesAndUnmutes()
    {
        Play(1);
        AudioSource audioSource = gameManager.soundManager.audioSource;
        gamePanel.OnSoundClick();
        Assert.True(gamePanel.closeSoundFlg.activeSelf);
        Assert.False(CommonDefine.GetSound());
        // The record is cleared first, so any clip found after the step would have played while
        // muted.
        audioSource.playedClips.Clear();
        Engine.Step(1);
        Assert.Empty(audioSource.playedClips);

        gamePanel.OnSoundClick();
        Assert.False(gamePanel.closeSoundFlg.activeSelf);
        Engine.Step(1);
        // Falling one row plays ziDiaoLuoClip once sound is back on.
        Assert.Contains(gameManager.soundManager.ziDiaoLuoClip, audioSource.playedClips);
    }

    [Fact]
    public void TheLibraryPausesTheGameAndListsUnlockedCharacters()
    {
        // Saved characters are listed in the order they were saved, joined by 、.
        CommonDefine.SaveYiJieSuoZi("林");
        CommonDefine.SaveYiJieSuoZi("明");
        PreZiItem ziItem = Play(1);
        gamePanel.OnZiKuClick();
        Assert.Equal("林、明", gameManager.ziKuPanel.ziKuText.text);
        // The piece stays at 3 while the library is open, and it falls again once the library
        // closes.
        Engine.Step(2);
        Assert.Equal(3, ziItem.ziIndex);

        gameManager.ziKuPanel.OnCloseClick();
        Assert.False(gameManager.ziKuPanel.gameObject.activeSelf);
        Engine.Step(1);
        Assert.Equal(10, ziItem.ziIndex);
    }

    // 木 at 55 and 56 touch only across the edge of a row; the 木 at 58 is apart from both.
    [Fact]
    public void PiecesThatAreNotConnectedDoNotClear()
    {
        Play(1);
        // 日 takes the bottom of column 6, so the next 木 stops at 55, the last cell of row 7.
        Drop(2, 6);
        Drop(1, 6);
        Drop(1, 0);
        Drop(1, 2);
        Wait(3);
        Assert.Equal("过关 0/8", gamePanel.scoreText.text);
        // The four landed pieces and the falling one all stay on the board.
        Assert.Equal(5, gamePanel.ziItemList.Count);
    }

    // 林 clears under 日, which drops beside 月 and forms 明.
    [Fact]
    public void AClearThatDropsPiecesIntoACharacterClearsThatToo()
    {
        Play(1);
        Drop(1, 1);
        Drop(2, 1);
        Drop(3, 0);
        Drop(1, 2);
        // Six seconds let both clears happen in turn, bringing the score to 4 and leaving only the
        // falling piece.
        Wait(6);
        Assert.Equal("过关 4/8", gamePanel.scoreText.text);
        Assert.Single(gamePanel.ziItemList);
    }

    [Fact]
    public void EveryLevelFileListsThePiecesOfItsCharacters()
    {
        for (int level = 1; level <= CommonDefine.GetSumLvelCount(); level++)
        {
            GameLevelData gameLevelData = gameManager.ReadGameLevelData(level);
            Assert.True(gameLevelData.passScore > 0);
            foreach (var zuHeZi in gameLevelData.zuHeZiDatas)
            {
                // Each piece id of every combined character must be a key of the level's ziDatas
                // and no greater than 100.
                Assert.All(zuHeZi.Value, ziId => Assert.True(gameLevelData.ziDatas.ContainsKey(ziId) && ziId <= 100));
            }
        }
    }
}
