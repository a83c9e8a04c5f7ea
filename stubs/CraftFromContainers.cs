// Stand-in for the CraftFromContainers plug-in: its switch in its config file, and the containers near a point.
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;

namespace CraftFromContainers
{
    [BepInPlugin("aedenthorn.CraftFromContainers", "Craft From Containers", "1.0.0")]
    public class BepInExPlugin : BaseUnityPlugin
    {
        public const float range = 10;
        public static ConfigEntry<bool> modEnabled;

        void Awake()
        {
            modEnabled = Config.Bind<bool>("General", "Enabled", true, "Enable this mod");
        }

        public static List<Container> GetNearbyContainers(Vector3 center)
        {
            return Object.FindObjectsOfType<Container>().Where(c => Vector3.Distance(c.transform.position, center) <= range).ToList();
        }
    }
}
