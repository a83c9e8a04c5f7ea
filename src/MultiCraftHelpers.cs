/*
 * Detects whether the CraftFromContainers plugin is loaded and enabled, and counts the items the
 * local player can use for crafting. The detection result is cached in CraftFromContainersRunning,
 * and the counting methods read that flag on every call. Item counts therefore include nearby
 * containers only after the check has run and found the plugin enabled.
 */
using BepInEx;
using BepInEx.Logging;
using CraftFromContainers;
using UnityEngine;

namespace MultiCraft
{
    class Helper
    {
        public static bool CraftFromContainersRunning = false;
        static string CraftFromContainersGUID = "aedenthorn.CraftFromContainers";

        public static ManualLogSource Logger;
        public static bool CraftFromContainersInstalledAndActive { get; private set; }

        public static void CheckAvailabilityForCraftFromContainersPlugin()
        {
            // Reset first so that, when the plugin is absent, the flag ends up false instead of
            // keeping an earlier result.
            CraftFromContainersRunning = false;
            foreach (BaseUnityPlugin p in GameObject.Find("BepInEx_Manager").GetComponentsInChildren<BaseUnityPlugin>())
            {
                if (p.Info.Metadata.GUID == CraftFromContainersGUID)
                {
                    CraftFromContainersRunning = IsCraftFromContainersEnabled();
                }
            }
        }

        public static bool IsCraftFromContainersEnabled()
        {
            GameObject bepInExManager = GameObject.Find("BepInEx_Manager");
            Debug.Log("Found bepInExManager: " + bepInExManager);
            foreach (BaseUnityPlugin plugin in bepInExManager.GetComponentsInChildren<BaseUnityPlugin>())
            {                
                if (plugin.Info.Metadata.GUID == CraftFromContainersGUID)
                {
                    // Reads the other plugin's own enable setting, so a plugin that is installed
                    // but disabled gives false.
                    return CraftFromContainers.BepInExPlugin.modEnabled.Value;
                }
            }
            return false;
        }

        public static int GetAvailableItems(string itemName)
        {
            Player player = Player.m_localPlayer;
            if (player == null) return 0;

            int otherItems = 0;
            if (CraftFromContainersRunning)
                otherItems = GetItemsInCloseContainers(itemName);

            // Inventory count plus container count: 3 carried and 5 in nearby containers gives 8.
            return player.GetInventory().CountItems(itemName) + otherItems;
        }

        public static int GetItemsInCloseContainers(string itemName)
        {
            if (CraftFromContainersRunning)
            {
                int count = 0;
                // The containers are whatever the CraftFromContainers plugin reports around the
                // player's current position.
                foreach (Container c in CraftFromContainers.BepInExPlugin.GetNearbyContainers(Player.m_localPlayer.transform.position))
                {
                    count += c.GetInventory().CountItems(itemName);
                }
                return count;
            }
            return Player.m_localPlayer.GetInventory().CountItems(itemName);
        }
    }
}
