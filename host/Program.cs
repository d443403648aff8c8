// The start: does the engine's part in a console. Runs the frames, turns typed lines into the
// scene's button clicks and prints what the screen shows whenever it changes.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

GameManager gameManager = Scene.Build(args.Contains("--edit"));
// The reader thread fills this queue and the frame loop drains it, so the loop never waits on the
// console.
ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
// This is a background thread, so a ReadLine that is still blocked cannot keep the process alive
// after the loop returns.
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
    {
        lines.Enqueue(line);
    }
    // End of input becomes a quit command, so closing the input stream ends the frame loop.
    lines.Enqueue("quit");
}) { IsBackground = true }.Start();

// Null differs from every screen string, so the first frame is always printed.
string shown = null;
Stopwatch clock = Stopwatch.StartNew();
while (true)
{
    // Every queued command is applied before the frame step. Several lines typed between two
    // frames therefore act in order within one frame.
    while (lines.TryDequeue(out string line))
    {
        // Click returns false only for quit, and returning from the top-level statements ends the
        // program.
        if (!Click(gameManager, line))
        {
            return;
        }
    }
    // The step gets the real time since the previous step, including the 50 ms sleep and any click
    // handling. The first step also covers the time since the clock started.
    Engine.Step((float)clock.Elapsed.TotalSeconds);
    clock.Restart();
    string screen = Screen(gameManager);
    // Strings compare by value, so the screen prints only when some shown text changed.
    if (screen != shown)
    {
        Console.WriteLine(shown = screen);
    }
    Thread.Sleep(50);
}

// Maps one typed line to a button handler, allowed only while that button could be seen, and
// returns false to stop the host.
static bool Click(GameManager gameManager, string line)
{
    GamePanel gamePanel = gameManager.gamePanel;
    Transform grid = gameManager.startPanel.grid.transform;
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // number is -1 unless the line has exactly two words and the second is an integer. For
    // example, "tap 3" gives 3, while "tap" and "tap 3 4" give -1, and every guard below rejects
    // -1.
    int number = words.Length == 2 && int.TryParse(words[1], out int value) ? value : -1;
    // The rules and the library cover the game panel's buttons while they show.
    bool playing = gamePanel.gameObject.activeInHierarchy && !gamePanel.wanFaPanelGo.activeSelf && !gameManager.ziKuPanel.gameObject.activeSelf;
    // An empty or blank line gives null here. A case whose when-guard fails goes on to the later
    // cases, so a level number beyond the grid, or "tap" outside play, ends in the help text.
    switch (words.FirstOrDefault())
    {
        case "level" when gameManager.startPanel.gameObject.activeInHierarchy && number >= 1 && number <= grid.childCount:
            // Level numbers are 1-based, so "level 1" clicks child 0 of the grid.
            grid.GetChild(number - 1).GetComponent<PreLevelItem>().OnLevelClick();
            break;
        case "ok" when gamePanel.wanFaPanelGo.activeInHierarchy:
            gamePanel.OnWanFaQuRenClick();
            break;
        case "tap" when playing && number >= 0 && number < GamePanel.GeZiLie:
            gamePanel.OnTiaoClick(number);
            break;
        case "rules" when playing:
            gamePanel.OnWanFaClick();
            break;
        case "ziku" when playing:
            gamePanel.OnZiKuClick();
            break;
        case "close" when gameManager.ziKuPanel.gameObject.activeInHierarchy:
            gameManager.ziKuPanel.OnCloseClick();
            break;
        case "sound" when playing:
            gamePanel.OnSoundClick();
            break;
        case "home" when playing:
            gamePanel.OnHomeButtonClick();
            break;
        case "quit":
            return false;
        default:
            Console.WriteLine("命令：level N（关卡）、ok（开始）、tap C（第 C 列，0–6）、rules（玩法）、ziku（字库）、close（关闭字库）、sound（声音）、home（返回）、quit（退出）");
            break;
    }
    return true;
}

