// Stand-in for the game's own classes that the plug-in patches and calls: the status-up menu, the
// player's status, the inventory, the statistics and the debug options. The game's TryAddExtendStatus
// and RefreshUI do its capped upgrade in the plainest form: at most Cap upgrades, each for Price slates.
using Oc;
using Oc.Item;
using Oc.Item.UI;
using TMPro;
using UnityEngine;

namespace Oc
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Inst { get; private set; }

        protected SingletonMonoBehaviour() => Inst = this as T;
    }
}

namespace Oc.Item
{
    public class ItemData
    {
        public int Id;
    }
}

namespace Oc.Item.UI
{
    public class OcItemUI_InventoryMng : SingletonMonoBehaviour<OcItemUI_InventoryMng>
    {
        public enum ItemTakeTrigger { Upgrade }

        public readonly Dictionary<int, int> itemCounts = new();

        public void TryTakeItem(int itemId, int option, int count, ItemTakeTrigger trigger)
        {
            itemCounts[itemId] = itemCounts.GetValueOrDefault(itemId) + count;
        }

        public int TryCostItem(ItemData item, int count)
        {
            if (itemCounts.GetValueOrDefault(item.Id) < count) return 0;
            itemCounts[item.Id] -= count;
            return count;
        }
    }
}

namespace Oc.Statistical
{
    public class StatisticalDataManager : SingletonMonoBehaviour<StatisticalDataManager>
    {
        public readonly int[] expandStatus = new int[4];

        public void AddExpandStatus(OcPlStatusCtrl.ExtenStatusType type, int count) => expandStatus[(int)type] += count;
    }
}

public class SROptions
{
    public static SROptions Current = new SROptions();
    public int fullRecoverCount;

    public void Pl_FullRecover() => fullRecoverCount++;
}

public class OcPlStatusCtrl
{
    public enum ExtenStatusType { Hp, Mp, St, Sp }

    public ushort[] _ExtendMaxCount = new ushort[4];
    // The four max stats: 100 each, and 10 more for each upgrade of that stat.
    public readonly int[] maxStatus = new int[4];

    public OcPlStatusCtrl() => recalc_Max_HpMpStSp();

    public int calcExtendMaxStatusSum() => _ExtendMaxCount.Sum(count => count);

    public int getExtendStatus(ExtenStatusType type) => _ExtendMaxCount[(int)type];

    public void addExtendStatus(ExtenStatusType type)
    {
        _ExtendMaxCount[(int)type]++;
        recalc_Max_HpMpStSp();
    }

    public void recalc_Max_HpMpStSp()
    {
        for (int i = 0; i < maxStatus.Length; i++) maxStatus[i] = 100 + 10 * _ExtendMaxCount[i];
    }
}

public class OcUI_StatusUpButton
{
    public int value, price;
    public bool enabled;

    public void RefreshButton(int value, int price, bool enabled) => (this.value, this.price, this.enabled) = (value, price, enabled);
}

public class OcUI_StatusUpUI : MonoBehaviour
{
    public OcPlStatusCtrl statusCtrl;
    public TextMeshProUGUI totalExtendText = new(), maxExtendText = new(), currencyCountText = new();
    public OcUI_StatusUpButton[] buttonList = { new(), new(), new(), new() };

    private void OnEnable() => RefreshUI();

    public void RefreshUI()
    {
        int sum = statusCtrl.calcExtendMaxStatusSum();
        int held = SingletonMonoBehaviour<OcUI_StatusUpHandler>.Inst.StatusUpItemCount;
        totalExtendText.text = sum.ToString();
        maxExtendText.text = OcUI_StatusUpHandler.Cap.ToString();
        currencyCountText.text = held.ToString();
        for (int i = 0; i < buttonList.Length; i++)
            buttonList[i].RefreshButton(statusCtrl.getExtendStatus((OcPlStatusCtrl.ExtenStatusType)i), OcUI_StatusUpHandler.Price, sum < OcUI_StatusUpHandler.Cap && held >= OcUI_StatusUpHandler.Price);
    }
}

public class OcUI_StatusUpHandler : SingletonMonoBehaviour<OcUI_StatusUpHandler>
{
    public const int Cap = 20, Price = 2;

    public GameObject MenuWindow = new GameObject();
    public OcUI_StatusUpUI StatusUpUI;
    public OcPlStatusCtrl statusCtrl = new OcPlStatusCtrl();
    public ItemData statusUpItem = new ItemData { Id = 2402 };

    public int StatusUpItemCount => SingletonMonoBehaviour<OcItemUI_InventoryMng>.Inst.itemCounts.GetValueOrDefault(statusUpItem.Id);

    private void Awake()
    {
        MenuWindow.SetActive(false);
        StatusUpUI = MenuWindow.AddComponent<OcUI_StatusUpUI>();
        StatusUpUI.statusCtrl = statusCtrl;
    }

    public void TryAddExtendStatus(int statusId)
    {
        if (statusCtrl.calcExtendMaxStatusSum() < Cap && SingletonMonoBehaviour<OcItemUI_InventoryMng>.Inst.TryCostItem(statusUpItem, Price) == Price)
            statusCtrl.addExtendStatus((OcPlStatusCtrl.ExtenStatusType)statusId);
    }
}
