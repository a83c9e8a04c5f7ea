/*
 * Tracks the requirements of the recipe shown in the crafting panel and rewrites each
 * requirement's count label for the chosen amount. A Harmony postfix on
 * InventoryGui.SetupRequirement feeds every requirement slot into the CurrentRecipeInformation
 * singleton, keyed by the recipe name text. A changed name fires OnRecipeChanged, which resets the
 * craft amount, and then empties the list. GetCurrentMaxCraftable turns the recorded list into the
 * largest number of crafts the available items allow.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MultiCraft
{
    public class RequirementInformation
    {
        public string name;
        public int RequiredAmount;

        public RequirementInformation(int reqAmount, string itemName)
        {
            RequiredAmount = reqAmount;
            name = itemName;
        }

        public int GetMaxByCurrentRequirement()
        {
            int available = Helper.GetAvailableItems(name);
            // Integer division rounds down: 17 available at 4 each gives 4. The patch never
            // records a zero amount, so the divisor is nonzero.
            return available / RequiredAmount;
        }
    }

    public class CurrentRecipeInformation
    {
        private static CurrentRecipeInformation _instance;
        private Dictionary<string, RequirementInformation> requirements;
        private string _name = "";

        public static UnityEvent OnRecipeChanged = new UnityEvent();

        public static CurrentRecipeInformation instance { get { return _instance ?? (_instance = new CurrentRecipeInformation()); } }

        public static bool Started { get; private set; } = false;
        
        public bool IsRecipeReady { get; private set; } = false;

        CurrentRecipeInformation()
        {
            requirements = new Dictionary<string, RequirementInformation>();
            IsRecipeReady = false;
        }

        public void Start()
        {
            Started = true;
        }

        public bool IsRecipe(string otherName)
        {
            return name == otherName;
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                if (!IsRecipe(value))
                {
                    _name = value;
                    // The event fires before the requirements are cleared, and the listener in the
                    // logic resets the amount to 1.
                    OnRecipeChanged?.Invoke();
                    ClearRequirements();
                }
            }
        }

        public void ClearRequirements()
        {
            IsRecipeReady = false;
            requirements.Clear();
        }
        
        public void AddRequirement(string name, int requiredAmount)
        {
            //I have added this requirement already once, I can safely say we are guaranteed to have every one of the requirements already
            if (requirements.ContainsKey(name))
            {
                // Once the recipe is ready, the patch stops calling this until the recipe name
                // changes and ClearRequirements resets the flag.
                IsRecipeReady = true;
                return;
            }

            RequirementInformation newReq = new RequirementInformation(requiredAmount, name);
            requirements[name] = newReq;
        }

        public int GetCurrentMaxCraftable()
        {
            // 99 is the ceiling, and it is also the result when no requirements are recorded. With
            // wood at 10 available and 2 each (giving 5) and stone at 3 available and 1 each
            // (giving 3), the result is 3.
            int maxAmount = 99;

            //get the lower amount between requirements
            foreach(var req  in requirements)
            {
                maxAmount = Math.Min(maxAmount, req.Value.GetMaxByCurrentRequirement());
            }

            return maxAmount;
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "SetupRequirement", new Type[] {typeof(Transform), typeof(Piece.Requirement), typeof(Player), 
                                                                        typeof(bool), typeof(int) })]
    public static class SetupRequirement_Patch
    {
        private static void Postfix(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality)
        {
            string name = req.m_resItem.m_itemData.m_shared.m_name;
            // The name is set before recording, so a new recipe's requirements never mix with the
            // previous recipe's.
            CurrentRecipeInformation.instance.name = InventoryGui.instance.m_recipeName.text;

            if (!CurrentRecipeInformation.instance.IsRecipeReady && req.GetAmount(quality) != 0)
                CurrentRecipeInformation.instance?.AddRequirement(name, req.GetAmount(quality));

            UpdateRequirementLabels(elementRoot, req, quality);
        }

        private static void UpdateRequirementLabels(Transform elementRoot, Piece.Requirement req, int quality)
        {
            TextMeshProUGUI amount = elementRoot.transform.Find("res_amount").GetComponent<TextMeshProUGUI>();

            int available = Helper.GetAvailableItems(req.m_resItem.m_itemData.m_shared.m_name);

            // Shows the total for the whole batch: needing 4 per craft with an amount of 3 and 10
            // available reads 12/10.
            int required = req.GetAmount(quality) * MultiCraft_Logic.instance.CurrentCraftAmount;

            amount.text = string.Format("{0}/{1}", required, available);
        }
    }
}
