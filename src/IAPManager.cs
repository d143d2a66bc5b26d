/*
 * Keeps purchase state in PlayerPrefs and answers which content is still locked. InitGoods, run
 * from Awake, fills allGoods with an entry for each locked item and for the unlock-all product.
 * CheckRights, CheckADRights and SetRights search that list, so a right is granted whenever no
 * matching entry is present. Purchases go out through PluginManager, and its success callbacks set
 * the product flag via SetBuy and empty allGoods. A separate timed unlock stores ticks under "New"
 * plus an id and grants access for 24 hours.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One locked purchasable entry: itemIdx is the item number, or -1 for the unlock-all entry, and
/// iapId is the product that would unlock it.
/// </summary>
public class Goods
{
    public ItemType type;
    public int itemIdx = -1;
    public string iapId = string.Empty;
    public bool isBuy = false;

    public Goods(ItemType type, int itemIdx, string iapId, bool isBuy)
    {
        this.type = type;
        this.itemIdx = itemIdx;
        this.iapId = iapId;
        this.isBuy = isBuy;
    }
}

public class IapManager : MonoBehaviour
{
    private static IapManager _inst = null;
    /// <summary>
    /// Creates a host object on first access; Awake, which Unity runs inside AddComponent, stores
    /// the component in _inst and keeps it across scene loads.
    /// </summary>
    public static IapManager instance
    {
        get
        {
            if (_inst == null)
            {
                GameObject go = new GameObject("[IapManager]");
                return go.AddComponent<IapManager>();
            }
            return _inst;
        }
        set
        {
            _inst = value;
        }
    }

    /// <summary>
    /// Entries for content that is still locked; absence from this list is what grants a right.
    /// </summary>
    private List<Goods> allGoods = new List<Goods>();

    #region Iap

    /// <summary>
    /// 购买了AllItems或者购买了IAPID_ITEMS 想使用的布景可以用，限定时长，经实测IAP 时间的计算需加1天
    /// </summary>
    /// <param name="id">Identifier.</param>
    public bool GetMapSceneUnlockStatus(string id)
    {
        //购买FULL VERSION 解锁所有
        if (GetUnlockFullVersion())
            return true;

        //购买ALL 解锁
        if (IsBuy(GetIAPID("IAPID_ALL")))
            return true;

        // 如果直接购买了ITEMS包,则
        if (IsBuy(GetIAPID("IAPID_ITEMS")))
        {
            return true;
        }

        if (PlayerPrefs.HasKey("New" + id))//购买了package
        {
            long ticks = long.Parse(PlayerPrefs.GetString("New" + id));

            // Ticks are 100-nanosecond units, so times 1e-7 gives seconds and over 3600 gives
            // hours; a value saved 10 hours ago gives 36000 s, 10 h, and unlocks, one saved 30
            // hours ago does not.
            if (((DateTime.Now.Ticks - ticks) * 1e-7f) / 3600 < 24)//24 hours
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 解锁超市素材
    /// </summary>
    /// <param name="id">Type.</param>
    public void SaveMapSceneUnlocked(string id)
    {
        PlayerPrefs.SetString("New" + id, DateTime.Now.Ticks.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 如果购买IAPID_ITEMS (id, type)
    /// </summary>
    /// <param name="_type">Type.</param>
    /// <param name="_id">Identifier.</param>
    public void CheckTimeLock(ItemType _type, string _id)
    {
        // Only ids with a saved timed unlock are considered; _id must parse as an int or this
        // throws.
        if (PlayerPrefs.HasKey("New" + _id))//没有解锁IAPID_ALL，超市并且有New标识
        {
            if (CheckRights(_type, int.Parse(_id)))
            {
                if (!GetMapSceneUnlockStatus(_id))//尚未激活，不可使用
                {
                    // CheckRights above already confirmed no entry with this index exists, so
                    // repeated calls add it once; the index is _id + 1 to match the idx + 1
                    // comparison.
                    Goods goods = new Goods(_type, int.Parse(_id) + 1, GetIAPID("IAPID_ITEMS"), false);
                    allGoods.Add(goods);
                }
            }
        }

    }

    /// <summary>
    /// Returns false while the unlock-all entry (eAll, index -1) is listed, that is until
    /// unlock-all is owned or a purchase or restore has emptied the list.
    /// </summary>
    public bool CheckADRights()
    {
        foreach (Goods goods in allGoods)
        {
            if (goods.type == ItemType.eAll && goods.itemIdx == -1)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Looks for an entry of this type with index idx + 1; CheckRights(eDiyRouge, 3) looks for
    /// index 4 and returns false if found.
    /// </summary>
    public bool CheckRights(ItemType type, int idx = -1)
    {
        foreach (Goods goods in allGoods)
        {
            if (goods.type == type && goods.itemIdx == (idx + 1))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes the matching entry and writes type_index = 1, which AddItemsGoods reads so the item
    /// stays unlocked on the next InitGoods; returns false when nothing matches.
    /// </summary>
    public bool SetRights(ItemType type, int idx = -1)
    {
        foreach (Goods goods in allGoods)
        {
            if (goods.type == type && goods.itemIdx == (idx + 1))
            {
                allGoods.Remove(goods);
                PlayerPrefs.SetInt(type.ToString() + "_" + goods.itemIdx.ToString(), 1);
                Debug.Log("SetRights for " + type.ToString() + "_" + goods.itemIdx.ToString());

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps a logical key to a store product id on Android, choosing the pair by the platformCode
    /// static read from the plugin object; any other platform or key yields string.Empty.
    /// </summary>
    string GetIAPID(string key)
    {
        if (Application.platform == RuntimePlatform.Android)
        {//  android_candymirror
            int code = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");

            if (code == 32)
            {// google play  
                if (key == "IAPID_ALL")
                {
                    return "com.pelmeren.android_candymirror.unlockall";
                }
                else if (key == "IAPID_ITEMS")
                {
                    return "com.pelmeren.android_candymirror.content";
                }
            }
            else
            {// amazone
                if (key == "IAPID_ALL")
                {
                    return "com.pelmeren.amazon_candymirror.unlockall";
                }
                else if (key == "IAPID_ITEMS")
                {
                    return "com.pelmeren.amazon_candymirror.content";
                }
            }
        }
        return string.Empty;
    }

    public bool GetUnlockFullVersion()
    {
        if (PlayerPrefs.GetInt("full_version", 0) == 1)
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockFullVersion()
    {
        PlayerPrefs.SetInt("full_version", 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// If unlock-all is already flagged it only re-saves full_version; otherwise it starts a
    /// non-consumable purchase whose result arrives through OnPurchaseSuccess.
    /// </summary>
    public void BuyAll()
    {
        string id = GetIAPID("IAPID_ALL");
        if (IsBuy(id))
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package.");
            SaveUnlockFullVersion();
        }
        else
        {
            PluginManager.Instance.PurchaseById(id, SkuType.NonConsumable);
        }
    }

    public void BuyItems()
    {
        string id = GetIAPID("IAPID_ITEMS");
        //如果购买了ALL,也可以拍square photo了
        if (IsBuy(id) || IsBuy(GetIAPID("IAPID_ALL")))
        {
            PluginManager.Instance.internalSDk.popAlertDialog("You have already purchased this package.");
        }
        else
        {
            PluginManager.Instance.PurchaseById(id, SkuType.NonConsumable);
        }
    }

    public void Restore()
    {
        PluginManager.Instance.RestoreAllPurchases();
    }

    #endregion  

    #region unity

    /// <summary>
    /// A second instance destroys its own GameObject, so the first keeps _inst and the event
    /// subscriptions.
    /// </summary>
    void Awake()
    {
        if (_inst != null)
        {
            GameObject.Destroy(this.gameObject);
            return;
        }
        _inst = this;
        DontDestroyOnLoad(this.gameObject);

        InitGoods();

        InitIapCallback();

    }

    /// <summary>
    /// Rebuilds allGoods from PlayerPrefs: nothing if unlock-all is owned, only the unlock-all
    /// entry if the items pack is owned, otherwise an entry per listed index not yet unlocked plus
    /// the unlock-all entry.
    /// </summary>
    void InitGoods()
    {

        //清空一下数组，获取最新的权限
        allGoods.Clear();

        //如果购买了ALL，就直接退出检测
        if (IsBuy(GetIAPID("IAPID_ALL")))
        {
            return;
        }
        else
        {
            //如果购买了单独的BG包，需要加载fullversion的购买项
            if (IsBuy(GetIAPID("IAPID_ITEMS")))
            {
                Goods goods = new Goods(ItemType.eAll, -1, GetIAPID("IAPID_ALL"), false);
                allGoods.Add(goods);
                return;
            }
        }

        // Item indices offered for sale per category; they are compared directly with CheckRights'
        // idx + 1.
        int[] hasBuildInitem = { 2, 4, 6, 8, 10, 12 };
        int[] hasEyeItem = { 2, 4, 6, 8, 10, 12 };
        int[] hasRougeItem = { 2, 4, 6, 8, 10, 12 };
        int[] hasBlusherItem = { 2, 4, 6, 8, 10, 12, 14, 16, 18 };
        int[] hasHeadItem = { 2, 4, 6, 8, 10, 12, 14, 16 };
        int[] hasParticles = { 2, 4, 6, 8, 10, 12 };
        int[] hasPhotoItem = { 2, 4, 6, 8, 10, 12 };
        int[] hasPaper = { 2, 4, 6, 8, 10, 12 };
        int[] hasText = { 2, 4, 6, 8, 10, 12 };

        AddItemsGoods(ItemType.eBuildIn, hasBuildInitem);
        AddItemsGoods(ItemType.eDiyEyeShadow, hasEyeItem);
        AddItemsGoods(ItemType.eDiyRouge, hasRougeItem);
        AddItemsGoods(ItemType.eDiyBlusher, hasBlusherItem);
        AddItemsGoods(ItemType.eDiyHeadWear, hasHeadItem);
        AddItemsGoods(ItemType.eDecorationParticle, hasParticles);
        AddItemsGoods(ItemType.eDecorationPhotoFrame, hasPhotoItem);
        AddItemsGoods(ItemType.eDecorationPaper, hasPaper);
        AddItemsGoods(ItemType.eDecorationText, hasText);

        //最后补上　ALL的购买信息
        Goods allgoods = new Goods(ItemType.eAll, -1, GetIAPID("IAPID_ALL"), false);
        allGoods.Add(allgoods);
    }

    void InitIapCallback()
    {
        PluginManager.Instance.OnPurchaseSuccessEvent += OnPurchaseSuccess;

        PluginManager.Instance.OnRestoreQuerySuccessEvent += OnRestoreQuerySuccess;

        PluginManager.Instance.OnRestoreSuccessEvent += OnRestoreSuccess;

        PluginManager.Instance.OnStartIapEvent += OnProductRequestBegin;

        PluginManager.Instance.OnEndIapEvent += OnProductRequestEnd;
    }


    /// <summary>
    /// A product counts as bought when PlayerPrefs holds a non-zero int under its id; a missing key
    /// reads as 0.
    /// </summary>
    bool IsBuy(string iapId)
    {
        bool isBuy = false;

        if (PlayerPrefs.GetInt(iapId, 0) == 0)
        {
            isBuy = false;
        }
        else
        {
            isBuy = true;
        }
        return isBuy;
    }

    /// <summary>
    /// Records the purchase, notifies onPurchaseItemsSuccess, and for the unlock-all product also
    /// removes ads and sets full_version.
    /// </summary>
    void SetBuy(string iapId)
    {
        PlayerPrefs.SetInt(iapId, 1);
        if (onPurchaseItemsSuccess != null)
        {
            onPurchaseItemsSuccess();
        }
        if (iapId == GetIAPID("IAPID_ALL"))
        {
            PluginManager.Instance.IsAdRemovedByIAP = true;
            SaveUnlockFullVersion();
        }
    }

    void AddItemsGoods(ItemType type, int[] items)
    {
        Goods goods = null;
        for (int i = 0; i < items.Length; i++)
        {
            int itemIdx = items[i];
            if (PlayerPrefs.GetInt(type.ToString() + "_" + itemIdx.ToString()) != 1)
            {
                goods = new Goods(type, itemIdx, GetIAPID("IAPID_ITEMS"), false);
                allGoods.Add(goods);
            }
        }
    }

    public UnityEngine.Events.UnityAction onPurchaseItemsSuccess;

    #endregion

    #region call from jar

    /// <summary>
    /// Emptying allGoods makes every right check return true for the rest of the session, as
    /// InitGoods only runs in Awake.
    /// </summary>
    void OnPurchaseSuccess(string iapId)
    {
        SetBuy(iapId);
        PluginManager.Instance.internalSDk.popAlertDialog("Thank you for your purchase.");
        allGoods.Clear();
    }

    void OnPurchaseFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase failed.");
    }

    void OnPurchaseCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Your purchase was canceled. No purchase was made and your account was not charged.");
    }

    void OnRestoreFailed(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("We have detected a problem restoring your purchases. No purchases were restored. Please check your device settings and storage and try again later..");
    }

    /// <summary>
    /// Each returned id is marked bought through SetBuy; a null or empty array only shows a message
    /// and leaves state untouched.
    /// </summary>
    void OnRestoreQuerySuccess(string[] iapIds)
    {
        if (iapIds != null && iapIds.Length > 0)
        {
            for (int i = 0; i < iapIds.Length; i++)
            {
                string iapId = iapIds[i];
                SetBuy(iapId);
            }
            PluginManager.Instance.internalSDk.popAlertDialog("Your content has been restored!");
            allGoods.Clear();
        }
        else
        {
            PluginManager.Instance.internalSDk.popAlertDialog("No purchase record has been found.");
        }
    }

    void OnRestoreSuccess(string iapId)
    {
    }

    void OnRestoreCancelled(string iapId)
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry, restore transaction failed !");
    }

    void OnNoRestore()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Sorry! It looks like you haven't purchased anything yet.");
    }

    void OnProductRequestBegin()
    {

    }

    void OnProductRequestEnd()
    {

    }

    void OnProductsNotReady()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Purchase not ready.");
    }

    #endregion

}