// Renders every visible panel as text in one string: the start panel first, then the game board
// and its extras, then the library.
static string Screen(GameManager gameManager)
{
    StringBuilder screen = new StringBuilder();
    StartPanel startPanel = gameManager.startPanel;
    if (startPanel.gameObject.activeInHierarchy)
    {
        Transform grid = startPanel.grid.transform;
        for (int i = 0; i < grid.childCount; i++)
        {
            PreLevelItem levelItem = grid.GetChild(i).GetComponent<PreLevelItem>();
            // A level whose background is red gets the extra mark "红".
            screen.Append(levelItem.levelBkImage.color.Equals(Color.red) ? " [" + levelItem.levelText.text + " 红]" : " [" + levelItem.levelText.text + "]");
            // Breaks the line after each full grid row and after the last item. With four per row
            // and three items, items 0 to 2 share one line and the break follows item 2.
            if (i % startPanel.grid.constraintCount == startPanel.grid.constraintCount - 1 || i == grid.childCount - 1)
            {
                screen.AppendLine();
            }
        }
        screen.AppendLine("已过关 " + startPanel.passLevlText.text);
    }

    GamePanel gamePanel = gameManager.gamePanel;
    if (gamePanel.gameObject.activeInHierarchy)
    {
        screen.AppendLine(gamePanel.currentLevelText.text + "  " + gamePanel.scoreText.text + "  下一个：" + string.Join(" ", gamePanel.nextZiTextList.Select(text => text.text)));
        // Cells with no piece stay null and print as a full-width dot.
        string[,] board = new string[GamePanel.GeZiHang, GamePanel.GeZiLie];
        string scores = string.Empty;
        // Row 0 is where GamePanel places a new piece, column 3 at x 0; cells are geZiJianJu apart.
        float top = -100 + gamePanel.clickTiaoGrid.cellSize.y / 2f - 62;
        Transform root = gamePanel.pianPangZiRoot;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform item = root.GetChild(i);
            // Turns y back into a row by rounding to the nearest row. For example, an item 2 *
            // geZiJianJu below top gives row 2.
            int hang = (int)Math.Round((top - item.localPosition.y) / GamePanel.geZiJianJu);
            // x is measured from the middle column. x 0 gives GeZiLie / 2, and each geZiJianJu to
            // the right or left moves one column.
            int lie = (int)Math.Round(item.localPosition.x / GamePanel.geZiJianJu) + GamePanel.GeZiLie / 2;
            PreZiItem ziItem = item.GetComponent<PreZiItem>();
            // Every child of the root that has no PreZiItem is read as a score popup, and their
            // texts are gathered in child order.
            if (ziItem == null)
            {
                scores += " " + item.GetComponent<PreScoreItem>().numberText.text;
            }
            else if (item.gameObject.activeSelf && hang >= 0 && hang < GamePanel.GeZiHang && lie >= 0 && lie < GamePanel.GeZiLie)
            {
                // If two active pieces round to one cell, the later child's text wins.
                board[hang, lie] = ziItem.ziText.text;
            }
        }
        for (int hang = 0; hang < GamePanel.GeZiHang; hang++)
        {
            for (int lie = 0; lie < GamePanel.GeZiLie; lie++)
            {
                screen.Append(board[hang, lie] ?? "．");
            }
            screen.AppendLine();
        }
        if (scores != string.Empty)
        {
            screen.AppendLine("得分" + scores);
        }
        if (gamePanel.closeSoundFlg.activeInHierarchy)
        {
            screen.AppendLine("声音已关");
        }
        if (gamePanel.wanFaPanelGo.activeInHierarchy)
        {
            // CRLF becomes LF, so the rules text prints without stray carriage returns.
            screen.AppendLine("玩法：可能落下的字 " + gamePanel.diaoLuoZiText.text.Replace("\r\n", "\n"));
        }
        // The prompt sits under gameEndBk, so it shows only while the game-end background is
        // active too.
        if (gameManager.promptText.gameObject.activeInHierarchy)
        {
            screen.AppendLine(gameManager.promptText.text);
        }
    }

    if (gameManager.ziKuPanel.gameObject.activeInHierarchy)
    {
        screen.AppendLine("字库：" + gameManager.ziKuPanel.ziKuText.text);
    }
    return screen.ToString();
}
