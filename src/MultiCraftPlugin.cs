/*
 * Entry point that loads the config, applies every Harmony patch in this assembly and drives the
 * repeat-craft loop from Unity's frame updates. The main menu patch re-runs the
 * CraftFromContainers check each time the menu starts.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MultiCraft
{
    [HarmonyPatch(typeof(Menu), "Start", new Type[] { })]
    public static class MainMenuShow_Patch
    {
        static void Postfix()
        {
            Helper.CheckAvailabilityForCraftFromContainersPlugin();
        }
    }


    [BepInPlugin(pluginGuid, pluginName, pluginVersion)]
    [BepInProcess("valheim.exe")]
    [BepInDependency("aedenthorn.CraftFromContainers", BepInDependency.DependencyFlags.SoftDependency)]
    public class MultiCraftPlugin : BaseUnityPlugin
    {
        public const string pluginGuid = "lanvemex.valheim.multicraft";
        public const string pluginName = "MultiCraft";
        public const string pluginVersion = "1.3.0";

        public static ConfigEntry<bool> CapMaximumCrafts;

        private Harmony _harmony;

        public static bool CraftFromContainersInstalledAndActive;

        private static List<Container> cachedContainers;

        public void Awake()
        {
            // Stored under section MultiCraft with key CapMaximumCrafts and default off;
            // AddToCraftAmount reads it on every change.
            CapMaximumCrafts = Config.Bind<bool>(pluginName, "CapMaximumCrafts", false,
                                                 "Caps the maximum amount to craft to the maximum possible to craft.");
            Helper.Logger = Logger;
            _harmony = Harmony.CreateAndPatchAll(Assembly.GetExecutingAssembly());
        }        

        void OnDestroy()
        {
            // Removes only the patches this Harmony instance applied.
            _harmony?.UnpatchSelf();
        }

        void Update()
        {
            CraftGUI_Patch.Update();
        }

        void LateUpdate()
        {
            // Drops the cached container list at the end of each frame while the flag is set.
            if (CraftFromContainersInstalledAndActive)
                if (cachedContainers != null)
                {
                    cachedContainers.Clear();
                    cachedContainers = null;
                }
        }
    }
}
