/*
 * Adds plus and minus buttons and an amount label beside the inventory craft button. It wires
 * them, and the window's craft, cancel and tab buttons, to the repeat-craft logic. Start runs each
 * time the window is shown: it finds its controls by name under the craft button's parent and
 * creates only the missing ones. Listeners on the window's buttons are added only in a call that
 * had to create something, so reopening the window does not register them twice. The plus and
 * minus buttons are disabled while a craft runs or the upgrade tab is open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraft
{
    public class MultiCraft_UI
    {
        static MultiCraft_UI _instance;        
        public static bool Started;
        public static MultiCraft_UI instance { get { return _instance ?? (_instance = new MultiCraft_UI()); } }

        RectTransform plusButton = null;
        RectTransform minusButton = null;
        RectTransform amountText = null;

        private class UI_Names
        {
            public static string PLUS_BUTTON = "plus";
            public static string MINUS_BUTTON = "minus";
            public static string AMOUNT_TEXT = "amountText";
        }

        public void Start()
        {                            
            InventoryGui instance = InventoryGui.instance;

            // Runs on every call but assigns absolute scale and pivot values, so repeating it does
            // not shrink the button further.
            CreateSpaceFromCraftButton(instance);

            plusButton = FindUiComponent(UI_Names.PLUS_BUTTON);
            if (!plusButton)
            {
                Helper.Logger.LogMessage("Creating new plus button");
                // Clearing Started records that a control was rebuilt, which turns on the listener
                // registration below.
                Started = false;
                plusButton = CreateMultiCraftButton(instance, UI_Names.PLUS_BUTTON, "+");
                // Both clones share the craft button's anchored position, so the pivot y separates
                // them. With a height of 30, 0.8 spans from 24 below that point to 6 above it, and
                // 0.1 spans from 3 below to 27 above, which puts minus above plus.
                AttachButtonsToRight(plusButton, 0.8f);
                plusButton.GetComponent<Button>().onClick.AddListener(OnPlusButtonPressed);
            }

            minusButton = FindUiComponent(UI_Names.MINUS_BUTTON);
            if (!minusButton)
            {
                Helper.Logger.LogMessage("Creating new minus button");
                Started = false;
                minusButton = CreateMultiCraftButton(instance, UI_Names.MINUS_BUTTON, "-");
                AttachButtonsToRight(minusButton, 0.1f);
                minusButton.GetComponent<Button>().onClick.AddListener(OnMinusButtonPressed);
            }

            amountText = FindUiComponent(UI_Names.AMOUNT_TEXT);
            if (!amountText)
            {
                Helper.Logger.LogMessage("CreatingNewAmountText");
                Started = false;
                CreateAmountLabel();
            }

            if (!Started)
            {
                // Craft arms the loop, cancel stops it, and either tab resets the amount to 1.
                instance.m_craftButton.onClick.AddListener(OnCraftButtonPressed);
                instance.m_craftCancelButton.onClick.AddListener(OnCraftCancelledButtonPressed);
                instance.m_tabCraft.onClick.AddListener(TabCraftPressed);
                instance.m_tabUpgrade.onClick.AddListener(UpgradeTabPressed);
            }

            Started = true;
        }

        public RectTransform FindUiComponent(string name)
        {
            // Searches only the direct children of the craft button's parent. A missing name gives
            // null, which Start treats as not yet created.
            return (RectTransform)InventoryGui.instance.m_craftButton.transform.parent.transform.Find(name);
        }

        public void TabCraftPressed()
        {
            UnblockCustomButtons();
            ChangedTab();
        }

        public void UpgradeTabPressed()
        {
            BlockCustomButtons();
            ChangedTab();
        }

        public bool IsCraftButtonEnabled()
        {
            // Serves as the can-craft test for the next repeat, so the craft button's own state
            // decides whether the series continues.
            return InventoryGui.instance.m_craftButton.GetComponent<Button>().interactable;
        }

        public void ChangedTab()
        {
            MultiCraft_Logic.instance.ResetMultiCrafting();
        }

        public void BlockCustomButtons()
        {
            //disable all our buttons
            if (plusButton != null && plusButton.GetComponent<Button>() != null)
            {
                // A disabled Button component stays visible but ignores clicks. The null checks
                // cover calls made before Start has created the buttons.
                plusButton.GetComponent<Button>().enabled = false;
            }

            if (minusButton != null && minusButton.GetComponent<Button>() != null)
            {
                minusButton.GetComponent<Button>().enabled = false;
            }
        }

        public void UnblockCustomButtons()
        {
            //enable all our buttons
            if (plusButton != null && plusButton.GetComponent<Button>() != null)
            {
                plusButton.GetComponent<Button>().enabled = true;
            }

            if (minusButton != null && minusButton.GetComponent<Button>() != null)
            {
                minusButton.GetComponent<Button>().enabled = true;
            }
        }

        public void OnCraftCancelledButtonPressed()
        {
            MultiCraft_Logic.instance.CancelMultiCrafting();
        }

        public void OnCraftButtonPressed()
        {            
            // Also reached from TryNextCraft's programmatic click, so every craft in a series
            // re-arms the logic and keeps plus and minus locked.
            MultiCraft_Logic.instance.StartCraftingLogic();
            BlockCustomButtons();
        }

        public void CreateAmountLabel()
        {
            Transform template = InventoryGui.instance.m_craftButton.transform.Find("Text");
            // Clones the craft button's own text child so the label shares its font and style,
            // then places the clone beside the button.
            amountText = (RectTransform)GameObject.Instantiate(template, InventoryGui.instance.m_craftButton.transform.parent).transform;
            amountText.name = UI_Names.AMOUNT_TEXT;

            amountText.GetComponent<TextMeshProUGUI>().text = string.Format("{0}", MultiCraft_Logic.instance.CurrentCraftAmount);

            amountText.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50);
            amountText.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50);

            // A pivot x above 1 moves the 50-wide label left of its anchored point: its right edge
            // lands 0.15 × 50 = 7.5 units to the left.
            amountText.pivot = new Vector2(1.15f, 0.3f);
        }

        public void OnRecipeSelected()
        {
            MultiCraft_Logic.instance.ResetMultiCrafting();
        }

        public void UpdateAmountLabel(int value)
        {         
            // Guarded because the logic's amount setter can run before the label exists.
            if (amountText)
                amountText.GetComponent<TextMeshProUGUI>().text = string.Format("{0}", value);
        }

        // Plus adds 1 (or 10 with shift or 99 with ctrl)
        void OnPlusButtonPressed()
        {
            int delta = 1;
            // Control is checked first, so holding both keys adds 99.
            if (Input.GetKey(KeyCode.LeftControl)) delta = 99;
            else if (Input.GetKey(KeyCode.LeftShift)) delta = 10;

            MultiCraft_Logic.instance.AddToCraftAmount(delta);
        }


        // Minus subtracts 1 (or 10 with shift, or sets it to 1 with ctrl)
        void OnMinusButtonPressed()
        {
            // Control again wins over Shift. The floor in AddToCraftAmount keeps any subtraction
            // at 1 or more.
            if (Input.GetKey(KeyCode.LeftControl)) MultiCraft_Logic.instance.SetCraftAmount(1);
            else
            {
                int delta = -1;
                if (Input.GetKey(KeyCode.LeftShift)) delta = -10;
                MultiCraft_Logic.instance.AddToCraftAmount(delta);
            }
        }


        private void CreateSpaceFromCraftButton(InventoryGui instance)
        {
            RectTransform parent = (RectTransform)instance.m_craftButton.transform.parent;

            AttachButtonsToLeft(parent);
        }

        private void AttachButtonsToLeft(Transform transform)
        {
            // Shrinks the craft button's container to 80% width around a left pivot, so its left
            // edge stays put and room opens on the right.
            transform.localScale = new Vector3(0.8f, 1, 1);

            RectTransform rT = (RectTransform)transform;
            if (rT)
            {
                rT.anchorMin = new Vector2(0, 0);
                rT.pivot = new Vector2(0.0f, 0.5f);
            }
        }

        private void AttachButtonsToRight(Transform transform, float verticalAllignment)
        {
            RectTransform rT = (RectTransform)transform;
            if (rT)
            {
                rT.pivot = new Vector2(1.30f, verticalAllignment);
            }
        }

        RectTransform CreateMultiCraftButton(InventoryGui instance, string name, string text)
        {
            Debug.Log("Start of CreateButton: " + name);

            // Returns any existing object with this name under the inventory GUI's parent instead
            // of cloning again.
            RectTransform alreadyUsed = (RectTransform)instance.transform.parent.Find(name);
            if (alreadyUsed != null)
                return alreadyUsed;

            Transform template = instance.m_craftButton.transform;

            //copy them to the same place as the main button, in the same parent
            Transform newButton = GameObject.Instantiate(template, template.transform.parent);
            newButton.name = name;
            // As first sibling it is drawn before the other children, so it renders beneath them.
            newButton.transform.SetAsFirstSibling();

            RectTransform rt = (RectTransform)newButton.transform;
            // The clone starts at the craft button's size. It is reduced to 45 by 30, and its text
            // is sized to match.
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 45);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);

            //Set their text
            RectTransform textTransform = (RectTransform)rt.transform.Find("Text");
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 45);
            textTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 30);

            textTransform.gameObject.GetComponent<TextMeshProUGUI>().text = text;

            return rt;
        }
    }
}
