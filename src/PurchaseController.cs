/*
 * Unity IAP store listener. It registers three non-consumable products, initializes the store
 * once, and fills the shop's price labels when initialization succeeds. It refuses to buy products
 * already in the inventory. On Android it pulls the receipt and signature out of each purchase and
 * passes them to PlayFabManager for validation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseController : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so another instance's Start sees them already set and skips initializing
    /// again.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private string kItems = "trouble";
    private string kGooglePlayItems = "com.cubescatch.v2";

    void Start()
    {
        if (m_StoreController == null)
        { 
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Products must be added to the builder before Initialize, which reports back through
        // OnInitialized or OnInitializeFailed.
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        builder.AddProduct("no_ads", ProductType.NonConsumable);
        builder.AddProduct("vip_licence", ProductType.NonConsumable);
        builder.AddProduct(kItems, ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyNonConsumable()
    {
        BuyProductID(kItems);
    }

    /// <summary>
    /// Checks in this order: the store is initialized, the product exists and can be bought, and it
    /// isn't already owned; only then does the purchase start. The result arrives through
    /// ProcessPurchase or OnPurchaseFailed, and exceptions are only logged.
    /// </summary>
    public void BuyProductID(string productId)
    {
        try
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    if(InventoryController.Current.HasItem(productId))
                    {
                        UIStateController.Instance.FirePopPupMessage("Can't buy product!", "This product is already in your inventory.");
                        return;
                    }
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    UIStateController.Instance.FirePopPupMessage("Failed", "Product is not available! Try later again.");
                }
            }
            else
            {
                UIStateController.Instance.FirePopPupMessage("Failed", "The shop is not initialized. Please refresh app.");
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
        // Restoring runs only on iPhone and macOS players; on other platforms the call only logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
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

        // A product whose store-specific id matches a shop entry gets its label set to the store's
        // localized price; other products are skipped.
        foreach (var item in m_StoreController.products.all)
        {
            if (item != null)
            {
                if (InventoryController.Current.currentShopItem.ContainsKey(item.definition.storeSpecificId))
                {
                    InventoryController.Current.currentShopItem[item.definition.storeSpecificId].Price.text = item.metadata.localizedPriceString;
                }
            }
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        UIStateController.Instance.FirePopPupMessage("Initialitazion error!", "Failed to initilize shop. Info: " + error.ToString());
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // The receipt JSON has a Payload string that is itself JSON; its "json" field and
            // "signature" field are extracted. A missing key throws here.
            Dictionary<string, object> dictionary = MiniJsonExtensions.HashtableFromJson(args.purchasedProduct.receipt);
            var payload = (string)dictionary["Payload"];
            Dictionary<string, object> androidReceipt = MiniJsonExtensions.HashtableFromJson(payload);
            var signature = (string)androidReceipt["signature"];
            var purchaseData = (string)androidReceipt["json"];

            PlayFabManager.Instance.ValidateUserPurchase(purchaseData, signature);
        }
        // Returns Complete on every platform; the result of the validation request is shown later
        // in a popup.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the product id and reason, then shows the reason to the player.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        UIStateController.Instance.FirePopPupMessage("Failed", "Couldnt buy, info: " + failureReason.ToString());
    }


}
