/*
 * Tests in-app purchases, rewarded video ads, local notifications and the delayed sign-in.
 * Purchases go through the game's Purchaser on the Unity purchasing API, and
 * UnityPurchasing.testPays decides whether a purchase started in the test gets paid. A second
 * store, opened through StoreProbe, supplies products and purchase arguments to pass to the
 * Purchaser directly. Notification calls are checked against the last Android Java call recorded,
 * and ad and sign-in steps against console output collected by Capture.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Dordevel.Advertisement;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAdsNotificationTests : GameTest
{
    /// <summary>
    /// The Java class names expected in the recorded plugin calls.
    /// </summary>
    const string Plugin = "com.vit.android.notifications.UnityNotificationManager";
    const string Activity = "org.dordevel.dordevelsdkunity.DordevelUnitySDKActivity";

    [Fact]
    public void UnpaidPurchaseFailsWithTheFailPopupAndNoCoins()
    {
        float coins = PlayerInfo.Get(PlayerInfo.Param.Coins);
        Assert.True(Purchaser.instance.CanBuyProduct("planewarriors.mega_pack"));
        // testPays is off here, so the purchase is not paid and only the fail popup shows.
        scene.Tap("buy_coins", "planewarriors.mega_pack");

        Assert.Equal(coins, PlayerInfo.Get(PlayerInfo.Param.Coins));
        Assert.True(scene.popup.gameObject.activeSelf);
        Assert.Equal(string.Format(Localizator.s("fail_buy"), Localizator.s("planewarriors.mega_pack")), scene.popup.text.text);
        scene.Tap("popup_ok");
        Assert.False(scene.popup.gameObject.activeSelf);
    }

    [Fact]
    public void PaidPurchaseGrantsThePackOnceAndAReceiptTheStoreDidNotMakeNothing()
    {
        float coins = PlayerInfo.Get(PlayerInfo.Param.Coins);
        // A store of the test's own on the same products; only its purchase arguments are used,
        // never its grants.
        StoreProbe probe = StoreProbe.Open("planewarriors.mega_pack", "other.product");
        try
        {
            // testPays is reset in the finally block, so a failed check does not leave later
            // purchases paid.
            UnityPurchasing.testPays = true;
            scene.Tap("buy_coins", "planewarriors.booster_pack");
            // The booster pack grants 20000 coins.
            Assert.Equal(coins + 20000, PlayerInfo.Get(PlayerInfo.Param.Coins));
            Assert.Equal(string.Format(Localizator.s("success_buy"), Localizator.s("planewarriors.booster_pack")), scene.popup.text.text);
            scene.Tap("popup_ok");

            // A valid receipt for a product that is no pack completes and grants nothing.
            probe.controller.InitiatePurchase(probe.controller.products.WithID("other.product"));
            Assert.Equal(PurchaseProcessingResult.Complete, Purchaser.instance.ProcessPurchase(probe.last));
            Assert.False(scene.popup.gameObject.activeSelf);
        }
        finally
        {
            UnityPurchasing.testPays = false;
        }

        // A pack whose product carries no stand-in receipt: completed, no coins, the fail popup.
        Product unpaid = probe.controller.products.WithID("planewarriors.mega_pack");
        // PurchaseEventArgs has only a non-public constructor taking a Product, so it is created
        // by reflection.
        var args = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { unpaid }, null);
        Assert.Equal(PurchaseProcessingResult.Complete, Purchaser.instance.ProcessPurchase(args));
        // The coins stay at the earlier total, so the unpaid pack adds nothing.
        Assert.Equal(coins + 20000, PlayerInfo.Get(PlayerInfo.Param.Coins));
        Assert.Equal(string.Format(Localizator.s("fail_buy"), Localizator.s("planewarriors.mega_pack")), scene.popup.text.text);
    }

    [Fact]
    public void StoreAnswersReachEveryCatalogueEntry()
    {
        Purchaser purchaser = Purchaser.instance;
        // Every catalogue entry's price reads "$0.99".
        Assert.All(Purchases.list, p => Assert.Equal("$0.99", p.priceStr));
        Assert.False(purchaser.CanBuyProduct("no.such.product"));

        string log = "";
        Purchases.Purchase[] saved = Purchases.list;
        // Four test entries whose callbacks append to log. Only t.coins has true in the sixth
        // position, which the checks below treat as the consumable.
        Purchases.list = new[] { "t.owned", "t.lost", "t.forged", "t.coins" }.Select(id => new Purchases.Purchase(id, id, id, "1", false, id == "t.coins",
            () => log += id + " ok;", () => log += id + " fail;", () => log += id + " init;")).ToArray();
        StoreProbe probe = StoreProbe.Open("t.owned", "t.lost", "t.forged", "t.coins");
        try
        {
            UnityPurchasing.testPays = true;
            // t.owned gets a receipt from a paid purchase, t.forged gets the text "forged" as its
            // receipt by reflection, and t.lost gets none.
            probe.controller.InitiatePurchase(probe.controller.products.WithID("t.owned"));
            UnityPurchasing.testPays = false;
            typeof(Product).GetProperty("receipt").SetValue(probe.controller.products.WithID("t.forged"), "forged");

            // Non-consumables are owned by a valid receipt only; consumables only get their price.
            purchaser.OnInitialized(probe.controller, probe.extensions);
            // t.coins gets no callback, only its price.
            Assert.Equal("t.owned ok;t.lost fail;t.forged fail;", log);
            Assert.Equal("$0.99", Purchases.list[3].priceStr);

            log = "";
            purchaser.OnInitializeFailed(InitializationFailureReason.AppNotKnown);
            // A failed initialization calls every entry's init callback, in list order.
            Assert.Equal("t.owned init;t.lost init;t.forged init;t.coins init;", log);
        }
        finally
        {
            UnityPurchasing.testPays = false;
            Purchases.list = saved;
            // Clears the Purchaser's static store controller and sets purchasing up again, so
            // later tests get a store for the restored list.
            typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            purchaser.InitializePurchasing();
        }
    }

    [Fact]
    public void FinishedVideoPaysItsCallbackAndDisabledAdsPayAtOnce()
    {
        UnityAdvertisments ads = UnityAdvertisments.instance;
        Assert.True(ads.isReady());
        string output = Capture(() => scene.Tap("buy_coins", "planewarriors.watch_ad"));
        // 200 coins per video, counted from a profile with none.
        Assert.Equal(200, PlayerInfo.Get(PlayerInfo.Param.Coins));
        Assert.Equal(string.Format(Localizator.s("success_buy"), Localizator.s("planewarriors.watch_ad")), scene.popup.text.text);
        Assert.Contains("[ads] Show rewardedVideo", output);

        // With ads disabled the ads still report ready, and the same tap pays 200 more at once
        // without any "[ads]" output.
        ads.SetEnabledAd(false);
        Assert.True(ads.isReady());
        output = Capture(() => scene.Tap("buy_coins", "planewarriors.watch_ad"));
        Assert.Equal(400, PlayerInfo.Get(PlayerInfo.Param.Coins));
        Assert.DoesNotContain("[ads]", output);
    }

    [Fact]
    public void NotificationReachesThePluginWithDelayAndColour()
    {
        // LocalNotification is found by name in the Purchaser's assembly, and its two
        // SendNotification overloads are told apart by parameter count.
        Type notification = typeof(Purchaser).Assembly.GetType("LocalNotification");
        MethodInfo[] send = Array.FindAll(notification.GetMethods(BindingFlags.Public | BindingFlags.Static), m => m.Name == "SendNotification");
        MethodInfo full = Array.Find(send, m => m.GetParameters().Length == 9);
        MethodInfo simple = Array.Find(send, m => m.GetParameters().Length == 4);

        // The last argument is an enum whose type is taken from the parameter, so it is built with
        // Enum.ToObject.
        full.Invoke(null, new object[] { 7, 60L, "Title", "Body", new Color32(0x12, 0x34, 0x56, 255), true, false, true, Enum.ToObject(full.GetParameters()[8].ParameterType, 2) });
        // 60 s becomes 60000 ms, the body is passed twice, the flags become 1, 0, 1, and the
        // colour is packed as RGB without alpha: 0x12 * 65536 + 0x34 * 256 + 0x56 = 1193046.
        Assert.Equal(Plugin + ".SetNotification(7, 60000, Title, Body, Body, 1, 0, 1, 1193046, 2, " + Activity + ")", AndroidJavaClass.lastCall);

        // The short form: white, every flag on, inexact.
        simple.Invoke(null, new object[] { 3, TimeSpan.FromMinutes(2), "T", "M" });
        // Two minutes is 120000 ms, and white packs to 0xFFFFFF = 16777215.
        Assert.Equal(Plugin + ".SetNotification(3, 120000, T, M, M, 1, 1, 1, 16777215, 0, " + Activity + ")", AndroidJavaClass.lastCall);

        // Each load of the manager, a duplicate too, cancels what is pending.
        new GameObject("NotificationManager").AddComponent<NotificationManager>();
        Assert.Equal(Plugin + ".CancelAll()", AndroidJavaClass.lastCall);
    }

    [Fact]
    public void SignInIsActivatedFiveSecondsAfterTheStart()
    {
        // Activation comes between 4.7 s and 5.1 s of loop time.
        Assert.DoesNotContain("[gpgs]", Capture(() => PlayerLoop.Run(4.7f)));
        Assert.Contains("[gpgs] PlayGamesPlatform.Activate()", Capture(() => PlayerLoop.Run(0.4f)));
    }

    /// <summary>
    /// Swaps Console.Out for a buffer while the action runs and restores it in a finally block, so
    /// a throwing action still leaves the console as it was.
    /// </summary>
    static string Capture(Action action)
    {
        TextWriter original = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(original);
        }
        return writer.ToString();
    }

    // A store of its own on the billing stand-in, for products and purchase answers to hand over.
    sealed class StoreProbe : IStoreListener
    {
        /// <summary>
        /// Set in OnInitialized; callers use it right after Open, relying on initialization having
        /// finished by then.
        /// </summary>
        public IStoreController controller;
        public IExtensionProvider extensions;
        /// <summary>
        /// The arguments of the most recent purchase on this store.
        /// </summary>
        public PurchaseEventArgs last;

        public static StoreProbe Open(params string[] ids)
        {
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (string id in ids)
                builder.AddProduct(id, ProductType.NonConsumable, new IDs());
            var probe = new StoreProbe();
            UnityPurchasing.Initialize(probe, builder);
            return probe;
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.controller = controller;
            this.extensions = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
        }

        /// <summary>
        /// Completes every purchase and keeps its arguments, so a test can pass them to the
        /// Purchaser.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            last = e;
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
        }
    }
}
