using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiCraft
{
    public class JobTests
    {
        static InventoryGui NewInventoryGui()
        {
            GameObject gui = new GameObject("InventoryGui");
            gui.transform.parent = new GameObject("IngameGui").transform;
            return gui.AddComponent<InventoryGui>();
        }

        [Fact]
        public void LoadReadsConfigAndPatchesUnloadUnpatches()
        {
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/lanvemex.valheim.multicraft.cfg", "[MultiCraft]\nCapMaximumCrafts = true\n");
            MultiCraftPlugin plugin = new GameObject("BepInEx_Manager").AddComponent<MultiCraftPlugin>();
            Assert.True(MultiCraftPlugin.CapMaximumCrafts.Value);

            InventoryGui gui = NewInventoryGui();
            gui.Show(null);
            Assert.NotNull(gui.m_craftButton.transform.parent.Find("plus"));

            Object.Destroy(plugin.gameObject);
            gui = NewInventoryGui();
            gui.Show(null);
            Assert.Null(gui.m_craftButton.transform.parent.Find("plus"));
        }
    }
}
