// The start: plays MultiCraft's host and no more. It builds the game's scene with the stand-ins, loads the plug-ins
// as BepInEx does, shows the main menu, then takes the player's commands from standard input, one a line; after each
// it runs one frame and prints the crafting panel as the player sees it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MultiCraft
{
    /// <summary>
    /// Keeps every object made through Build in built, for Frame to message and Dispose to destroy.
    /// Objects that components make for themselves, such as the panel's buttons, get no messages
    /// from Frame.
    /// </summary>
    public class Host : IDisposable
    {
        public readonly InventoryGui gui;
        readonly List<GameObject> built = new List<GameObject>();

        public Host(bool craftFromContainers)
        {
            // AddComponent runs Awake at once, so the panel and the local player exist before
            // either plug-in wakes. Menu gets Start only after both plug-ins have woken.
            GameObject inventoryGui = Build("InventoryGui");
            inventoryGui.transform.parent = Build("IngameGui").transform;
            gui = inventoryGui.AddComponent<InventoryGui>();
            Build("Player").AddComponent<Player>();
            GameObject manager = Build("BepInEx_Manager");
            // Added ahead of MultiCraft, so its config entry is bound before MultiCraft wakes.
            if (craftFromContainers)
                manager.AddComponent<CraftFromContainers.BepInExPlugin>();
            manager.AddComponent<MultiCraftPlugin>();
            Build("Menu").AddComponent<Menu>().gameObject.SendMessage("Start");
        }

        public static void Main(string[] args)
        {
            using Host host = new Host(args.Contains("craftfromcontainers"));
            // Runs until standard input ends; a blank line is an unknown command.
            for (string line; (line = Console.ReadLine()) != null;)
                host.Run(line);
        }

        GameObject Build(string name)
        {
            GameObject gameObject = new GameObject(name);
            built.Add(gameObject);
            return gameObject;
        }

        // Destroys the scene, the plug-ins with it, as when the game quits.
        public void Dispose()
        {
            foreach (GameObject gameObject in built)
                UnityEngine.Object.Destroy(gameObject);
        }

        /// <summary>
        /// Update reaches every recorded object before any LateUpdate.
        /// </summary>
        public void Frame()
        {
            foreach (string message in new[] { "Update", "LateUpdate" })
                foreach (GameObject gameObject in built.ToArray())
                    gameObject.SendMessage(message);
        }

        /// <summary>
        /// Finds a direct child of the craft button's parent by that name. It is null until the
        /// plug-in adds it, so plus and minus then do nothing.
        /// </summary>
        Button Button(string name) => gui.m_craftButton.transform.parent.Find(name)?.GetComponent<Button>();

        static ItemDrop Item(string name) => new ItemDrop { m_itemData = { m_shared = { m_name = name } } };

        // Runs the command and one frame (N with wait), then prints the panel and returns it; null when it is unknown.
        public string Run(string line)
        {
            // A missing word throws IndexOutOfRangeException and a bad number throws
            // FormatException, and both are caught below; "give Wood" is unknown.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int frames = 1;
            try
            {
                switch (words[0])
                {
                    case "give":
                        Player.m_localPlayer.GetInventory().AddItem(words[1], int.Parse(words[2]));
                        break;
                    case "chest":
                        Container chest = Build("Chest").AddComponent<Container>();
                        chest.GetInventory().AddItem(words[1], int.Parse(words[2]));
                        // Only x is set and the player stays at the origin, so x is the chest's
                        // distance from the player.
                        chest.transform.position = new Vector3(int.Parse(words[3]), 0, 0);
                        break;
                    case "recipe":
                        // Words after the item pair into name and amount: "recipe Club Wood 4
                        // Stone 2" needs 4 Wood and 2 Stone. A leftover word has no amount and
                        // makes the command unknown.
                        gui.m_selectedRecipe = new Recipe
                        {
                            m_item = Item(words[1]),
                            m_resources = words.Skip(2).Chunk(2).Select(r => new Piece.Requirement { m_resItem = Item(r[0]), m_amount = int.Parse(r[1]) }).ToArray()
                        };
                        break;
                    case "show":
                        gui.Show(null);
                        break;
                    case "hide":
                        gui.Hide();
                        break;
                    // A second word other than shift or ctrl falls to default. The key is held
                    // only for this press and is released before the frame runs.
                    case "plus" or "minus" when words.Length == 1 || words[1] is "shift" or "ctrl":
                        if (words.Length > 1)
                            Input.held.Add(words[1] == "shift" ? KeyCode.LeftShift : KeyCode.LeftControl);
                        Button(words[0])?.Press();
                        Input.held.Clear();
                        break;
                    case "craft":
                        gui.m_craftButton.Press();
                        break;
                    case "cancel":
                        gui.m_craftCancelButton.Press();
                        break;
                    case "tab" when words[1] == "craft":
                        gui.m_tabCraft.Press();
                        break;
                    case "tab" when words[1] == "upgrade":
                        gui.m_tabUpgrade.Press();
                        break;
                    case "wait":
                        // 0 or less runs no frame and just prints the panel.
                        frames = int.Parse(words[1]);
                        break;
                    default:
                        throw new FormatException();
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("unknown command: " + line);
                return null;
            }
            for (int i = 0; i < frames; i++)
                Frame();
            string panel = Panel();
            Console.WriteLine(panel);
            return panel;
        }

        static string OnOff(bool on) => on ? "on" : "off";

        public string Panel()
        {
            Transform amount = gui.m_craftButton.transform.parent.Find("amountText");
            Piece.Requirement[] requirements = gui.m_selectedRecipe?.m_resources ?? new Piece.Requirement[0];
            // Each requirement takes the res_amount text of the row at its index, such as "Wood
            // 8/20". The amount reads none when there is no amountText.
            IEnumerable<string> labels = requirements.Select((r, i) => r.m_resItem.m_itemData.m_shared.m_name + " "
                + gui.m_recipeRequirementList[i].transform.Find("res_amount").GetComponent<TextMeshProUGUI>().text);
            // Plus and minus read off when missing or disabled; the inventory is sorted by name.
            return $"amount {(amount ? amount.GetComponent<TextMeshProUGUI>().text : "none")} | + {OnOff(Button("plus")?.enabled == true)}"
                + $" - {OnOff(Button("minus")?.enabled == true)} | craft {OnOff(gui.m_craftButton.interactable)} | {string.Join(" ", labels)}"
                + $" | inventory {string.Join(" ", Player.m_localPlayer.GetInventory().OrderBy(i => i.Key).Select(i => i.Key + " " + i.Value))}";
        }
    }
}
