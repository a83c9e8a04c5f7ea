// Stand-in for Valheim: the local player, inventories as item name to count, containers, the main menu, and the
// inventory's crafting panel with the game's own listeners and recipe update. Harmony finds Show, Hide,
// SetupRequirement and Menu.Start by name, so they are not inlined.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemDrop
{
    public ItemData m_itemData = new ItemData();

    public class ItemData
    {
        public SharedData m_shared = new SharedData();

        public class SharedData
        {
            public string m_name;
        }
    }
}

public class Piece
{
    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public int m_amountPerLevel = 1;

        // What crafting (quality 1) or upgrading to a quality takes.
        public int GetAmount(int qualityLevel) => qualityLevel <= 1 ? m_amount : (qualityLevel - 1) * m_amountPerLevel;
    }
}

public class Recipe
{
    public ItemDrop m_item;
    public Piece.Requirement[] m_resources;
}

/// <summary>
/// Items here are only a count per name. Valheim's inventory holds item stacks in a grid of slots,
/// so this stub has no width, height or stack limit.
/// </summary>
public class Inventory : Dictionary<string, int>
{
    public int CountItems(string name) => this.GetValueOrDefault(name);

    public void AddItem(string name, int stack) => this[name] = CountItems(name) + stack;
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    readonly Inventory m_inventory = new Inventory();

    void Awake() => m_localPlayer = this;

    public Inventory GetInventory() => m_inventory;
}

public class Container : MonoBehaviour
{
    readonly Inventory m_inventory = new Inventory();

    public Inventory GetInventory() => m_inventory;
}

public class Menu : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Start()
    {
    }
}

public class GuiBar : MonoBehaviour
{
}

public class InventoryGui : MonoBehaviour
{
    /// <summary>
    /// Crafting here takes this many Update calls; Valheim times it in seconds with a float timer.
    /// </summary>
    public const int craftFrames = 3;
    public static InventoryGui instance;

    public Button m_craftButton;
    public Button m_craftCancelButton;
    public Button m_tabCraft;
    public Button m_tabUpgrade;
    public GuiBar m_craftProgressBar;
    public TextMeshProUGUI m_recipeName;
    public GameObject[] m_recipeRequirementList = new GameObject[4];
    public Recipe m_selectedRecipe;
    bool m_visible;
    int m_craftTimer;

    void Awake()
    {
        instance = this;
        Transform crafting = Child(transform, "Crafting").transform;
        m_craftButton = Child(crafting, "Craft").AddComponent<Button>();
        Child(m_craftButton.transform, "Text").AddComponent<TextMeshProUGUI>().text = "Craft";
        m_craftCancelButton = Child(crafting, "Cancel").AddComponent<Button>();
        m_tabCraft = Child(crafting, "TabCraft").AddComponent<Button>();
        m_tabUpgrade = Child(crafting, "TabUpgrade").AddComponent<Button>();
        m_craftProgressBar = Child(crafting, "ProgressBar").AddComponent<GuiBar>();
        m_craftProgressBar.gameObject.SetActive(false);
        m_recipeName = Child(crafting, "RecipeName").AddComponent<TextMeshProUGUI>();
        for (int i = 0; i < m_recipeRequirementList.Length; i++)
        {
            m_recipeRequirementList[i] = Child(crafting, "res" + i);
            Child(m_recipeRequirementList[i].transform, "res_amount").AddComponent<TextMeshProUGUI>();
        }
        m_craftButton.onClick.AddListener(OnCraftPressed);
        m_craftCancelButton.onClick.AddListener(() => m_craftProgressBar.gameObject.SetActive(false));
        m_tabCraft.onClick.AddListener(() => SetCraftTab(true));
        m_tabUpgrade.onClick.AddListener(() => SetCraftTab(false));
        SetCraftTab(true);
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(Container container) => m_visible = true;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide() => m_visible = false;

    public static bool IsVisible() => instance && instance.m_visible;

    // The selected tab's button is the one that can't be pressed.
    void SetCraftTab(bool craft)
    {
        m_tabCraft.interactable = !craft;
        m_tabUpgrade.interactable = craft;
    }

    public bool InCraftTab() => !m_tabCraft.interactable;

    bool HaveRequirements()
    {
        return m_selectedRecipe.m_resources.All(r => Player.m_localPlayer.GetInventory().CountItems(r.m_resItem.m_itemData.m_shared.m_name) >= r.GetAmount(1));
    }

    void OnCraftPressed()
    {
        if (m_selectedRecipe == null || !HaveRequirements())
            return;
        m_craftTimer = craftFrames;
        m_craftProgressBar.gameObject.SetActive(true);
    }

    void Update()
    {
        if (!m_visible || m_selectedRecipe == null)
            return;
        Inventory inventory = Player.m_localPlayer.GetInventory();
        if (m_craftProgressBar.gameObject.activeSelf && --m_craftTimer == 0)
        {
            m_craftProgressBar.gameObject.SetActive(false);
            foreach (Piece.Requirement req in m_selectedRecipe.m_resources)
                inventory.AddItem(req.m_resItem.m_itemData.m_shared.m_name, -req.GetAmount(1));
            inventory.AddItem(m_selectedRecipe.m_item.m_itemData.m_shared.m_name, 1);
        }
        m_recipeName.text = m_selectedRecipe.m_item.m_itemData.m_shared.m_name;
        for (int i = 0; i < m_selectedRecipe.m_resources.Length; i++)
            SetupRequirement(m_recipeRequirementList[i].transform, m_selectedRecipe.m_resources[i], Player.m_localPlayer, true, InCraftTab() ? 1 : 2);
        m_craftButton.interactable = HaveRequirements();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SetupRequirement(Transform elementRoot, Piece.Requirement req, Player player, bool craft, int quality)
    {
        elementRoot.Find("res_amount").GetComponent<TextMeshProUGUI>().text = req.GetAmount(quality).ToString();
    }
}
