// The start: this program does the part of the game and of BepInEx, on the stand-ins in stubs/.
// It builds the status-up menu with SLATES slates, loads the plug-in, upgrades each STAT (0 to 3)
// as the menu's button does, then clicks "Status Reset" in the plug-in's window.
// Usage: dotnet run --project example -- SLATES STAT...
using Oc.Item.UI;
using UnityEngine;
using UnlimitedStatusExtention;

GameObject game = new GameObject();
game.AddComponent<OcItemUI_InventoryMng>().TryTakeItem(2402, 0, int.Parse(args[0]), OcItemUI_InventoryMng.ItemTakeTrigger.Upgrade);
game.AddComponent<Oc.Statistical.StatisticalDataManager>();
OcUI_StatusUpHandler handler = game.AddComponent<OcUI_StatusUpHandler>();

GameObject plugin = new GameObject();
plugin.AddComponent<Config>();

handler.MenuWindow.SetActive(true);
foreach (string stat in args.Skip(1))
{
    handler.TryAddExtendStatus(int.Parse(stat));
    handler.StatusUpUI.RefreshUI();
    PrintMenu();
}

RunFrame();
GUILayout.clickedLabel = "Status Reset";
RunFrame();
PrintMenu();

handler.MenuWindow.SetActive(false);
RunFrame();
Console.WriteLine($"window shown: {Config.WINDOW_SHOW}");

void RunFrame()
{
    plugin.SendMessage("Update");
    plugin.SendMessage("OnGUI");
}

void PrintMenu()
{
    OcUI_StatusUpUI ui = handler.StatusUpUI;
    string buttons = string.Join(" ", ui.buttonList.Select(button => $"{button.value}/{button.price}/{(button.enabled ? "on" : "off")}"));
    Console.WriteLine($"sum {ui.totalExtendText.text} of {ui.maxExtendText.text}, slates {ui.currencyCountText.text}; buttons {buttons}; max {string.Join(" ", handler.statusCtrl.maxStatus)}");
}
