/*
 * A BepInEx plugin that removes the cap on extended-status upgrades and adds a reset button drawn
 * while the game's status-up menu is open. Update polls that menu each frame and sets the shared
 * static WINDOW_SHOW flag, which OnGUI reads to decide whether to draw the window. The button
 * calls ResetStatusExtension, which reaches private game fields through Harmony Traverse. It gives
 * back the items the upgrades cost, zeroes the upgrade counts and refreshes the UI through the
 * OcUI_StatusUpUI that the OnEnable postfix stores. Harmony prefixes that return false skip the
 * game's RefreshUI and TryAddExtendStatus, and their postfixes replace them with an uncapped
 * version that charges 2*(sum/10)+2 items per upgrade.
 */
using BepInEx;
using System;
using BepInEx.Configuration;
using Oc.Item;
using UnityEngine;
using Oc.Item.UI;
using HarmonyLib;
using Oc;

namespace UnlimitedStatusExtention
{
    [BepInPlugin("teldador.plugin.Craftpia.UnlimitedStatusExtention", "Unlimited_Status_Extention", "1.1")]
    [BepInProcess("Craftopia.exe")]
    public class Config : BaseUnityPlugin
    {
        private ConfigEntry<bool> StatusReset;
        private const float GROUP_MARGIN_WIDTH = 25f;
        private const float GROUP_MARGIN_HEIGHT = 25f;
        private const string WINDOW_TITLE = "Anubis Status Extention Reset";
        public static bool WINDOW_SHOW = false;
        /// <summary>
        /// The scaling uses integer arithmetic before the result becomes a float, so fractions are
        /// dropped: a width of 1366 gives 210*1366/1920 = 149. Static initializers run once, so a
        /// later resolution change is not picked up.
        /// </summary>
        private static float WINDOW_WIDTH = 210 * Screen.width / 1920;
        private static float WINDOW_HEIGHT = 50 * Screen.height / 1080;

        //GUI Window
        private Rect windowIgtRect = new Rect(
            (Screen.width - WINDOW_WIDTH) * 0.38f * Screen.width / 1920,
            (Screen.height - WINDOW_HEIGHT) * 0.33f * Screen.height / 1080,
            WINDOW_WIDTH,
            WINDOW_HEIGHT
           );

        //GUI layout
        private Texture2D WindowBackground;
        private GUIStyle BACKGROUND_STYLE;
        /// <summary>
        /// Stays null until the status-up UI has been enabled at least once, because only the
        /// OnEnable postfix below assigns it.
        /// </summary>
        public static OcUI_StatusUpUI _instance;
        public static bool needRefresh = false;

        private void InitConfig()
        {
            //Config.Bind(section, key, default value, description)
            StatusReset = Config.Bind("Functions", "StatusReset", false, new ConfigDescription("ResetStatusExtention."));
        }

        private void Awake()
        {
            try
            {
                // PatchAll applies every [HarmonyPatch] class in this assembly. If it throws, the
                // remaining setup in this block is skipped and only a warning is logged.
                new Harmony(Info.Metadata.GUID).PatchAll();
                InitConfig();
                WindowBackground = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                WindowBackground.SetPixel(0, 0, new Color(0.5f, 0.5f, 0.5f, 1.0f));
                WindowBackground.Apply();

                BACKGROUND_STYLE = new GUIStyle
                {
                    normal = new GUIStyleState { background = WindowBackground }
                };
            }
            catch (Exception ex)
            {
                Logger.LogWarning("Init Error.\n" + ex.Message);
            }
        }

        private void Update()
        {
            //Check Window activation
            try
            {
                // Inst is checked for null before MenuWindow is dereferenced, so the window is
                // hidden whenever the handler does not exist.
                if (SingletonMonoBehaviour<OcUI_StatusUpHandler>.Inst != null &&
                    SingletonMonoBehaviour<OcUI_StatusUpHandler>.Inst.MenuWindow.activeSelf)
                {
                    WINDOW_SHOW = true;
                }
                else WINDOW_SHOW = false;
            }
            catch (Exception ex)
            {
                Logger.LogError("GUI Update Error:\n" + ex.Message);
            }
        }

