/*
 * Builds in code the object tree and field wiring that the game's scripts expect, then returns the
 * game manager for the host to drive. Every object is made under an inactive root, so adding
 * components wakes no script. Activating the root at the end runs Awake and OnEnable on each
 * active script in tree order, and Start follows on the first engine step. Prefab templates stay
 * under an inactive holder, and the game and library panels start hidden. Their scripts wake only
 * when a panel is shown or a template is copied into an active parent.
 */
using UnityEngine;
using UnityEngine.UI;

// The scene that Unity would load, built in code; the host and the tests start from it.
public static class Scene
{
    public static GameManager Build(bool isEditMode)
    {
        GameObject root = new GameObject("Scene");
        root.SetActive(false);
        GameObject prefabs = Child(root, "Prefabs");
        prefabs.SetActive(false);

        // This object is created before the panels. When the root activates, GameManager.Awake
        // sets the shared instance before any panel script wakes.
        GameObject managerGo = Child(root, "GameManager");
        GameManager gameManager = managerGo.AddComponent<GameManager>();
        gameManager.isEditMode = isEditMode;
        // SoundManager.Start reads gameManager.gamePanel.closeSoundFlg, so the game panel must be
        // wired before the first engine step.
        SoundManager soundManager = managerGo.AddComponent<SoundManager>();
        soundManager.audioSource = managerGo.AddComponent<AudioSource>();
        soundManager.ziDiaoLuoClip = new AudioClip { name = "ZiDiaoLuo" };
        soundManager.successClip = new AudioClip { name = "Success" };
        soundManager.buttonClip = new AudioClip { name = "Button" };
        gameManager.soundManager = soundManager;

        StartPanel startPanel = Child(root, "StartPanel").AddComponent<StartPanel>();
        startPanel.grid = Child(startPanel.gameObject, "Grid").AddComponent<GridLayoutGroup>();
        startPanel.grid.cellSize = new Vector2(160, 160);
        startPanel.grid.spacing = new Vector2(20, 20);
        // Four levels per row, and Program.Screen breaks its lines on this count.
        startPanel.grid.constraintCount = 4;
        startPanel.passLevlText = AddText(startPanel.gameObject, "PassLevelText");
        PreLevelItem levelItem = Child(prefabs, "PreLevelItem").AddComponent<PreLevelItem>();
        levelItem.levelBkImage = levelItem.gameObject.AddComponent<Image>();
        levelItem.levelText = AddText(levelItem.gameObject, "LevelText");
        startPanel.preLevelItem = levelItem.gameObject;
        gameManager.startPanel = startPanel;

        GamePanel gamePanel = Child(root, "GamePanel").AddComponent<GamePanel>();
        GameObject panelGo = gamePanel.gameObject;
        panelGo.SetActive(false);
        gamePanel.currentLevelText = AddText(panelGo, "CurrentLevelText");
        gamePanel.scoreText = AddText(panelGo, "ScoreText");
        for (int i = 0; i < 3; i++)
        {
            gamePanel.nextZiTextList.Add(AddText(panelGo, "NextZiText"));
        }
        gamePanel.pianPangZiRoot = Child(panelGo, "PianPangZiRoot").transform;
        gamePanel.clickTiaoGrid = Child(panelGo, "ClickTiaoGrid").AddComponent<GridLayoutGroup>();
        // One tall cell per column, GeZiHang rows high. Program.Screen derives the top row's y
        // from this height.
        gamePanel.clickTiaoGrid.cellSize = new Vector2(GamePanel.geZiJianJu, GamePanel.geZiJianJu * GamePanel.GeZiHang);
        gamePanel.clickTiaoGrid.constraintCount = GamePanel.GeZiLie;
        gamePanel.wanFaPanelGo = Child(panelGo, "WanFaPanel");
        gamePanel.diaoLuoZiText = AddText(gamePanel.wanFaPanelGo, "DiaoLuoZiText");
        gamePanel.gameEndBk = Child(panelGo, "GameEndBk");
        // The prompt is a field of the game manager but lives under the game-end background.
        gameManager.promptText = AddText(gamePanel.gameEndBk, "PromptText");
        gamePanel.closeSoundFlg = Child(panelGo, "CloseSoundFlg");
        PreZiItem ziItem = Child(prefabs, "PreZiItem").AddComponent<PreZiItem>();
        ziItem.ziImage = ziItem.gameObject.AddComponent<Image>();
        ziItem.ziText = AddText(ziItem.gameObject, "ZiText");
        gamePanel.preZiItemGo = ziItem.gameObject;
        PreScoreItem scoreItem = Child(prefabs, "PreScoreItem").AddComponent<PreScoreItem>();
        // The number text is on the popup's own object, not on a child.
        scoreItem.numberText = scoreItem.gameObject.AddComponent<Text>();
        gamePanel.preScoreItemGo = scoreItem.gameObject;
        gameManager.gamePanel = gamePanel;

        ZiKuPanel ziKuPanel = Child(root, "ZiKuPanel").AddComponent<ZiKuPanel>();
        ziKuPanel.gameObject.SetActive(false);
        ziKuPanel.ziKuText = AddText(ziKuPanel.gameObject, "ZiKuText");
        gameManager.ziKuPanel = ziKuPanel;

        root.SetActive(true);
        return gameManager;
    }

    /// <summary>
    /// New objects start active. Under the inactive root, their components stay asleep until the
    /// root is activated.
    /// </summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    private static Text AddText(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }
}
