/*
 * Connects the game's purchase list to the Unity IAP store. Start runs InitializePurchasing, which
 * registers each entry of Purchases.list under its title, with one ID for Apple and one for Google
 * Play. The store then calls back OnInitialized or OnInitializeFailed, and later ProcessPurchase
 * or OnPurchaseFailed. Each callback finds entries by ordinal title match and reports the result
 * through Success, Fail or FailInit.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class Purchaser : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Static, so the store connection is shared by every instance and survives a new Purchaser
	/// being created.
	/// </summary>
	private static IStoreController m_StoreController = null;
	private static IExtensionProvider m_StoreExtensionProvider;

	public const string AD_PREFS_KEY = "131314g43";

	static Purchaser m_Instance;
	public static Purchaser instance
	{
		get
		{
			if (m_Instance == null)
				m_Instance = FindObjectOfType<Purchaser> ();
			return m_Instance;
		}
	}

	void Start()
    {
        // Another instance may already have connected the store; in that case it is not
        // initialized again.
        if (m_StoreController == null)
			InitializePurchasing();
    }

	public void InitializePurchasing() 
	{
		if (IsInitialized())
			return;
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (Purchases.Purchase p in Purchases.list) {
			builder.AddProduct(p.title, p.consumable ? ProductType.Consumable : ProductType.NonConsumable, new IDs
			{
				{ p.appstore_id, AppleAppStore.Name},
				{ p.gplay_id, GooglePlay.Name},
			});
		}
		UnityPurchasing.Initialize (this, builder);
	}

	private bool IsInitialized()
	{
		// Both references are set together in OnInitialized, so either being null means the store
		// is not ready.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
		
	public bool CanBuyProduct(string productId)
	{
		// Any exception during the lookup counts as the product not being buyable.
		try {
			if (IsInitialized())
			{
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase) {
					return true;
				}
			}
		} catch(Exception) {
			return false;
		}
		return false;
	}

	public void BuyProductID(string productId)
	{
		try
		{
			if (IsInitialized())
			{
				Product product = m_StoreController.products.WithID(productId);

				if (product != null && product.availableToPurchase)
				{
					Debug.Log("Purchasing product asychronously: " + product.definition.id);
					// The outcome does not come back here; it arrives later through
					// ProcessPurchase or OnPurchaseFailed.
					m_StoreController.InitiatePurchase(product);
				}
				else
				{
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			}
			else
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}
		catch (Exception e)
		{
			Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}

	public void RestorePurchases()
	{
		if (!IsInitialized())
		{
			Debug.Log("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// Restore is only attempted on Apple platforms; elsewhere it only logs.
		if (Application.platform == RuntimePlatform.IPhonePlayer || 
			Application.platform == RuntimePlatform.OSXPlayer)
		{
			Debug.Log("RestorePurchases started ...");
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
			});
		}
		else
		{
			Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		// Every non-consumable is settled from its receipt at startup, so owned items are unlocked
		// again on each launch. Consumables skip this, and every entry gets its localized price.
		foreach (Purchases.Purchase p in Purchases.list) {
			if (!p.consumable) {
				Product owned = controller.products.WithID(p.title);
				// A receipt that fails validation is treated the same as having no receipt.
				if (owned.hasReceipt && IsReceiptValid(owned.receipt)) {
					Debug.Log ("Purchase YES " + p.title);
					p.Success ();
				} else {
					Debug.Log ("Purchase NO " + p.title);
					p.Fail ();
				}
			}
			p.SetPrice(controller.products.WithID(p.title).metadata.localizedPriceString);
		}
	}

	private bool IsReceiptValid(string receipt)
	{
		// Validate throws IAPSecurityException for a receipt that does not check out against the
		// store data and this app's bundle identifier.
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try {
			validator.Validate(receipt);
			return true;
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			return false;
		}
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		foreach (Purchases.Purchase p in Purchases.list) {
			// Every entry is told initialization failed, since no product can be bought or
			// restored.
			p.FailInit ();
		}
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Starts true and is cleared only when validation throws.
		bool validPurchase = true;
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

		try {
			var result = validator.Validate(args.purchasedProduct.receipt);

			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}

		// Every entry whose title equals the product ID is updated, so duplicate titles would all
		// be marked.
		foreach (Purchases.Purchase p in Purchases.list) {
			if (string.Equals (args.purchasedProduct.definition.id, p.title, StringComparison.Ordinal)) {
				if (validPurchase) {
					Debug.Log ("ProcessPurchase: PASS. Product: " + args.purchasedProduct.definition.id);
					Analytics.LogEvent ("purchase", new System.Collections.Generic.Dictionary<string, object>{
						{"item", args.purchasedProduct.definition.id},
						{"price", args.purchasedProduct.metadata.localizedPrice},
						{"currency", args.purchasedProduct.metadata.isoCurrencyCode}
					});
					p.Success ();
				} else {
					Analytics.LogEvent ("purchase_validation_error", new System.Collections.Generic.Dictionary<string, object>{
						{"item", args.purchasedProduct.definition.id},
						{"price", args.purchasedProduct.metadata.localizedPrice},
						{"currency", args.purchasedProduct.metadata.isoCurrencyCode}
					});
					p.Fail ();
				}
			}
		}

		// Complete is returned even for an invalid receipt, so the store treats the transaction as
		// finished either way.
		return PurchaseProcessingResult.Complete;
	}

	 public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		Debug.Log("OnPurchaseFailed: FAIL. Product: '" + product.definition.storeSpecificId + "', PurchaseFailureReason: " + failureReason);
		foreach (Purchases.Purchase p in Purchases.list) {
			if (string.Equals(product.definition.id, p.title, StringComparison.Ordinal))
			{
				Debug.Log("ProcessPurchase: FAIL. Product: " + product.definition.id);
				p.Fail ();
			}
		}
	}

}
