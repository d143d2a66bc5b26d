/*
 * Tests the store and purchase rights. StoreTests.Layout registers a store prefab, and Open shows
 * it on a new canvas. Purchase requests are read back from "Purchase <id>" log lines, and billing
 * is answered through PluginManager's success events. The rights tests check which items start
 * free, that granted rights outlive a new IapManager instance, and how the map-scene timed unlock
 * works.
 */
using System;
using System.Linq;
using Plugin_Ext;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    // The Prefabs/Store layout that ShoppingUI looks up.
    internal static void Layout()
    {
        // The store gets an Animator for its in, stay and out triggers, plus the four buttons
        // ShoppingUI looks up by these paths.
        GameObject store = new GameObject("Store");
        store.AddComponent<Animator>();
        foreach (string p in new[] { "StoreBbox/btn_close", "StoreBbox/btn_restore", "StoreBbox/Box1/btn_1.99", "StoreBbox/Box2/btn_0.99" })
            Host.Add<Button>(store, p);
        Resources.Register("Prefabs/Store", store);
    }

    static GameObject Open()
    {
        Host.Start("Home");
        Layout();
        // DragAndScale.usefull starts true, so the tests can see opening the store switch it off.
        DragAndScale.usefull = true;
        Transform canvas = new GameObject("Canvas").transform;
        UIManager.ShowShoppingUI(canvas);
        // The shown store is the canvas's first child.
        return canvas.GetChild(0).gameObject;
    }

    static string[] Asked()
    {
        // Takes the second word of each "Purchase <id>" line, which is the product id asked of
        // billing.
        return Host.Logs.Where(l => l.StartsWith("Purchase ")).Select(l => l.Split(' ')[1]).ToArray();
    }

    [Fact]
    public void StoreLocksInputWhileItOpensAndCloses()
    {
        GameObject store = Open();
        GameObject close = store.transform.Find("StoreBbox/btn_close").gameObject;
        Assert.False(DragAndScale.usefull);
        // Clicks are refused while the store opens. Once "stay" fires at about 2 seconds, close
        // works and fires "out".
        Player.Run(1.9f);
        Assert.False(Player.Click(close));
        Player.Run(0.3f);
        Assert.Contains("stay", store.GetComponent<Animator>().triggers);
        Assert.True(Player.Click(close));
        Assert.Contains("out", store.GetComponent<Animator>().triggers);
        // The closing takes about 2 seconds. Only then is the store destroyed and
        // DragAndScale.usefull set back to true.
        Player.Run(1.9f);
        Assert.False(store == null || DragAndScale.usefull);
        Player.Run(0.2f);
        Assert.True(store == null && DragAndScale.usefull);
    }

    [Fact]
    public void BillingAnswersUnpaidRestoreFindsNothingAndBoughtAlerts()
    {
        GameObject store = Open();
        Player.Run(2.1f);
        Host.Tap(store, "StoreBbox/Box1/btn_1.99");
        Host.Tap(store, "StoreBbox/Box2/btn_0.99");
        // The two price buttons ask for two different products.
        Assert.Equal(2, Asked().Distinct().Count());
        Host.Tap(store, "StoreBbox/btn_restore");
        Assert.Contains("Alert: No purchase record has been found.", Host.Logs);
        Assert.False(IapManager.instance.CheckRights(ItemType.eBuildIn, 1) || IapManager.instance.CheckADRights());
        // Restoring only the first product makes both buttons alert instead of asking billing
        // again, so the request count stays at 2.
        PluginManager.Instance.OnRestoreQuerySuccessEvent(new[] { Asked()[0] });
        Host.Tap(store, "StoreBbox/Box1/btn_1.99");
        Host.Tap(store, "StoreBbox/Box2/btn_0.99");
        Assert.Equal(2, Asked().Length);
        Assert.Equal(2, Host.Logs.Count(l => l == "Alert: You have already purchased this package."));
    }

    [Fact]
    public void ListedItemsStayLockedUntilFreedOrBought()
    {
        Host.Start("Home");
        IapManager iap = IapManager.instance;
        Assert.False(iap.CheckRights(ItemType.eBuildIn, 1) || iap.CheckRights(ItemType.eDiyBlusher, 17) || iap.CheckADRights());
        // Item 0 of eBuildIn and headwear 17 are free, while eBuildIn 1 and blusher 17 start
        // locked.
        Assert.True(iap.CheckRights(ItemType.eBuildIn, 0) && iap.CheckRights(ItemType.eDiyHeadWear, 17));
        Assert.True(iap.SetRights(ItemType.eDecorationText, 3));
        Assert.False(iap.CheckRights(ItemType.eDecorationText, 5));
        // Rights set before the manager is destroyed must still hold for the new instance.
        UnityEngine.Object.Destroy(iap.gameObject);
        Player.Step();
        iap = IapManager.instance;
        Assert.True(iap.CheckRights(ItemType.eDecorationText, 3));
        // BuyAll sends exactly one request and grants nothing until billing reports success. Then
        // it unlocks the items, AD rights and ad removal.
        iap.BuyAll();
        Assert.False(iap.CheckRights(ItemType.eDiyBlusher, 17) || iap.CheckADRights());
        PluginManager.Instance.OnPurchaseSuccessEvent(Asked().Single());
        Assert.True(iap.CheckRights(ItemType.eDiyBlusher, 17) && iap.CheckADRights() && PluginManager.Instance.IsAdRemovedByIAP);
    }

    [Fact]
    public void TimedUnlockLastsADay()
    {
        Host.Start("Home");
        IapManager iap = IapManager.instance;
        iap.SaveMapSceneUnlocked("2");
        // The "New0" timestamp is 25 hours old, and scene 0 stays locked while scene 2, saved as
        // unlocked, passes CheckTimeLock into eBuildIn rights.
        PlayerPrefs.SetString("New0", DateTime.Now.AddHours(-25).Ticks.ToString());
        Assert.True(iap.GetMapSceneUnlockStatus("2"));
        Assert.False(iap.GetMapSceneUnlockStatus("0"));
        iap.CheckTimeLock(ItemType.eBuildIn, "2");
        iap.CheckTimeLock(ItemType.eBuildIn, "0");
        Assert.True(iap.CheckRights(ItemType.eBuildIn, 2));
        Assert.False(iap.CheckRights(ItemType.eBuildIn, 0));
    }
}
