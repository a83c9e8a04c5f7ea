/*
 * Runs repeated crafting. A click on the craft button arms the loop, and then each frame Update
 * waits for the craft progress bar to disappear, lowers the pending amount by one and clicks the
 * craft button again. This repeats until the amount reaches 1 or the button stops being usable.
 * The UI shows the amount and changes it through SetCraftAmount and AddToCraftAmount.
 */
using System;

namespace MultiCraft
{
    public class MultiCraft_Logic
    {
        //Logic
        static MultiCraft_Logic _instance;        
        public static bool Started = false;
        public static MultiCraft_Logic instance { get { return _instance ?? (_instance = new MultiCraft_Logic()); } }
        private int _CurrentCraftAmount = 1;
        /// <summary>
        /// Every assignment also refreshes the on-screen label, so each write in AddToCraftAmount
        /// redraws it.
        /// </summary>
        public int CurrentCraftAmount { get{ return _CurrentCraftAmount; } set { _CurrentCraftAmount = value;  MultiCraft_UI.instance.UpdateAmountLabel(_CurrentCraftAmount); }
        }

        private bool WasCrafting = false;
        private int WaitUpdates = 0;
        public int value = 5;
        
        public void Start()
        {            
            Started = true;
            CurrentCraftAmount = 1;
            CurrentRecipeInformation.OnRecipeChanged.AddListener(OnRecipeChanged);
        }

        public void OnRecipeChanged()
        {
            ResetMultiCrafting();
        }

        public void ResetMultiCrafting()
        {
            CurrentCraftAmount = 1;
            CancelMultiCrafting();
        }

        public void CancelMultiCrafting()
        {
            WasCrafting = false;
            if (InventoryGui.instance && InventoryGui.instance.InCraftTab())
                MultiCraft_UI.instance.UnblockCustomButtons();
        }

        public void StartCraftingLogic()
        {
            WasCrafting = true;
            // Update skips its next five calls before it looks at the progress bar.
            WaitUpdates = 5;
        }

        public void SetCraftAmount(int value)
        {
            CurrentCraftAmount = value;
        }

        public void AddToCraftAmount(int delta)
        {
            CurrentCraftAmount += delta;
            if (MultiCraftPlugin.CapMaximumCrafts.Value)
                CurrentCraftAmount = Math.Min(CurrentCraftAmount, CurrentRecipeInformation.instance.GetCurrentMaxCraftable());
            if (CurrentCraftAmount < 1) CurrentCraftAmount = 1;
        }

        public bool IsCrafting() 
        {            
            return InventoryGui.instance.m_craftProgressBar.gameObject.activeInHierarchy;
        }

        public void Update()
        {
            if (WaitUpdates-- > 0 || !WasCrafting || IsCrafting())
                return;

            if (CurrentCraftAmount <= 1)
            {
                CancelMultiCrafting();
                return;
            }

            TryNextCraft();
        }

        public void TryNextCraft()
        {
            WasCrafting = false;
            if (CurrentCraftAmount > 1)
            {
                // The amount counts the crafts still to do, including the one in progress.
                // Starting at 3, the player's click makes the first craft. Then 3 becomes 2 and 2
                // becomes 1, with one click each, and at 1 Update cancels: three crafts in all.
                CurrentCraftAmount--;

                if (!instance.CanCraft())
                {
                    CancelMultiCrafting();
                    return;
                }

                // Clicking the real button also fires the UI's craft listener, which calls
                // StartCraftingLogic again and keeps the loop going.
                InventoryGui.instance.m_craftButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();                
            }
        }

        public bool CanCraft()
        {
            return MultiCraft_UI.instance.IsCraftButtonEnabled();
        }
    }
}