        private void OnGUI()
        {
            try
            {
                if (WINDOW_SHOW)
                {
                    // The cursor is unlocked on every frame the window shows, so the button can be
                    // clicked while the menu is open.
                    Cursor.lockState = CursorLockMode.None;
                    Cursor.visible = true;
                    // Storing the returned rect keeps the window's position from one frame to the
                    // next.
                    windowIgtRect = GUI.Window(0, windowIgtRect, WindowIGT, WINDOW_TITLE); //Window Loading
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("GUI Error:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Setting Window's layout
        /// </summary>
        /// <param name="windowID"></param>
        private void WindowIGT(int windowID)
        {
            // The button fills the window minus the margins: at 1920x1080 it is 185 wide and 25
            // high.
            float GroupWidth = WINDOW_WIDTH - GROUP_MARGIN_WIDTH;
            float GroupHeight = WINDOW_HEIGHT - GROUP_MARGIN_HEIGHT;

            GUILayout.BeginVertical();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Status Reset", GUILayout.Width(GroupWidth), GUILayout.Height(GroupHeight)))
            {
                ResetStatusExtension();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
        }

        /// <summary>
        /// The upgrade sum must be read before _ExtendMaxCount is zeroed, otherwise the refund
        /// would be computed from 0 and return nothing.
        /// </summary>
        private void ResetStatusExtension()
        {
            // Get status ctrl class
            OcUI_StatusUpHandler handler = SingletonMonoBehaviour<OcUI_StatusUpHandler>.Inst;
            // The path handler.StatusUpUI.statusCtrl goes through private fields, so it depends on
            // those field names existing at runtime.
            Traverse handlerTraverse = Traverse.Create(handler);
            Traverse StatusUpTraverse = handlerTraverse.Field("StatusUpUI");
            Traverse statusCtrlTraverse = StatusUpTraverse.Field("statusCtrl");

            //Calculate upgraded count
            int currentExtendSum = statusCtrlTraverse.Method("calcExtendMaxStatusSum").GetValue<int>();

            //Calculate used slate to give to user, and give it
            SingletonMonoBehaviour<OcItemUI_InventoryMng>.Inst.TryTakeItem(2402, 0, CalcUsedSlates(currentExtendSum), OcItemUI_InventoryMng.ItemTakeTrigger.Upgrade);

            //Reset Status Upgraded Count.
            statusCtrlTraverse.Field("_ExtendMaxCount").SetValue(new ushort[4] { 0, 0, 0, 0 });

            //Recalculate Status with upgraded count value.
            statusCtrlTraverse.Method("recalc_Max_HpMpStSp").GetValue();

            //Refresh UI.
            Traverse.Create(_instance).Method("RefreshUI").GetValue();
        }

        /// <summary>
        /// Calculate Slates(Item) count from upgraded count
        /// </summary>
        /// <param name="extendSum"></param>
        /// <returns></returns>
        private int CalcUsedSlates(int extendSum)
        {
            // Upgrade number i costs 2*(i/10)+2, the same formula the patches below charge. For
            // extendSum 12: ten upgrades at 2 plus two at 4 gives 28.
            int usedSlates = 0;
            for (int i = 0; i < extendSum; i++)
            {
                usedSlates = usedSlates + 2 * (i / 10) + 2;
            }
            return usedSlates;
        }
    }

    [HarmonyPatch(typeof(OcUI_StatusUpUI), "OnEnable")]
    class Status_Config
    {
        /// <summary>
        /// Captures the live UI instance each time it is enabled, so ResetStatusExtension can call
        /// its RefreshUI later.
        /// </summary>
        static void Postfix(OcUI_StatusUpUI __instance) //Save OcUI_StatusUpUI when Upgrade Ui is activating
        {
            Config._instance = __instance;
        }
    }

    [HarmonyPatch(typeof(OcUI_StatusUpUI), "RefreshUI")]
    class RefreshUI_MyPatch
    {
        /// <summary>
        /// Returning false skips the game's own RefreshUI, but Harmony still runs the Postfix,
        /// which does the work instead.
        /// </summary>
        static bool Prefix()
        {
            return false;
        }
        //Refresh UI to show all value right.
        static void Postfix(OcUI_StatusUpUI __instance, OcPlStatusCtrl ___statusCtrl, ref TMPro.TextMeshProUGUI ___totalExtendText, ref TMPro.TextMeshProUGUI ___maxExtendText, ref TMPro.TextMeshProUGUI ___currencyCountText, ref OcUI_StatusUpButton[] ___buttonList)
        {
            int current_status_sum = ___statusCtrl.calcExtendMaxStatusSum();
            int owned_item_count = SingletonMonoBehaviour<OcUI_StatusUpHandler>.Inst.StatusUpItemCount;
            // This is the cost of the next upgrade, taken from the current total. A sum of 25
            // gives 2*2+2 = 6.
            int required_item_count = 2 * (current_status_sum / 10) + 2;

            ___totalExtendText.text = current_status_sum.ToString();
            ___maxExtendText.text = "∞";
            ___currencyCountText.text = owned_item_count.ToString();

            // Every button gets the same cost and enabled flag. Index i is cast to
            // ExtenStatusType, so button order must match the enum order.
            for (int i = 0; i < ___buttonList.Length; i++)
            {
                bool enabled = owned_item_count >= required_item_count;
                ___buttonList[i].RefreshButton(___statusCtrl.getExtendStatus((OcPlStatusCtrl.ExtenStatusType)i), required_item_count, enabled);
            }
        }
    }

    [HarmonyPatch(typeof(OcUI_StatusUpHandler), "TryAddExtendStatus")]
    class StatusUpHandler_MyPatch
    {
        /// <summary>
        /// Skipping the original removes the game's own cap check and its cost, and leaves the
        /// Postfix to apply the upgrade.
        /// </summary>
        static bool Prefix()
        {
            return false;
        }
        //Add infinite status upgrade function
        static void Postfix(int statusId, OcPlStatusCtrl ___statusCtrl, ItemData ___statusUpItem)
        {
            int current_status_sum = ___statusCtrl.calcExtendMaxStatusSum();
            int required_item_count = 2 * (current_status_sum / 10) + 2;

            // The status is added only when TryCostItem's result equals the required count.
            // Otherwise nothing changes, and the player is not recovered.
            if (SingletonMonoBehaviour<OcItemUI_InventoryMng>.Inst.TryCostItem(___statusUpItem, required_item_count) == required_item_count)
            {
                ___statusCtrl.addExtendStatus((OcPlStatusCtrl.ExtenStatusType)statusId);
                SROptions.Current.Pl_FullRecover();
                SingletonMonoBehaviour<Oc.Statistical.StatisticalDataManager>.Inst.AddExpandStatus((OcPlStatusCtrl.ExtenStatusType)statusId, 1);
            }
        }
    }
}
