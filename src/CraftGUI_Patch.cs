/*
 * Hooks the inventory window's show and hide. Showing it builds the extra controls and starts the
 * repeat-craft logic, and hiding it resets the amount to 1. Update forwards the per-frame tick
 * only while the logic has started and the window is visible.
 */
using HarmonyLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraft
{
    [HarmonyPatch(typeof(InventoryGui), "Show")]
    public static class CraftGUI_Patch
    {
        private static void Postfix(Container container)
        {
            MultiCraft_UI.instance?.Start();
            MultiCraft_Logic.instance?.Start();
        }

        public static void Update()
        {
            if (MultiCraft_Logic.Started && InventoryGui.IsVisible())
                MultiCraft_Logic.instance.Update();
        }
    }

    [HarmonyPatch(typeof(InventoryGui), "Hide")]
    public static class CraftGUI_Hide_Patch
    {
        private static void Postfix()
        {
            if (MultiCraft_Logic.Started)
                MultiCraft_Logic.instance.ResetMultiCrafting();
        }
    }
}
