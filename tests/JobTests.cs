/*
 * Each test writes both plug-ins' config files, builds a new Host, plays text commands and checks
 * the panel line Run prints. Config files, the stub engine's live objects and static fields like
 * MultiCraftPlugin.CapMaximumCrafts are shared between hosts, so the attribute below runs tests
 * one at a time.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiCraft
{
    // Each job as the player meets it: the host of the example loads the plug-in, the commands press its buttons.
    public class JobTests
    {
        /// <summary>
        /// Turns the cap on. An empty config leaves the key for Bind to append with its default,
        /// which is off.
        /// </summary>
        const string Capped = "[MultiCraft]\nCapMaximumCrafts = true\n";

        /// <summary>
        /// Both files are rewritten on each start, so a value appended by an earlier host is not
        /// read back.
        /// </summary>
        static Host Start(bool craftFromContainers = false, string multiCraftConfig = "", string craftFromContainersConfig = "")
        {
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/lanvemex.valheim.multicraft.cfg", multiCraftConfig);
            File.WriteAllText("BepInEx/config/aedenthorn.CraftFromContainers.cfg", craftFromContainersConfig);
            return new Host(craftFromContainers);
        }

        // Runs the commands in order; the panel after the last.
        static string Play(Host host, params string[] commands) => commands.Aggregate("", (panel, command) => host.Run(command));

        [Fact]
        public void LoadingBindsTheConfigAndPatchesDestroyingUnpatches()
        {
            using (Host host = Start(multiCraftConfig: Capped))
            {
                Assert.True(MultiCraftPlugin.CapMaximumCrafts.Value);
                Assert.StartsWith("amount 1 | + on - on", host.Run("show"));
            }
            using (Host host = Start())
            {
                Assert.False(MultiCraftPlugin.CapMaximumCrafts.Value);
                // Destroying the plug-in runs its OnDestroy at once. The panel then has no amount
                // text, plus or minus.
                Object.Destroy(Object.FindObjectsOfType<MultiCraftPlugin>()[0]);
                Assert.StartsWith("amount none | + off - off", host.Run("show"));
            }
        }

        [Fact]
        public void NearbyContainersCountWhileCraftFromContainersIsLoadedAndEnabled()
        {
            // The player holds 4 Bow, and only the chest 5 away is within range 10. With the mod
            // on, 4 + 10 = 14 Bow make 3 Arrows at 4 each, labelled 12/14; otherwise 4 Bow allow
            // 1.
            foreach ((bool loaded, string config, string expected) in new[] {
                (true, "", "amount 3 | + on - on | craft on | Bow 12/14"),
                (true, "[General]\nEnabled = false\n", "amount 1 | + on - on | craft on | Bow 4/4"),
                (false, "", "amount 1 | + on - on | craft on | Bow 4/4") })
            {
                using Host host = Start(loaded, Capped, config);
                Assert.StartsWith(expected, Play(host, "give Bow 4", "chest Bow 10 5", "chest Bow 100 50", "show", "recipe Arrow Bow 4", "plus ctrl"));
            }
        }

        [Fact]
        public void ShowingAgainAddsNothingTwice()
        {
            using Host host = Start();
            Play(host, "show", "hide", "show");
            GameObject panel = host.gui.m_craftButton.transform.parent.gameObject;
            Assert.Equal("minus plus Craft Cancel TabCraft TabUpgrade", string.Join(" ", panel.GetComponentsInChildren<Button>().Select(b => b.name)));
            Assert.Single(panel.GetComponentsInChildren<TextMeshProUGUI>(), t => t.name == "amountText");
            Assert.StartsWith("amount 2", host.Run("plus"));
        }

        [Fact]
        public void PlusAndMinusStepTheAmountNeverBelowOne()
        {
            using Host host = Start();
            host.Run("show");
            // Steps are 1, 10 with shift and 99 with ctrl, floored at 1: 12 + 99 = 111, and 100 −
            // 99 = 1.
            foreach ((string command, int amount) in new[] { ("plus", 2), ("plus shift", 12), ("plus ctrl", 111), ("minus", 110),
                ("minus shift", 100), ("minus ctrl", 1), ("minus", 1), ("plus", 2), ("minus shift", 1) })
                Assert.StartsWith($"amount {amount} |", host.Run(command));
        }

        [Fact]
        public void CapStopsPlusAtTheLeastThatTheRequirementsAllow()
        {
            using Host host = Start(multiCraftConfig: Capped);
            // Wood 20/4 = 5, Stone 6/2 = 3 and Iron 10/1 = 10, and the zero Resin sets no limit,
            // so the cap is 3. With only Resin, ctrl stops at 99.
            Assert.StartsWith("amount 3 |", Play(host, "give Wood 20", "give Stone 6", "give Iron 10", "show", "recipe Sword Wood 4 Stone 2 Resin 0 Iron 1", "plus ctrl"));
            Assert.StartsWith("amount 99 |", Play(host, "recipe Torch Resin 0", "plus ctrl"));
            // Upgrading to quality 2 takes no Stone.
            host.Run("hide");
            host.Run("recipe Shield Wood 2 Stone 1");
            // The upgrade tab shows quality 2: Wood (2−1)×1 = 1 and Stone 0. In the craft tab,
            // Wood 20/2 and Stone 6/1 allow a second.
            host.gui.m_selectedRecipe.m_resources[1].m_amountPerLevel = 0;
            Assert.StartsWith("amount 2 |", Play(host, "tab upgrade", "show", "tab craft", "plus"));
        }

        [Fact]
        public void LabelsFollowTheAmountAndAnotherRecipeResetsIt()
        {
            using Host host = Start();
            // Labels read needed over held: 2 Clubs need 8 of 20 Wood and 4 Stone, with none held,
            // so craft is off.
            Assert.Contains("amount 2 | + on - on | craft off | Wood 8/20 Stone 4/0 |", Play(host, "give Wood 20", "show", "recipe Club Wood 4 Stone 2", "plus"));
            Assert.Contains("amount 1 | + on - on | craft on | Wood 2/20 |", host.Run("recipe Axe Wood 2"));
        }

        [Fact]
        public void CraftCraftsTheAmountInARowUntilRequirementsRunOutOrCancel()
        {
            using Host host = Start();
            // A craft takes three frames. After seven, one Club is made from amount 3, 2 remain
            // and plus and minus stay off; fourteen more frames finish them.
            Assert.Equal("amount 2 | + off - off | craft on | Wood 8/8 Stone 4/4 | inventory Club 1 Stone 4 Wood 8",
                Play(host, "give Wood 12", "give Stone 6", "show", "recipe Club Wood 4 Stone 2", "plus", "plus", "craft", "wait 6"));
            Assert.Equal("amount 1 | + on - on | craft off | Wood 4/0 Stone 2/0 | inventory Club 3 Stone 0 Wood 0", host.Run("wait 14"));
            // 1 + 99 = 100 is uncapped, but 8 Wood and 4 Stone make only 2, leaving 98 when
            // crafting stops.
            Assert.Equal("amount 98 | + on - on | craft off | Wood 392/0 Stone 196/0 | inventory Club 5 Stone 0 Wood 0",
                Play(host, "give Wood 8", "give Stone 4", "plus ctrl", "craft", "wait 30"));
            Assert.Equal("amount 2 | + on - on | craft on | Wood 8/4 Stone 4/2 | inventory Club 5 Stone 2 Wood 4",
                Play(host, "give Wood 4", "give Stone 2", "minus ctrl", "plus", "craft", "cancel", "wait 20"));
        }

        [Fact]
        public void HidingAndTabsResetTheAmountAndTheUpgradeTabBlocksIt()
        {
            using Host host = Start();
            // The upgrade tab drops the amount to 1 and switches plus and minus off.
            Assert.StartsWith("amount 1 | + off - off", Play(host, "show", "plus", "tab upgrade"));
            Assert.StartsWith("amount 2 | + on - on", Play(host, "tab craft", "plus"));
            Assert.StartsWith("amount 1 |", host.Run("hide"));
        }
    }
}
