/*
 * Runs a difficulty menu as a per-frame state machine. Update calls whichever State_ method the
 * state delegate holds. Each state reads FPStage.menuInput, changes menuSelection and reassigns
 * state to move between four screens: the main list (buttons 0–4), the custom item list (buttons
 * 5–8), the item picker panel and the exit transition. Every state except the picker ends with
 * UpdateMenuPosition, which eases the buttons, places the cursor and text box, and refreshes the
 * two item labels. Confirming a preset or the custom pair copies firstItem and secondItem into
 * FPSaveManager.powerups. State_Go then spawns nextMenu and destroys this object.
 */
using UnityEngine;

public class MenuDifficulty : MonoBehaviour
{
    /// <summary>
    /// Holds the current screen. Update invokes it each frame, and the State_ methods reassign it
    /// to switch screens.
    /// </summary>
    public FPObjectState state;

    /// <summary>
    /// When true, State_Main hides button 3 and steps the selection past it.
    /// </summary>
    public bool disableCustomItems = false;

    [Header("Prefabs")]
    public MenuCursor cursor;
    public GameObject pfHeader;
    /// <summary>
    /// Indexed by menuSelection: 0–4 form the main list and 5–8 the custom item list. Start and
    /// UpdateMenuPosition give indices below 5 the difficulty offsets and the rest the custom menu
    /// offsets.
    /// </summary>
    public GameObject[] pfButtons;
    public MenuText[] pfText;
    public GameObject pfTextBox;
    public GameObject itemPanel;
    public GameObject itemPanelSlot;
    public GameObject pfItemPanelCursor;
    /// <summary>
    /// Indexed in step with pfButtons, so both sprite arrays need at least as many entries as there
    /// are buttons.
    /// </summary>
    public Sprite[] menuSpritesRegular;
    public Sprite[] menuSpritesSelected;

    [Header("Items")]
    public GameObject[] itemIcon;
    public FPPowerup[] easyItems;
    public FPPowerup[] normalItems;
    public FPPowerup[] hardItems;
    /// <summary>
    /// Two indices into customItemList, one per custom slot. State_ItemPanel swaps them when a pick
    /// would repeat the other slot's item.
    /// </summary>
    public int[] customItems;
    public FPPowerup[] customItemList;
    /// <summary>
    /// Parallel to customItemList: entry i is the icon for customItemList[i] and may be null for no
    /// icon.
    /// </summary>
    public Sprite[] customItemIconList;
    private FPPowerup firstItem;
    private FPPowerup secondItem;
    /// <summary>
    /// Rest and raised local positions of the item panel; the raised position is 160 units above
    /// the rest position.
    /// </summary>
    private Vector2 itemPanelStart;
    private Vector2 itemPanelEnd;

    [Header("Item Info")]
    public MenuText ItemName;
    public MenuText ItemBonus;
    public MenuText ItemDescription;

    [Header("Difficulty Menu")]
    public float xOffsetRegular;
    public float xOffsetSelected;

    [Header("Custom Menu")]
    public float customMenuXOffsetRegular;
    public float customMenuXOffsetSelected;

    [Header("Menus")]
    public GameObject nextMenu;
    public GameObject sourceMenu;

    /// <summary>
    /// menuSelection indexes pfButtons; itemSelection indexes customItemList under the picker
    /// cursor.
    /// </summary>
    private int menuSelection;
    private int itemSelection;

    private SpriteRenderer[] menuButtons;
    /// <summary>
    /// startX is read by ResetMenuPosition; targetX holds the per-frame easing goals that
    /// UpdateMenuPosition recomputes.
    /// </summary>
    private float[] startX;
    private float[] targetX;
    private int buttonCount;
    /// <summary>
    /// Counts down to block confirm after a cancel jump, and counts up in State_Go to time the
    /// hand-off.
    /// </summary>
    private float genericTimer;

