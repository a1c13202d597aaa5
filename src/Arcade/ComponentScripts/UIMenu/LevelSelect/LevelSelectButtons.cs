/*
 * Creates one level button per chapter level when the scene starts, then relabels those same
 * buttons whenever a chapter is shown. Start caches the level data and builds the buttons, spacing
 * them by levelButtonSpacing from startPosition. It also hands each button's LevelLauncher the
 * shared menu references. DisplayLevelsFromChapter does nothing until Start has cached levelData.
 * After that it maps the chapter's i-th level onto the i-th created button, setting its text,
 * level index and medals.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelSelectButtons : MonoBehaviour
{
    public Transform levelButtonParent;

    //These allow flexibility incase the positions on the UI are sufficiently different.  Allows configuration of an entirely different button class.
    public GameObject LevelButtonPrefab;
    public Vector3 startPosition;
    public Vector3 levelButtonSpacing = new Vector3(0, -5, 0);

    public bool startActive;

    //These must be at or deeper than the "Position" node in the button prefab
    public string buttonPositionNodeName = "Position";
    public string buttonTextNodeName = "LevelButtonText";
    public string buttonUIElementNodeName = "LevelButton"; //This will not be able to handle more advanced elements like toggles, etc.
    public float colliderBaseWidth = 10f;
    public float colliderSizePerCharacter = 3.5f;

    private List<GameObject> levelButtons = new List<GameObject>(20);

    private int currentChapter;

    public UIDragScroll scroller;

    public UIMenuManager uiMenuManager;
    public UIMenu startScreenBackgroundMenu;
    public UIMenu storeMainMenu;
    public UIMenu lockedMessage;
    public MessageCallback lockedMessageCallBack;
    public UIMenu storeUnlockMenu;
    public StoreMenu storeMenuGenerator;

    private PersistantLevelDataManager levelData;

    void Start()
    {
        levelData = PersistantLevelDataManager.GetInstance();

        GenerateLevelButtons();
        // Runs after the buttons exist, presumably so the scroll limit can take the generated
        // buttons into account.
        scroller.GenerateScrollLimit();
    }

    private void GenerateLevelButtons()
    {
        int levelCount = levelData.chapterLevelCount;

        Vector3 currentPosition = startPosition;

        // Produces exactly chapterLevelCount buttons, one per level index starting at the first
        // level scene index.
        for (int i = levelData.FirstLevelSceneIndex(); i < levelData.FirstLevelSceneIndex() + levelCount; i++)
        {
            GenerateLevelButton(i, currentPosition);

            // Offsets accumulate per button: with startPosition (0,0,0) and the default spacing
            // (0,-5,0), the third button lands at (0,-10,0).
            currentPosition += levelButtonSpacing;
        }
    }

    public void GenerateLevelButton(int index, Vector3 position)
    {
        // The button is spawned at the parent's pose and then parented. Its layout offset is
        // applied to the named Position node below, not to the root.
        GameObject buttonGameObject = Instantiate(LevelButtonPrefab, levelButtonParent.position, levelButtonParent.rotation) as GameObject;
        buttonGameObject.transform.parent = levelButtonParent;

        Transform buttonPositionControl = TransformExtensions.FindChildRecursive(buttonGameObject.transform, buttonPositionNodeName);

        buttonPositionControl.localPosition = position;

        // Applies startActive to the whole spawned hierarchy, not just its root.
        GameObjectExtensions.SetActiveRecursivelyNoAlloc(buttonGameObject, startActive);

        LevelLauncher buttonControl = buttonGameObject.GetComponent<LevelLauncher>();

        buttonControl.lockedMessage = lockedMessage;
        buttonControl.lockedMessageCallBack = lockedMessageCallBack;
        buttonControl.uiMenuManager = uiMenuManager;
        buttonControl.storeMainMenu = storeMainMenu;
        buttonControl.storeMenuGenerator = storeMenuGenerator;
        buttonControl.storeUnlockMenu = storeUnlockMenu;
        buttonControl.startScreenBackgroundMenu = startScreenBackgroundMenu;

        // List order is creation order, which DisplayLevelsFromChapter relies on to pair the i-th
        // level with the i-th button.
        levelButtons.Add(buttonGameObject);
    }

    public void OnLevelDataLoaded()
    {
        DisplayLevelsFromChapter(currentChapter);
    }

    public void DisplayLevelsFromChapter(int chapterIndex)
    {
        // levelData stays null until Start runs. An early call returns without recording
        // chapterIndex, so OnLevelDataLoaded would then show whatever currentChapter already held.
        if (levelData == null)
        {
            return;
        }

        currentChapter = chapterIndex;
        
        int[] levelIndices = levelData.GetChapterLevelIndices(chapterIndex);

        for (int i = 0; i < levelIndices.Length; i++)
        {
            // Levels beyond the button count are skipped. Buttons beyond the chapter's level count
            // keep whatever they showed before.
            if (i < levelButtons.Count)
            {
                DisplayLevelOnButton(levelButtons[i], levelIndices[i]);
            }
        }
    }

    private void DisplayLevelOnButton(GameObject levelButton, int levelIndex)
    {
        string levelText = levelData.GetFullLevelName(levelIndex);

        GameObject textObject = TransformExtensions.FindChildRecursive(levelButton.transform, buttonTextNodeName).gameObject;
        TextMesh buttonText = textObject.GetComponent<TextMesh>();
        buttonText.text = levelText;

        LevelLauncher buttonControl = levelButton.GetComponent<LevelLauncher>();
        buttonControl.levelIndex = levelIndex;
        buttonControl.LockedStateDirty = true; //HACK:  reset the state at app startup or arcade mode we don't run into an issue.



        // Both medal counts are read for the game mode active at display time. The maximum is set
        // before the earned count is displayed.
        int maxMedalCount = levelData.GetMaxLevelMedalCount(levelIndex, GameModeManager.GetGameMode());
        int medalEarnedCount = levelData.GetMedalEarnedCount(levelIndex, GameModeManager.GetGameMode());

        MedalDisplay medalDisplay = levelButton.GetComponent<MedalDisplay>();

        medalDisplay.SetMaxVisibleMedals(maxMedalCount);
        medalDisplay.DisplayMedals(medalEarnedCount, 0f);
    }
}
