// Stand-in for HarmonyX's two members that Lib.Harmony lacks, handing on to Lib.Harmony.
using System;
using System.Reflection;

namespace HarmonyLib
{
    public static class HarmonyX
    {
        extension(Harmony)
        {
            public static Harmony CreateAndPatchAll(Assembly assembly)
            {
                Harmony harmony = new Harmony(Guid.NewGuid().ToString());
                harmony.PatchAll(assembly);
                return harmony;
            }
        }

        extension(Harmony harmony)
        {
            public void UnpatchSelf() => harmony.UnpatchAll(harmony.Id);
        }
    }
}