    private void Start()
    {
        buttonCount = pfButtons.Length;
        startX = new float[pfButtons.Length];
        targetX = new float[pfButtons.Length];
        menuButtons = new SpriteRenderer[buttonCount];

        for (int i = 0; i < buttonCount; i++)
        {
            menuButtons[i] = pfButtons[i].GetComponent<SpriteRenderer>();
            startX[i] = pfButtons[i].transform.position.x;
            // Buttons 0–4 ease to the difficulty offset and the remaining buttons to the custom
            // menu offset.
            if (i < 5)
            {
                targetX[i] = 320 + xOffsetRegular;
            }
            else
            {
                targetX[i] = 320 + customMenuXOffsetRegular;
            }
            
        }

        targetX[0] = 320 + xOffsetSelected;
        // The list starts on button 1. UpdateMenuPosition recomputes every target from
        // menuSelection on its first call, so the selected target given to button 0 above lasts
        // only until then.
        menuSelection = 1;


        for (int i = 0; i < buttonCount; i++)
        {
            if (menuButtons[i] != null)
            {
                menuButtons[i].sprite = menuSpritesRegular[i];
            }
        }

        menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];

        itemPanelStart = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y);
        itemPanelEnd = new Vector2(itemPanel.transform.localPosition.x, itemPanel.transform.localPosition.y + 160);


        // Builds one slot per customItemList entry, 32 units apart from local x -216 (entry 3 sits
        // at -120), matching the picker cursor in State_ItemPanel. customItemIconList must be at
        // least as long as customItemList.
        for (int i = 0; i < customItemList.Length; i++)
        {
            GameObject slot = Instantiate(itemPanelSlot);
            slot.transform.parent = itemPanel.transform;
            slot.transform.localPosition = new Vector3(-216 + i * 32, -32, 0);

            if (customItemIconList[i] != null)
            {
                GameObject icon = new GameObject("ItemIcon");
                icon.transform.parent = slot.transform;
                icon.transform.localPosition = new Vector3(0, 0, 0);
                icon.layer = slot.layer;

                SpriteRenderer renderer = icon.AddComponent<SpriteRenderer>();
                renderer.sprite = customItemIconList[i];
                renderer.sortingOrder = 3;
            }
        }

        state = State_Main;
    }

    /// <summary>
    /// Puts every button back at its Start x, keeping y and z, so the easing in UpdateMenuPosition
    /// slides the buttons in again.
    /// </summary>
    public void ResetMenuPosition()
    {
        for (int i = 0; i < buttonCount; i++)
        {
            float x = startX[i];
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;
            pfButtons[i].transform.position = new Vector3(x, y, z);
        }
    }

    private void UpdateMenuPosition()
    {
        // Each call moves a button 1/scale of its remaining distance. With frameScale 1, a button
        // at x 0 aiming at 400 goes to (0*4+400)/5 = 80, then 144, and so on.
        float scale = 5.0f * FPStage.frameScale;

        for (int i = 0; i < buttonCount; i++)
        {
            float x = ((pfButtons[i].transform.position.x * (scale - 1.0f)) + targetX[i]) / scale;
            float y = pfButtons[i].transform.position.y;
            float z = pfButtons[i].transform.position.z;

            if (i == menuSelection)
            {
                // The cursor sits 32 units left of the selected button's newly eased x.
                cursor.transform.position = new Vector3(x - 32, y, z);
            }

            pfButtons[i].transform.position = new Vector3(x, y, z);

            if(i < 5)
            {
                targetX[i] = 320 + xOffsetRegular;
            }
            else if(i >= 7 && i <= 8 && state == State_Main)
            {
                // While State_Main runs, custom buttons 7 and 8 aim off to x 800. In any other
                // state they ease back to the custom offset, which is how they slide in for the
                // custom list.
                targetX[i] = 800;
            }
            else
            {
                targetX[i] = 320 + customMenuXOffsetRegular;
            }

            // The selected button takes the selected offset and carries the text box 112 units to
            // its right.
            if (i == menuSelection)
            {
                pfTextBox.transform.position = new Vector3(pfButtons[i].transform.position.x + 112, pfButtons[i].transform.position.y, pfTextBox.transform.position.z);
                
                if(i < 5)
                {
                    targetX[menuSelection] = 320 + xOffsetSelected;
                }
                else
                {
                    targetX[menuSelection] = 320 + customMenuXOffsetSelected;
                }
            }
        }

        // Update labels
        switch (menuSelection)
        {
            // Buttons 4, 7 and 8 have no case, so the labels keep the items from the last matched
            // selection. Buttons 3, 5 and 6 all show the custom pair.
            case 0: firstItem = easyItems[0]; secondItem = easyItems[1]; break;
            case 1: firstItem = normalItems[0]; secondItem = normalItems[1]; break;
            case 2: firstItem = hardItems[0]; secondItem = hardItems[1]; break;
            case 3:
            case 5:
            case 6:
                firstItem = GetItemFromList(customItems[0]); secondItem = GetItemFromList(customItems[1]); break;
        }

        // GetItemIcon only finds items in customItemList, so a preset item missing from that list
        // gets a null sprite.
        itemIcon[0].GetComponent<SpriteRenderer>().sprite = GetItemIcon(firstItem);
        itemIcon[1].GetComponent<SpriteRenderer>().sprite = GetItemIcon(secondItem);

        pfText[0].textMesh.text = FPSaveManager.GetItemName(firstItem);
        pfText[1].textMesh.text = FPSaveManager.GetItemName(secondItem);

        // An empty item name is replaced by a selection prompt in that label.
        if (pfText[0].textMesh.text == string.Empty)
            pfText[0].textMesh.text = " -Select an Item- ";

        if (pfText[1].textMesh.text == string.Empty)
            pfText[1].textMesh.text = " -Select an Item- ";

        // Eases the item panel back toward its rest position. State_ItemPanel eases it toward
        // itemPanelEnd instead, and this call lowers it again once the picker closes.
        itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (scale - 1.0f) + itemPanelStart.x) / scale, (itemPanel.transform.localPosition.y * (scale - 1.0f) + itemPanelStart.y) / scale);
    }

    /// <summary>
    /// Linear search for the first index of item in customItemList. An absent item also yields 0,
    /// the same result as the first entry.
    /// </summary>
    private int GetItemPos(FPPowerup item)
    {
        for(int i = 0; i < customItemList.Length; i++)
        {
            if(customItemList[i] == item)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Returns customItemList[id] when id is in range, otherwise FPPowerup.NONE, so a negative or
    /// too-large id gives NONE instead of an exception.
    /// </summary>
    private FPPowerup GetItemFromList(int id)
    {
        for (int i = 0; i < customItemList.Length; i++)
        {
            if (i == id)
            {
                return customItemList[i];
            }
        }

        return FPPowerup.NONE;
    }

    /// <summary>
    /// Returns the icon of the first customItemList entry equal to item, or null when item is not
    /// in the list.
    /// </summary>
    private Sprite GetItemIcon(FPPowerup item)
    {
        for (int i = 0; i < customItemList.Length; i++)
        {
            if (customItemList[i] == item)
            {
                return customItemIconList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Greedy word wrap: each word joins the current line unless that would exceed lineLength, in
    /// which case the line is flushed with a newline. The first line carries a leading space. For
    /// example, "ab cd ef" at 5 becomes " ab\ncd ef", since "cd ef" fits exactly. Empty input
    /// returns empty, and words longer than lineLength are not split.
    /// </summary>
    private string WrapText(string input, int lineLength)
    {
        string[] words = input.Split(" "[0]);
        string result = string.Empty;
        string line = "";

        foreach (string s in words)
        {
            string temp = line + " " + s;
            if (temp.Length > lineLength)
            {
                result += line + '\n';
                line = s;
            }
            else
            {
                line = temp;
            }
        }

        result += line;

        // Drops the leading space of the first line. When the first word alone exceeds lineLength,
        // the dropped character is the leading newline instead.
        return result.Substring(1, result.Length-1);
    }

    // Update is called once per frame
    void Update()
    {
        // Menu input is refreshed only while the stage is not paused.
        if (FPStage.state != FPStageState.STATE_PAUSED)
            FPStage.UpdateMenuInput();

        // States run only after the stage has registered its objects.
        if (FPStage.objectsRegistered)
        {
            if(state != null)
            {
                state();
            }
        }
    }

    private void State_Main()
    {
        // The main list covers buttons 0–4 and wraps: up from 0 lands on 4, and down from 4 lands
        // on 0.
        int topItem = 0;
        int bottomItem = 4;
        int itemCount = bottomItem - topItem + 1;

        if (FPStage.menuInput.up)
        {
            menuSelection--;

            if (menuSelection < topItem)
            {
                menuSelection += itemCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;

            if (menuSelection > bottomItem)
            {
                menuSelection -= itemCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.cancel)
        {
            // Cancel jumps to the back button (4) and starts a 10-unit delay. The delay stops the
            // same press from also triggering the back action below, so a second cancel is needed
            // to leave.
            if (menuSelection < bottomItem)
            {
                menuSelection = bottomItem;
                genericTimer = 10.0f;
                FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
            }
            
        }

        // Button 3 is hidden, and the selection steps past it in the direction moved: up from 4
        // goes to 2, and down from 2 goes to 4.
        if (disableCustomItems)
        {
            pfButtons[3].gameObject.SetActive(false);

            if (menuSelection == 3 && FPStage.menuInput.up)
                menuSelection--;
            if (menuSelection == 3 && FPStage.menuInput.down)
                menuSelection++;
        }

        // Resets every sprite, then highlights the selected one; null renderers are skipped.
        for (int i = 0; i < buttonCount; i++)
        {
            if(menuButtons[i] != null)
            {
                menuButtons[i].sprite = menuSpritesRegular[i];
            }
        }
        if (menuButtons[menuSelection] != null)
        {
            menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
        }

        if (genericTimer > 0)
        {
            genericTimer -= FPStage.deltaTime;
        }
        else if (FPStage.menuInput.confirm && menuSelection < 3)
        {
            // A preset uses the pair stored by the most recent UpdateMenuPosition call.
            FPSaveManager.powerups[0] = firstItem;
            FPSaveManager.powerups[1] = secondItem;

            FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
            state = State_Go;
        }
        else if (FPStage.menuInput.confirm && menuSelection == 3)
        {
            // The custom list opens on its first button (5), and the text box stays hidden until a
            // button past 6 is selected.
            state = State_ItemSelect;
            menuSelection = 5;

            pfTextBox.GetComponent<SpriteRenderer>().enabled = false;
            FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
        }
        else if (menuSelection == 4)
        {
            // On the back button, confirm or cancel spawns sourceMenu and destroys this menu.
            if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
            {
                FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                Instantiate(sourceMenu);
                Destroy(gameObject);
            }
        }

        UpdateMenuPosition();
    }

    private void State_ItemSelect()
    {
        // The custom list covers buttons 5–8 and wraps the same way; cancel jumps to 8, which is
        // its back button.
        int topItem = 5;
        int bottomItem = 8;
        int itemCount = bottomItem - topItem + 1;

        if (FPStage.menuInput.up)
        {
            menuSelection--;

            if (menuSelection < topItem)
            {
                menuSelection += itemCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.down)
        {
            menuSelection++;

            if (menuSelection > bottomItem)
            {
                menuSelection -= itemCount;
            }

            FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
        }
        else if (FPStage.menuInput.cancel)
        {
            if (menuSelection < bottomItem)
            {
                menuSelection = bottomItem;
                genericTimer = 10.0f;
                FPAudio.PlayMenuSfx(MenuSfx.SLIDE);
            }
        }

        for (int i = 0; i < buttonCount; i++)
        {
            if (menuButtons[i] != null)
            {
                menuButtons[i].sprite = menuSpritesRegular[i];
            }
        }
        if (menuButtons[menuSelection] != null)
        {
            menuButtons[menuSelection].sprite = menuSpritesSelected[menuSelection];
        }

        if (genericTimer > 0)
        {
            genericTimer -= FPStage.deltaTime;
        }
        else
        {
            // Buttons 5 and 6 open the picker on the item currently in that slot. State_ItemPanel
            // uses menuSelection - 5 to know which slot it edits.
            if (menuSelection == 5)
            {
                if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
                {
                    state = State_ItemPanel;
                    itemSelection = customItems[0];
                    FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                }
            }
            else if (menuSelection == 6)
            {
                if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
                {
                    state = State_ItemPanel;
                    itemSelection = customItems[1];
                    FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                }
            }
            else if (FPStage.menuInput.confirm && menuSelection == 7)
            {
                // Button 7 starts the game with the custom pair shown in the labels.
                FPSaveManager.powerups[0] = firstItem;
                FPSaveManager.powerups[1] = secondItem;

                FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                state = State_Go;
            }
            else if (menuSelection == 8)
            {
                // Button 8 returns to the main list with button 3 highlighted.
                if (FPStage.menuInput.confirm || FPStage.menuInput.cancel)
                {
                    state = State_Main;
                    menuSelection = 3;
                    FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
                }
            }
        }

        UpdateMenuPosition();

        // The text box shows only for buttons 7 and 8, or after returning to State_Main.
        if(menuSelection > 6 || state == State_Main)
            pfTextBox.GetComponent<SpriteRenderer>().enabled = true;
        else
            pfTextBox.GetComponent<SpriteRenderer>().enabled = false;
    }

    /// <summary>
    /// Picker for one custom slot. It never calls UpdateMenuPosition, so buttons and labels hold
    /// still while the panel rises toward itemPanelEnd.
    /// </summary>
    private void State_ItemPanel()
    {
        float scale = 5.0f * FPStage.frameScale;
        itemPanel.transform.localPosition = new Vector2((itemPanel.transform.localPosition.x * (scale - 1.0f) + itemPanelEnd.x) / scale, (itemPanel.transform.localPosition.y * (scale - 1.0f) + itemPanelEnd.y) / scale);

        // Matches the slot layout built in Start: index 2 puts the cursor at -216 + 64 = -152.
        pfItemPanelCursor.transform.localPosition = new Vector3(-216 + itemSelection * 32, -32, -1);

        ItemName.textMesh.text = FPSaveManager.GetItemName(GetItemFromList(itemSelection));

        // A nonzero bonus shows as a truncated percentage: 0.255 gives (int)25.5 = 25, shown as
        // "Bonus: 25% ".
        if (FPSaveManager.GetItemBonus(GetItemFromList(itemSelection)) == 0f)
        {
            ItemBonus.textMesh.text = "Bonus: None";
        }
        else
        {
            ItemBonus.textMesh.text = "Bonus: " + ((int)(FPSaveManager.GetItemBonus(GetItemFromList(itemSelection)) * 100)).ToString() + "% ";
        }

        string text = FPSaveManager.GetItemDescription(GetItemFromList(itemSelection));
        // Descriptions wrap at 40 characters, and an empty result is replaced by the fixed message
        // below.
        ItemDescription.textMesh.text = WrapText(text, 40);

        if (ItemDescription.textMesh.text == string.Empty)
            ItemDescription.textMesh.text = "Select this to leave the slot empty.";

        // Left and right wrap around the item list, so left from 0 goes to the last index.
        if (FPStage.menuInput.left)
        {
            itemSelection--;

            if (itemSelection < 0)
            {
                itemSelection += customItemList.Length;
            }
            FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
        }
        else if (FPStage.menuInput.right)
        {
            itemSelection++;

            if (itemSelection >= customItemList.Length)
            {
                itemSelection -= customItemList.Length;
            }

            FPAudio.PlayMenuSfx(MenuSfx.MOVESELECT);
        }

        if(FPStage.menuInput.confirm)
        {
            // j is the slot being edited (0 for button 5, 1 for button 6) and k is the other slot.
            // If the other slot already holds the chosen item, it takes this slot's old item. For
            // example, {2, 4} with slot 0 set to 4 becomes {4, 2}.
            int j = menuSelection - 5;
            int k = (menuSelection - 5) * -1 + 1;

            if (customItems[k] == itemSelection)
            {
                customItems[k] = customItems[j];
            }
            customItems[j] = itemSelection;

            state = State_ItemSelect;
            FPAudio.PlayMenuSfx(MenuSfx.CONFIRM);
        }
        else if(FPStage.menuInput.cancel)
        {
            // Cancel closes the picker without changing customItems and without a sound.
            state = State_ItemSelect;
        }
    }

    // Transition to the next menu
    private void State_Go()
    {
        // Counts up from the non-positive value left when confirm was accepted.
        genericTimer += FPStage.deltaTime;

        // These offsets send buttons 0–4 toward x -180 (-196 when selected) and the others toward
        // 816 (800 when selected) through the easing in UpdateMenuPosition.
        xOffsetRegular = -500;
        xOffsetSelected = -516;

        customMenuXOffsetRegular = 500 + 16;
        customMenuXOffsetSelected = 500 + 0;

        // The header rises 10 units on each call.
        pfHeader.transform.localPosition += new Vector3(0, 10, 0);

        // The window check plus setting the timer to 20 spawns nextMenu only once. This object
        // stays until the timer passes 40, so its buttons keep sliding meanwhile.
        if (genericTimer > 10.0f && genericTimer < 20.0f)
        {
            Instantiate(nextMenu);
            genericTimer = 20.0f;
        }
        else if (genericTimer > 40.0f)
        {
            Destroy(gameObject);
        }

        UpdateMenuPosition();
    }
}
