using Oc.Item.UI;
using Oc.Statistical;
using UnityEngine;
using UnlimitedStatusExtention;
using Xunit;

// One class, so that no two tests touch the game's singletons at once. The plug-in is loaded once
// per process, as BepInEx does, since Harmony patches stack when applied twice.
public class ConfigTests
{
    private static readonly GameObject plugin = new GameObject();
    private static readonly Config config;

    /// <summary>
    /// AddComponent creates Config and calls its Awake, if it has one, before any test in this
    /// class runs.
    /// </summary>
    static ConfigTests() => config = plugin.AddComponent<Config>();

    private readonly OcUI_StatusUpHandler handler;

    // Builds the game's status-up menu, as the example does, and opens it.
    public ConfigTests()
    {
        GameObject game = new GameObject();
        // Each new component's constructor sets the static Inst, so the singletons now point at
        // this test's objects, not at an earlier test's.
        game.AddComponent<OcItemUI_InventoryMng>();
        game.AddComponent<StatisticalDataManager>();
        handler = game.AddComponent<OcUI_StatusUpHandler>();
        // Awake left the menu inactive, so this sends OnEnable, and the UI refreshes from the new
        // status.
        handler.MenuWindow.SetActive(true);
    }

    private void Upgrade(int slates, params int[] stats)
    {
        // 2402 is the Id of the handler's statusUpItem, so these are the slates that upgrades
        // spend.
        OcItemUI_InventoryMng.Inst.TryTakeItem(2402, 0, slates, OcItemUI_InventoryMng.ItemTakeTrigger.Upgrade);
        foreach (int stat in stats) handler.TryAddExtendStatus(stat);
        handler.StatusUpUI.RefreshUI();
    }

    private string[] Labels()
    {
        OcUI_StatusUpUI ui = handler.StatusUpUI;
        return new[] { ui.totalExtendText.text, ui.maxExtendText.text, ui.currencyCountText.text };
    }

    private static void RunFrame()
    {
        plugin.SendMessage("Update");
        plugin.SendMessage("OnGUI");
    }

    [Fact]
    public void LoadPatchesTheGameAndBindsTheConfig()
    {
        // Cap + 1 zeros ask for 21 upgrades of stat 0, one more than the stub's own cap allows,
        // with slates to spare.
        Upgrade(1000, new int[OcUI_StatusUpHandler.Cap + 1]);

        Assert.Equal(OcUI_StatusUpHandler.Cap + 1, handler.statusCtrl.calcExtendMaxStatusSum());
        // Bind keeps an entry already bound under that section and key, so the default true here
        // applies only if nothing was bound before.
        Assert.False(config.Config.Bind("Functions", "StatusReset", true, null).Value);
    }

    [Fact]
    public void ResetWindowIsShownOnlyWithTheMenuOpen()
    {
        StringWriter drawn = new StringWriter();
        Console.SetOut(drawn);
        // The cursor starts locked and hidden, so the asserts below show that the frame freed it
        // and showed it.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        RunFrame();
        Assert.True(Config.WINDOW_SHOW);
        Assert.Contains("window \"Anubis Status Extention Reset\"", drawn.ToString());
        Assert.Contains("button \"Status Reset\" size 185x25", drawn.ToString());
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        handler.MenuWindow.SetActive(false);
        RunFrame();
        Assert.False(Config.WINDOW_SHOW);
    }

    [Fact]
    public void UpgradesPastTheCapAtAPriceThatStepsEveryTen()
    {
        // SROptions.Current is static and outlives each test, so only the difference from this
        // count is checked.
        int fullRecovers = SROptions.Current.fullRecoverCount;
        // 10 upgrades at 2, 10 at 4 and one at 6 cost 66; the 22nd, at 6, finds only 5 slates.
        Upgrade(71, Enumerable.Range(0, 22).Select(i => i % 4).ToArray());

        Assert.Equal(21, handler.statusCtrl.calcExtendMaxStatusSum());
        Assert.Equal(5, handler.StatusUpItemCount);
        Assert.Equal(new ushort[] { 6, 5, 5, 5 }, handler.statusCtrl._ExtendMaxCount);
        // 100 + 10 × 6 for the six upgrades of stat 0.
        Assert.Equal(160, handler.statusCtrl.maxStatus[0]);
        Assert.Equal(new[] { 6, 5, 5, 5 }, StatisticalDataManager.Inst.expandStatus);
        Assert.Equal(fullRecovers + 21, SROptions.Current.fullRecoverCount);
    }

    [Fact]
    public void MenuLabelsShowTheSumInfinityAndTheSharedPrice()
    {
        // Four slates buy one upgrade of stat 2 at 2, leaving 2.
        Upgrade(4, 2);
        Assert.Equal(new[] { "1", "∞", "2" }, Labels());
        Assert.Equal(new[] { (0, 2, true), (0, 2, true), (1, 2, true), (0, 2, true) }, handler.StatusUpUI.buttonList.Select(button => (button.value, button.price, button.enabled)));

        // With no new slates, a second upgrade of stat 2 spends the last 2, so every button turns
        // off.
        Upgrade(0, 2);
        Assert.Equal("0", handler.StatusUpUI.currencyCountText.text);
        Assert.All(handler.StatusUpUI.buttonList, button => Assert.False(button.enabled));
    }

    [Fact]
    public void StatusResetRefundsEverySlateAndZeroesTheUpgrades()
    {
        // Ten upgrades at 2 and five at 4 spend all 40 slates.
        Upgrade(40, Enumerable.Range(0, 15).Select(i => i % 4).ToArray());
        Assert.Equal(0, handler.StatusUpItemCount);

        GUILayout.clickedLabel = "Status Reset";
        RunFrame();

        Assert.Equal(40, handler.StatusUpItemCount);
        Assert.Equal(new ushort[4], handler.statusCtrl._ExtendMaxCount);
        Assert.Equal(new[] { 100, 100, 100, 100 }, handler.statusCtrl.maxStatus);
        Assert.Equal(new[] { "0", "∞", "40" }, Labels());
    }
}
