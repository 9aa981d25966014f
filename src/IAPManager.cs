/*
 * Runs in-app purchases through Unity IAP with PlayFab receipt validation, then grants and
 * consumes the bought catalog item on the game server. A purchase goes from BuyProductID to the
 * store and comes back through ProcessPurchase into a validation coroutine. That coroutine's
 * success callback starts ConsumeProduct, RemovePackFromShop and SavePurchaseDataToServer. When
 * validation fails, the receipt is kept in previousArgs and in the saved profile, so
 * RestoreValidate can retry in the same session or after the next OnInitialized. Purchase context
 * sits in instance fields mirrored to PlayerPrefs, and later steps read those saved values back
 * when the fields are null.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;
using System.Text;
using Dobble.Net;
using UnityEngine.Advertisements;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Passed as the IStoreListener to UnityPurchasing.Initialize, so Unity IAP calls OnInitialized,
/// OnInitializeFailed, ProcessPurchase and OnPurchaseFailed on this singleton instance.
/// </summary>
public class IAPManager : MonoSingleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Static, so any code reaching the manager sees the controller set by OnInitialized. It stays
    /// null until that callback, and while it is null InitializePurchasing and BuyProductID treat
    /// the store as not ready.
    /// </summary>
    public static IStoreController m_StoreController;
    /// <summary>
    /// Set in OnInitialized together with the controller. IsInitialized needs both to be set, and
    /// RestorePurchases fetches the Apple extension from it.
    /// </summary>
    private static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Cleared when InitializePurchasing starts and set by either OnInitialized or
    /// OnInitializeFailed. It therefore means the store has answered, not that it succeeded;
    /// IsInitialized tells whether it succeeded.
    /// </summary>
    public bool isInitializeFinished;
    /// <summary>
    /// Filled in OnInitialized and keyed by each product's definition id, which is the catalog
    /// ItemId given to AddProduct. Dictionary.Add throws on a repeated key, so each id can be added
    /// only once.
    /// </summary>
    public Dictionary<string, Product> m_productDic = new Dictionary<string, Product>();

    // General product identifiers for the consumable, non-consumable, and subscription products.
    public static string kProductIDConsumable = "consumable";
    /// <summary>
    /// Each string equals a ProductType name in lower case, which is how ProcessPurchase matches
    /// them: NonConsumable.ToString().ToLower() gives "nonconsumable".
    /// </summary>
    public static string kProductIDNonConsumable = "nonconsumable";
    public static string kProductIDSubscription = "subscription";
    
    /// <summary>
    /// Builds one Unity IAP configuration from the gem, energy and special catalogs of
    /// ShopDataManager and hands it to UnityPurchasing.Initialize. The result arrives later through
    /// OnInitialized or OnInitializeFailed. ShopDataManager must already hold those catalogs,
    /// because each dictionary is iterated directly.
    /// </summary>
    public void InitializePurchasing() 
    {
        Debugger.Log("InitializePurchasing");
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Reset so that callers polling the flag wait for the callback of this new attempt.
        isInitializeFinished = false;

        // Gem Catelog
        Dictionary<string, CatalogItem> gemCatalogItemDic = MonoSingleton<ShopDataManager>.instance.GemCatalogItemDic;
        // StandardPurchasingModule selects the store of the running platform, and the per-item IDs
        // added below have to belong to that store.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // A count of -1 in this log marks a null gem dictionary.
        Debugger.Log(string.Format("InitializePurchasing gem list count {0}", gemCatalogItemDic == null ? -1 : gemCatalogItemDic.Count));

        // Each catalog item's CustomData is parsed as JSON. An item is registered only if it
        // carries the product-id key of the current store; items without that key are left out of
        // the store silently.
        foreach(var item in gemCatalogItemDic)
        {
            var storeItem = item.Value;
            Debugger.Log(string.Format("storeItem ItemId = {0}", storeItem.ItemId));
            if(storeItem.CustomData != null)
            {
                Debugger.Log("catalogItem.CustomData::" + storeItem.CustomData);
            }else
            {
                Debugger.Log("catalogItem.CustomData == null");
            }

            // LitJson parses the CustomData string into a JsonData, whose Keys are checked for the
            // store-specific id.
            var storeItemJson = LitJson.JsonMapper.ToObject(storeItem.CustomData);
            // Every platform other than Android takes the Apple branch, so desktop and editor
            // builds also look for apple_productId.
            if(Application.platform == RuntimePlatform.Android)
            {
                if(storeItemJson.Keys.Contains("google_productId"))
                {
                    string google_productId = (string)storeItemJson["google_productId"];
                    Debugger.Log(string.Format("storeItem.ItemId={0}\n",storeItem.ItemId));
                    Debugger.Log(string.Format("google_productId={0}\n",google_productId));
                    // The catalog ItemId becomes the Unity IAP product id, mapped to the Google
                    // Play id, so BuyProductID and WithID must use the ItemId. Every product in
                    // all three loops is registered as Consumable, which is why ProcessPurchase
                    // does its work in the consumable branch.
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{google_productId,GooglePlay.Name}});
                }
            }
            else
            {
                Debugger.Log("===============AddProduct gem for apple=======");
                if(storeItemJson.Keys.Contains("apple_productId"))
                {
                    string apple_productId = (string)storeItemJson["apple_productId"];
                    Debugger.Log(string.Format("storeItem.ItemId={0}\n",storeItem.ItemId));
                    Debugger.Log(string.Format("google_productId={0}\n",apple_productId));
                    string apple_tier = (string)storeItemJson["apple_tier"];
                    // Same mapping as the Android branch, with the id bound to AppleAppStore
                    // instead.
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{apple_productId,AppleAppStore.Name}});
                }
            }
        }

        // Energy Catelog
        Dictionary<string, CatalogItem> energyCatalogItemDic = MonoSingleton<ShopDataManager>.instance.EnergyCatalogItemDic;

        // Energy packs use the same per-store lookup as gems, without the logging.
        foreach(var item in energyCatalogItemDic)
        {
            var storeItem = item.Value;

            var storeItemJson = LitJson.JsonMapper.ToObject(storeItem.CustomData);
            if(Application.platform == RuntimePlatform.Android)
            {
                if(storeItemJson.Keys.Contains("google_productId"))
                {
                    string google_productId = (string)storeItemJson["google_productId"];
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{google_productId,GooglePlay.Name}});
                }
            }
            else
            {
                if(storeItemJson.Keys.Contains("apple_productId"))
                {
                    string apple_productId = (string)storeItemJson["apple_productId"];
                    string apple_tier = (string)storeItemJson["apple_tier"];
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{apple_productId,AppleAppStore.Name}});
                }
            }
        }

        //Special Catelog
        Dictionary<string, CatalogItem> specialCatalogItemDic = MonoSingleton<ShopDataManager>.instance.specialCatalogItemDic;
        foreach(var item in specialCatalogItemDic)
        {
            var storeItem = item.Value;
            // Special items without CustomData are skipped here, while the gem and energy loops
            // parse the CustomData of every item.
            if(storeItem.CustomData == null) continue;
            var storeItemJson = LitJson.JsonMapper.ToObject(storeItem.CustomData);
            if(Application.platform == RuntimePlatform.Android)
            {
                if(storeItemJson.Keys.Contains("google_productId"))
                {
                    string google_productId = (string)storeItemJson["google_productId"];
                    Debugger.Log(string.Format("storeItem.ItemId={0}\n",storeItem.ItemId));
                    Debugger.Log(string.Format("google_productId={0}\n",google_productId));
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{google_productId,GooglePlay.Name}});
                }
            }
            else
            {
                Debugger.Log("===============AddProduct pack for apple=======");
                if(storeItemJson.Keys.Contains("apple_productId"))
                {
                    string apple_productId = (string)storeItemJson["apple_productId"];
                    Debugger.Log(string.Format("storeItem.ItemId={0}\n",storeItem.ItemId));
                    Debugger.Log(string.Format("google_productId={0}\n",apple_productId));
                    string apple_tier = (string)storeItemJson["apple_tier"];
                    builder.AddProduct(storeItem.ItemId,ProductType.Consumable,new IDs(){{apple_productId,AppleAppStore.Name}});
                }
            }
        }

        Debugger.Log("UnityPurchasing::Initialize");
        // Asynchronous: the call returns at once and the store reports back on this object. Until
        // OnInitialized runs, IsInitialized stays false and BuyProductID refuses purchases.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Caches the controller and the extensions, which together mark the store as ready, and
    /// indexes the products. If a receipt from an earlier failed validation is still saved in the
    /// profile, it retries that validation straight away.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        isInitializeFinished = true;
        Debugger.Log("OnInitialized: PASS");
        m_StoreController = controller;

        //赋值给产品列表
        foreach(Product product in m_StoreController.products.all)
        {
            // Keyed by definition.id, which is the catalog ItemId registered in
            // InitializePurchasing.
            m_productDic.Add(product.definition.id,product);
        }

        Debugger.Log("=============" + m_productDic.Count);

        m_StoreExtensionProvider = extensions;

        Debugger.Log("UserProfile.current.gameInfo.restoreProductInfo.receiptjson = " + UserProfile.current.gameInfo.restoreProductInfo.receiptjson);
        // A failed validation stores its receipt in restoreProductInfo and saves the profile, so a
        // non-empty receipt here means such a purchase is still waiting. On a fresh launch
        // previousArgs is null, so RestoreValidateGoogle takes its saved-profile path.
        if(UserProfile.current.gameInfo.restoreProductInfo.receiptjson != string.Empty)
        {
            IAPManager.instance.RestoreValidate();
        }
    }

    /// <summary>
    /// Marks the attempt as answered and removes the loading overlay. The store references stay
    /// null, so IsInitialized stays false and InitializePurchasing does not return early on a later
    /// call.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        isInitializeFinished = true;
        Debugger.Log("OnInitializeFailed: " + error);

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// InitializePurchasing returns early when this is true, so once the store is ready a second
    /// initialisation is skipped.
    /// </summary>
    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    private UnityEngine.Purchasing.Security.CrossPlatformValidator validator;
    /// <summary>
    /// Purchase context shared by BuyProductID, the validation callbacks, ConsumeProduct and
    /// SavePurchaseDataToServer. These fields are lost on restart, so the product id, activity flag
    /// and activity id are mirrored under the PlayerPrefs keys below and read back when a field is
    /// null.
    /// </summary>
    private string _currentProductID;
    private bool _isActivity;
    private string _activityId;
    private ShopPackData _shopPackData;
    private bool _isOutSideShop;
    /// <summary>
    /// Set by the validation coroutines before the PlayFab call and sent with purchase analytics.
    /// OnPurchaseFailed also sends it, reusing whatever value the last validation left.
    /// </summary>
    private bool _is_sandbox_transaction;
    /// <summary>
    /// PlayerPrefs keys written by BuyProductID. ConsumeProduct reads the product id back, and
    /// SavePurchaseDataToServer reads the activity id and flag back.
    /// </summary>
    private string _productIdKey = "currentProductID";
    private string _isActivityKey = "purchaseIsActivity";
    private string _activityIdKey = "currentActivityID";

    /// <summary>
    /// Starts a real-money purchase. It records the context fields and their PlayerPrefs copies
    /// first, because ProcessPurchase and the later server calls do not receive them as arguments,
    /// and then asks the store controller to buy. A missing product or an uninitialized store ends
    /// here with a failure hint and sound; otherwise the outcome arrives through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    public void BuyProductID(string productId, bool isActivity, string activityId, bool isOutSideShop = false, ShopPackData shopPackData = null)
    {

        _shopPackData = shopPackData;
        _isActivity = isActivity;
        _activityId = activityId;
        _isOutSideShop = isOutSideShop;
        // Also copied into ShopDataManager, so code reading it there sees where this purchase was
        // started.
        MonoSingleton<ShopDataManager>.instance._isOutSideShop = isOutSideShop;
        // Set to true so that a new purchase shows its reward hints. A restore retry and a
        // completion after restart set it to false.
        _displayOrderResult = true;

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

        //制定促销特签
        List<ShopItem> list = MonoSingleton<ShopDataManager>.instance.GemDisplayList;
        // Scans the whole gem display list without breaking, so if an id appears twice the last
        // entry's promotionRate wins. A value of 0 means no promotion or no matching entry.
        float promotionRate = 0;
        for(int i=0; i < list.Count; i++)
        {
            ShopItem shopItem = list[i];
            if(shopItem.id == productId)
            {
                promotionRate = shopItem.promotionRate;
            }
        }

        // A sale price is a separate store product. For example, with productId "gem_a" and a
        // configured tag T, the id bought is "gem_a" followed by T. That combined id must also
        // have been registered from the catalogs, or WithID finds no product and the purchase
        // fails.
        if(_isActivity && promotionRate != 0)
        {
            string tag = GameConfig.GetValue<string>("shop_sale_gem_id_tag").ToString();
            _currentProductID = productId + tag; //productId_SG11 
        }
        else
        {
            _currentProductID = productId;
        }

        // Written before InitiatePurchase so the values outlast an app exit during the purchase.
        // The activity flag is stored as bool.ToString(), which gives "True" or "False";
        // SavePurchaseDataToServer compares the stored text against "True".
        PlayerPrefs.SetString(_productIdKey,_currentProductID);
        PlayerPrefs.SetString(_isActivityKey,_isActivity.ToString());
        PlayerPrefs.SetString(_activityIdKey,_activityId);

        Debugger.Log("IAPManager::BuyProductID = " + _currentProductID);

        // The lookup below uses _currentProductID, which may carry the sale tag, not the productId
        // passed by the caller.
        if(IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(_currentProductID);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if(product != null && product.availableToPurchase)
            {
                Debugger.Log(string.Format("[Dobble] Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the unavailability of the product.
                Debugger.Log("[Dobble] BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                MonoSingleton<LoadingManager>.instance.HideLoading();

                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1.0f,1,GlobalUIHint.EHintTextPos.CENTER,0.3f,0.5f,false);
                AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);

            }
        }
        else
        {
            Debugger.Log("[Dobble] BuyProductID FAIL. Not initialized.");

            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1.0f,1,GlobalUIHint.EHintTextPos.CENTER,0.3f,0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);

        }
    }

    /// <summary>
    /// Asks the Apple store to replay earlier transactions; restored products arrive through
    /// ProcessPurchase like new purchases. On other platforms it only logs, and before
    /// initialization it returns without doing anything.
    /// </summary>
    public void RestorePurchases()
    {
        Debugger.Log("IAPManager::RestorePurchases");
        // If Purchasing has not yet been set up ...
        if(!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting for initialization or retrying initialization.
            Debugger.Log("[Dobble] RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if(Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debugger.Log("[Dobble] RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debugger.Log("[Dobble] RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");


            });
        }
            // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debugger.Log("[Dobble] RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    private bool _displayOrderResult = true;

    /// <summary>
    /// Called by Unity IAP for each purchase or replayed transaction. For consumables on Android,
    /// iOS and macOS it starts ValidateGooglePlayPurchase as a coroutine and returns Complete
    /// without waiting for it. The store therefore treats the transaction as finished before the
    /// server has validated it, and the validation callbacks either grant the item or keep the
    /// receipt for a retry.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debugger.Log("ProcessPurchase");

        // Builds one multi-line log entry describing the product and its metadata; the receipt and
        // transactionID print "null" when they are absent.
        if(args != null && args.purchasedProduct != null)
        {
            Product product = args.purchasedProduct;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("product.availableToPurchase: {0}\n", product.availableToPurchase);
            sb.AppendFormat("product.definition.id: {0}\n", product.definition.id);
            sb.AppendFormat("product.definition.storeSpecificId: {0}\n", product.definition.storeSpecificId);
            sb.AppendFormat("product.definition.type: {0}\n", product.definition.type);
            sb.AppendFormat("product.hasReceipt: {0}\n", product.hasReceipt);
            sb.AppendFormat("product.receipt: {0}\n", product.receipt ?? "null");
            sb.AppendFormat("product.transactionID: {0}\n", product.transactionID ?? "null");

            if(product.metadata != null)
            {
                sb.AppendFormat("product.metadata.localizedTitle: {0}\n", product.metadata.localizedTitle);
                sb.AppendFormat("product.metadata.isoCurrencyCode: {0}\n", product.metadata.isoCurrencyCode);
                sb.AppendFormat("product.metadata.localizedDescription: {0}\n", product.metadata.localizedDescription);
                sb.AppendFormat("product.metadata.localizedPrice: {0}\n", product.metadata.localizedPrice);
                sb.AppendFormat("product.metadata.localizedPriceString: {0}\n", product.metadata.localizedPriceString);
            }

            Debugger.Log(sb.ToString());
        }


        // A consumable product has been purchased by this user.
        if(String.Equals(args.purchasedProduct.definition.type.ToString().ToLower(), kProductIDConsumable, StringComparison.Ordinal))
        {
            // Reached because ProductType.Consumable.ToString().ToLower() is "consumable", and
            // every product registered in InitializePurchasing is Consumable.
            Debugger.Log(string.Format("[Dobble] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDConsumable));

            // On any other platform, such as the editor, a consumable is acknowledged as Complete
            // without validation or granting.
            if(Application.platform == RuntimePlatform.Android 
                || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                try
                {
                    Debugger.Log("[Dobble] Receipt is valid begin");
                    // The same Google-style coroutine is started on iOS and macOS as well. It
                    // reads the signature and json fields from the receipt payload.
                    StartCoroutine(ValidateGooglePlayPurchase(args));

                }
                catch(IAPSecurityException)
                {
                    Debug.Log("[Dobble] Invalid receipt, not unlocking content");
                    return PurchaseProcessingResult.Complete;
                }
            }
        }
            // Or ... a non-consumable product has been purchased by this user.
        else if(String.Equals(args.purchasedProduct.definition.type.ToString().ToLower(), kProductIDNonConsumable, StringComparison.Ordinal))
        {
            // The non-consumable and subscription branches only log before returning Complete.
            Debug.Log(string.Format("[Dobble - non-consumable] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDNonConsumable));

        }
            // Or ... a subscription product has been purchased by this user.
        else if(String.Equals(args.purchasedProduct.definition.type.ToString().ToLower(), kProductIDSubscription, StringComparison.Ordinal))
        {
            Debugger.Log(string.Format("[Dobble - subscription] ProcessPurchase: PASS. Product: '{0}' '{1}'", args.purchasedProduct.definition.id, kProductIDSubscription));
        }
            // Or ... an unknown product has been purchased by this user.
        else
        {
            Debugger.Log(string.Format("[Dobble - unknown] ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Extracts the signature and the purchase JSON from the Unity IAP receipt, flags sandbox
    /// orders, and sends both to PlayFab's ValidateGooglePlayPurchase. The coroutine yields once
    /// and ends. The outcome is handled in the callbacks, which either grant the item or keep the
    /// receipt for RestoreValidate.
    /// </summary>
    private IEnumerator ValidateGooglePlayPurchase(PurchaseEventArgs args)
    {
        Debugger.Log("[Dobble] =========ValidateGooglePlayPurchase begin===========");
        Product product = args.purchasedProduct;

        Debugger.Log(string.Format("Product is valid {0}",product != null));

        Hashtable receipt = null;
        // The Unity IAP receipt is JSON with a "Payload" string, and that payload is itself JSON
        // holding "signature" and "json". Any missing key leaves signature or receiptjson as an
        // empty string.
        if(product.hasReceipt && !String.IsNullOrEmpty(product.receipt))
        {
            Debugger.Log(string.Format("hasReceipt {0}",true));
            receipt = JSON.JsonDecode(product.receipt) as Hashtable;
        }

        string signature = String.Empty;
        string receiptjson = String.Empty;
        if(receipt != null && receipt.ContainsKey("Payload"))
        {
            Debugger.Log("Find key PayLoad");
            string payloadjson = (string)receipt["Payload"];
            Hashtable payload = JSON.JsonDecode(payloadjson) as Hashtable;
            Debugger.Log(string.Format("PayLoad Hashtable {0}",payload != null));
            if(payload != null && payload.ContainsKey("signature"))
            {
                Debugger.Log("Find key signature");
                signature = (string)payload["signature"];
                Debugger.Log(string.Format("signature: {0}",signature));
            }

            if(payload != null && payload.ContainsKey("json"))
            {
                Debugger.Log("Find key json");
                 receiptjson = (string)payload["json"];
                Debugger.Log(string.Format("json: {0}",receiptjson));
            }
        }
        Debugger.Log(string.Format(">>Signature = \n{0}", signature));
        Debugger.Log(string.Format(">>Receiptjson = \n{0}", receiptjson));

        Hashtable receiptHashtable = JSON.JsonDecode(receiptjson) as Hashtable;
        //is sandbox or sales
        if(receiptHashtable.ContainsKey("orderId"))
        {
            string orderId = (string)receiptHashtable["orderId"];
            // An empty orderId counts as sandbox, and so does a receipt without an orderId. For
            // example, orderId "" gives true, while any non-empty id gives false.
            _is_sandbox_transaction = orderId.Length>0?false:true;
        }else
        {
            Debugger.Log("==============sandbox=========");
            _is_sandbox_transaction = true;
        }

        ValidateGooglePlayPurchaseRequest validateGoogleRequest = new ValidateGooglePlayPurchaseRequest();
        validateGoogleRequest.ReceiptJson = receiptjson;
        validateGoogleRequest.Signature = signature;
        // PlayFab takes the price in minor units: a localized price of 4.99 becomes 499, and the
        // cast truncates any fraction that remains.
        validateGoogleRequest.PurchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
        validateGoogleRequest.CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("ReceiptJson: {0}\n", receiptjson);
        sb.AppendFormat("Signature: {0}\n", signature);
        // The log prints the price truncated to whole units, so 4.99 shows as 4 while the request
        // carries 499.
        sb.AppendFormat("PurchasePrice: {0}\n", (uint)args.purchasedProduct.metadata.localizedPrice);
        sb.AppendFormat("CurrencyCode: {0}\n", args.purchasedProduct.metadata.isoCurrencyCode);

        Debugger.Log("[Dobble] request para::" + sb.ToString());

        ValidateGooglePlayPurchaseResult validateGoogleResult = null;
        PlayFabError error = null;

        // PlayFabClientAPI calls are asynchronous. Neither callback has run when the coroutine
        // reaches its yield, so the local result and error variables are filled only inside the
        // callbacks.
        PlayFabClientAPI.ValidateGooglePlayPurchase(validateGoogleRequest, (r) => {
            Debugger.Log("[Dobble] =========ValidateGooglePlayPurchase success===========");

            // Revenue analytics are sent only after PlayFab accepts the receipt. The source is
            // "launch_popup" for purchases made outside the shop and "shop" otherwise.
            MonoSingleton<AnalyticsLogger>.instance.LogShopItemFocus(MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,_isOutSideShop?"launch_popup":"shop",
                args.purchasedProduct.definition.storeSpecificId,
                (float) args.purchasedProduct.metadata.localizedPrice,
                MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode),
                1,
                args.purchasedProduct.metadata.isoCurrencyCode, 
                MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode),
                false, true, true, true,_isOutSideShop,_is_sandbox_transaction);

            var adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
            // Revenue is reported in the product's local price and currency, without conversion.
            adjustEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);

            validateGoogleResult = r;
            if(validateGoogleResult != null)
            {
                Debugger.Log("validateGoogleResult != null " + validateGoogleResult.ToString());
                if(validateGoogleResult.CustomData != null)
                {
                    Debugger.Log("validateGoogleResult.CustomData != null");
                    Debugger.Log(validateGoogleResult.CustomData.ToString());
                }else
                {
                    Debugger.Log("validateGoogleResult.CustomData == null ");
                }

            }

            // Grants and consumes the catalog item, removes the bought pack from the shop display,
            // and records the purchase with revenue in minor units. ConsumeProduct is a coroutine
            // that is not awaited, so the other two calls run while it is still in progress.
            StartCoroutine(ConsumeProduct(product));

            RemovePackFromShop();
            SavePurchaseDataToServer(product);

        }, (e) => {
            error = e;
            Debugger.Log("[Dobble] =========ValidateGooglePlayPurchase error"+ error.ToString());

            // On rejection nothing is granted, and the user sees the generic failure hint.
            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);
            //记录当前状态，用于恢复购买校验
            previousArgs = args;
            //app exit
            var restoreProductInfo = new RestoreProductInfo();
            // The receipt details are saved so that RestoreValidateGoogle can send the same
            // request again. Together with previousArgs, this covers a retry in the same session
            // and one after a restart. Two prices are kept: purchasePrice in minor units for the
            // request, and localizedPrice for the revenue that SavePurchaseDataToServer sends.
            restoreProductInfo.receiptjson = receiptjson;
            restoreProductInfo.signature = signature;
            restoreProductInfo.purchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
            restoreProductInfo.currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

            restoreProductInfo.storeSpecificId = args.purchasedProduct.definition.storeSpecificId;
            restoreProductInfo.localizedPrice = args.purchasedProduct.metadata.localizedPrice;

            // Saving the profile persists the receipt, so OnInitialized on the next launch sees a
            // non-empty receiptjson and retries.
            UserProfile.current.gameInfo.restoreProductInfo = restoreProductInfo;
            UserProfileManager.instance.Save();
            Debugger.Log("[Dobble] =========receiptjson = " + UserProfile.current.gameInfo.restoreProductInfo.receiptjson);

        },null);

        // A single yield; the coroutine does not wait for PlayFab.
        yield return null;
    }

    /// <summary>
    /// Set by the validation error callbacks and cleared after a successful retry. While it is set,
    /// the retry rebuilds its request from the original store receipt instead of the saved profile.
    /// </summary>
    public PurchaseEventArgs previousArgs = null;

    /// <summary>
    /// Retries the last failed validation, and it does so through the Google Play request path.
    /// </summary>
    public void RestoreValidate()
    {
        RestoreValidateGoogle();
    }
    /// <summary>
    /// Rebuilds a ValidateGooglePlayPurchase request and sends it, taking the data from
    /// previousArgs if the failure happened in this session, or else from the receipt saved in the
    /// profile. On success it grants the item with result hints suppressed, records revenue from
    /// the saved localizedPrice, and clears both retry sources.
    /// </summary>
    public void RestoreValidateGoogle()
    {
        Debugger.Log("[Dobble] =========RestoreValidateGoogle Begin===========");
        PurchaseEventArgs args;
        Product product = null;
        string receiptjson = String.Empty;
        string signature = String.Empty;
        uint purchasePrice = 0;
        string currencyCode = String.Empty;

        if(previousArgs != null)
        {
            args = previousArgs;
            product = args.purchasedProduct;

            Debugger.Log(string.Format("Product is valid {0}",product != null));

            Hashtable receipt = null;
            if(product.hasReceipt && !String.IsNullOrEmpty(product.receipt))
            {
                Debugger.Log(string.Format("hasReceipt {0}",true));
                receipt = JSON.JsonDecode(product.receipt) as Hashtable;
            }

            // A decodable receipt is present only when the failed purchase happened in the current
            // run; its payload is unpacked exactly as in ValidateGooglePlayPurchase.
            if(receipt != null)
            {
                Debugger.Log("From net connect, not exit app");
                if(receipt.ContainsKey("Payload"))
                {
                    Debugger.Log("Find key PayLoad");
                    string payloadjson = (string)receipt["Payload"];
                    Hashtable payload = JSON.JsonDecode(payloadjson) as Hashtable;
                    Debugger.Log(string.Format("PayLoad Hashtable {0}",payload != null));
                    if(payload != null && payload.ContainsKey("signature"))
                    {
                        Debugger.Log("Find key signature");
                        signature = (string)payload["signature"];
                        Debugger.Log(string.Format("signature: {0}",signature));
                    }

                    if(payload != null && payload.ContainsKey("json"))
                    {
                        Debugger.Log("Find key json");
                        receiptjson = (string)payload["json"];
                        Debugger.Log(string.Format("json: {0}",receiptjson));
                    }
                }
            }

            // Same minor-unit conversion as the first attempt, so 0.99 gives 99.
            purchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
            currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
        }else
        {
            Debugger.Log("From Restore app");
            // Cold-start path: only the profile copy survives a restart. It holds the signature,
            // receipt JSON, price and currency saved by the error callback.
            RestoreProductInfo op = UserProfile.current.gameInfo.restoreProductInfo;
            signature = op.signature;
            receiptjson = op.receiptjson;
            purchasePrice = op.purchasePrice;
            currencyCode = op.currencyCode;

            Debugger.Log(string.Format("restoreProductInfo signature = {0}, currencyCode{1}",signature, currencyCode));
        }

        ValidateGooglePlayPurchaseRequest validateGoogleRequest = new ValidateGooglePlayPurchaseRequest();
        validateGoogleRequest.ReceiptJson = receiptjson;
        validateGoogleRequest.Signature = signature;
        validateGoogleRequest.PurchasePrice = purchasePrice;
        validateGoogleRequest.CurrencyCode = currencyCode;

        ValidateGooglePlayPurchaseResult validateGoogleResult = null;
        PlayFabError error = null;

        PlayFabClientAPI.ValidateGooglePlayPurchase(validateGoogleRequest, (r) => {
            Debugger.Log("[Dobble] =========RestoreValidateGoogle success===========");
            validateGoogleResult = r;
            if(validateGoogleResult != null)
            {
                Debugger.Log("validateGoogleResult != null " + validateGoogleResult.ToString());
                if(validateGoogleResult.CustomData != null)
                {
                    Debugger.Log("validateGoogleResult.CustomData != null");
                    Debugger.Log(validateGoogleResult.CustomData.ToString());
                }else
                {
                    Debugger.Log("validateGoogleResult.CustomData == null ");
                }

            }

            // Suppresses the gold, gem and card hints, the box screens and the mission panel at
            // the end of ConsumeProduct for this retried purchase.
            _displayOrderResult = false;
            // A Product may not exist after a restart, so the store-specific id saved at failure
            // time is passed instead. ConsumeProduct then uses that id as both the catalog key and
            // _currentProductID.
            StartCoroutine(ConsumeProduct(null, UserProfile.current.gameInfo.restoreProductInfo.storeSpecificId));

            RemovePackFromShop();
            // Revenue is rebuilt from the saved localizedPrice, because there is no Product to
            // read it from; for example, 1.99 gives 199.
            SavePurchaseDataToServer(null, (int)(UserProfile.current.gameInfo.restoreProductInfo.localizedPrice * 100));

            // Clearing both retry sources ends the retry for this purchase, so the next
            // OnInitialized does not pick it up again.
            previousArgs = null;
            UserProfile.current.gameInfo.restoreProductInfo = new RestoreProductInfo();

        }, (e) => {
            error = e;
            Debugger.Log("[Dobble] =========RestoreValidateGoogle error"+ error.ToString());

            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);

        },null);
    }

    /// <summary>
    /// Drops the pack whose id equals _activityId from the shop's display list. If a pack was
    /// removed and a shop scene is open, the shop content is rebuilt. With no matching pack, or a
    /// null _activityId, nothing changes.
    /// </summary>
    public void RemovePackFromShop()
    {
        Debugger.Log("================RemovePackFromShop");
        //release pack from shop
        List<ShopPackData> packDisplayList = MonoSingleton<ShopDataManager>.instance.PackDisplayList;
        ShopPackData shopPackData = null;
        // No break, so if several packs share the id, the last match is the one removed.
        for(int i = 0; i < packDisplayList.Count; i++)
        {
            ShopPackData data = packDisplayList[i];
            if(data.id == _activityId)
            {
                shopPackData = data;
            }
        }

        if(shopPackData != null)
        {
            Debugger.Log("================packDisplayList.Count = " + packDisplayList.Count);
            packDisplayList.Remove(shopPackData);
        }

        // FindObjectOfType searches the loaded scene objects, so the rebuild happens only while
        // the shop UI is present.
        UISceneShop _uiSceneShop = (UISceneShop)FindObjectOfType(typeof(UISceneShop));
        if(_uiSceneShop != null && shopPackData != null)
        {
            _uiSceneShop.RemoveAllGO();
            _uiSceneShop.GenerateShopContent();
        }

    }


    /// <summary>
    /// Reports the finished purchase to the game server. With a product, revenue is the product's
    /// price in minor units; without one, it is the revenue argument, such as 199 from a restore.
    /// If _activityId is null, the activity context is first read back from PlayerPrefs.
    /// </summary>
    private void SavePurchaseDataToServer(Product product = null, int revenue = 0)
    {
        Debugger.Log(string.Format("================SavePurchaseDataToServer product = {0} _activityId = {1}",product,_activityId));
        //in case of can't get activityID
        if(_activityId == null)
        {
            // Both values come from the PlayerPrefs writes in BuyProductID. A stored "True"
            // restores the flag as true, and any other text restores it as false.
            if(PlayerPrefs.HasKey(_activityIdKey))
            {
                _activityId = PlayerPrefs.GetString(_activityIdKey);
                Debugger.Log("_lastActivityId = " + _activityId);
            }

            if(PlayerPrefs.HasKey(_isActivityKey))
            {
                _isActivity = PlayerPrefs.GetString(_isActivityKey) == "True"? true:false;
                Debugger.Log("_lastIsActivity = " + _isActivity);
            }
        }

        // Example: a product priced 2.49 gives 249; with no product, the revenue argument passes
        // through unchanged, defaulting to 0.
        int localRevenue = product == null ? revenue : (int)(product.metadata.localizedPrice * 100);
        StartCoroutine(SaveIAPPurchaseData(localRevenue, _isActivity, _activityId));
    }

    /// <summary>
    /// Removes the pack of the given activity and reports it as an activity purchase with zero
    /// revenue, without any store call or item grant.
    /// </summary>
    public void RepairPurchaseDataToServer(string activityId)
    {
        _activityId = activityId;
        RemovePackFromShop();

        StartCoroutine(SaveIAPPurchaseData(0, true, activityId));
    }

    /// <summary>
    /// Entry point for packs paid with in-game currency. There is no store purchase or receipt
    /// validation, only the grant path of ConsumeProduct, with the pack's contents taken from
    /// _shopPackData.
    /// </summary>
    public void BuyPackerSuccess(ShopItem shopItem,ShopPackData shopPackData)
    {
        _shopPackData = shopPackData;
        StartCoroutine(ConsumeProductByPackID(shopItem));
    }

    /// <summary>
    /// Sets the activity context from the shop item and starts ConsumeProduct without waiting for
    /// it. After one frame it removes the pack and reports the purchase; because no product and no
    /// revenue are passed, SavePurchaseDataToServer sends revenue 0.
    /// </summary>
    private IEnumerator ConsumeProductByPackID(ShopItem shopItem)
    {
        _activityId = shopItem.ActivityId;
        _isActivity = true;
        _currentProductID = shopItem.id;
        Debugger.Log("ConsumeProductByPackID packId = " + _currentProductID);

        // Passing shopItem marks this as a currency purchase, which changes the analytics source
        // and the daily mission that ConsumeProduct updates.
        StartCoroutine(ConsumeProduct(null,_currentProductID,shopItem));
        yield return null;
        RemovePackFromShop();
        SavePurchaseDataToServer();
    }

    /// <summary>
    /// Grants and consumes a purchased catalog item on the game server, then shows the result. It
    /// derives the gold and gems added by comparing the server inventory with the local profile,
    /// unlocks pack cards, applies the inventory locally, and uses up bundled unlimited-energy
    /// items and boxes. It then consumes the item itself, updates daily missions, and shows hints
    /// and dialogs unless _displayOrderResult is false. Any server error stops the coroutine at
    /// that step.
    /// </summary>
    private IEnumerator ConsumeProduct(Product product = null,string productID = "",ShopItem shopItem = null)
    {
        string storeSpecificId = string.Empty;
        int goldNum = 0;
        int gemNum = 0;
        int dobbleNum = 0;
        int powerNum = 0;

        // Box results are collected per call; clearing them here keeps boxes from an earlier
        // purchase from being shown again.
        boxsListForDisplay.Clear();
        boxNameList.Clear();

        List<ItemInfo> boxItemsForDispaly = null;

        Debugger.Log(String.Format("Consume Product {0}, productID {1}", product, productID));
        // Without a Product, as for a restore or a currency pack, the given id serves as both
        // storeSpecificId and _currentProductID.
        if(product == null)
        {
            storeSpecificId = productID;
            _currentProductID = productID;
        }else
        {
            storeSpecificId = product.definition.storeSpecificId;
        }

        Debugger.Log("_currentProductID = " + _currentProductID);
        //same app not exit
        if(_currentProductID == null)
        {
            // A null _currentProductID means BuyProductID did not run in this session, so the
            // purchase is being completed after a restart. Result display is suppressed, and the
            // id saved by BuyProductID is used instead.
            _displayOrderResult = false;
            if(PlayerPrefs.HasKey(_productIdKey))
            {
                _currentProductID = PlayerPrefs.GetString(_productIdKey);
                Debugger.Log("_lastProductID = " + _currentProductID);
            }
        }

        // 道具表id是CatalogItem表里的StoreSpecificId  
        // 目前使用Google/Apple表的productId为id，与CatalogItem表里的StoreSpecificId一致。
        Dictionary<string, CatalogItem> catalogItemDic = null;

        // Special items are looked up in the special catalog, and all others in the catalog of the
        // running platform. The key checked here is _currentProductID, while the lookup below uses
        // storeSpecificId.
        if(MonoSingleton<ShopDataManager>.instance.specialCatalogItemDic.ContainsKey(_currentProductID))
        {
            catalogItemDic = MonoSingleton<ShopDataManager>.instance.specialCatalogItemDic;
            Debugger.Log("catalogItemDic is ShopDataManager.instance.specialCatalogItemDic" + storeSpecificId);
        }else
        {
            catalogItemDic = Application.platform == RuntimePlatform.Android ? MonoSingleton<ShopDataManager>.instance.gooaleCatalogItemDic : MonoSingleton<ShopDataManager>.instance.appleCatalogItemDic;
        }

        Debugger.Log("storeSpecificId=" + storeSpecificId);

        CatalogItem itemInfo = null;
        // An item missing from the chosen catalog stops the grant before any server call.
        if(!catalogItemDic.TryGetValue(storeSpecificId, out itemInfo))
        {
            Debugger.Log("Catalog item not found!");
            yield break;
        }

        // 2-1. Update user inventory
        Debugger.Log("Begin update inventory");
        GetInventoryParameter giParam = new GetInventoryParameter();

        // The server inventory fetched after the store purchase is the reference for what was
        // granted.
        AsyncResult<GetInventoryParameter, GetInventoryResult, NetError> giAsync = MonoSingleton<NetworkManager>.instance.SendMessage<IGetInventoryAPI, GetInventoryParameter, GetInventoryResult>(giParam);
        yield return StartCoroutine(giAsync);
        Debugger.Log("End update inventory");

        if(giAsync.hasError)
        {
            Debugger.Log(string.Format("Get user inventory failed with error {0}", giAsync.error.message));
            yield break;
        }

        List<ItemInfo> items = new List<ItemInfo>();
        ItemInfo item = null;
        // Only non-null currencies are listed. gemNum and goldNum are computed before UpdateItems
        // changes the profile, so they hold the amount added: 50 gems locally and 150 on the
        // server give gemNum 100.
        if(giAsync.result.gem != null)
        {
            item = new ItemInfo();
            item.id = "HC";
            item.type = ItemType.Gem;
            item.count = giAsync.result.gem != null ? giAsync.result.gem.Value : -1;
            if(item.count >= 0)
            {
                items.Add(item);
            }
            gemNum = item.count - UserProfile.current.gameInfo.gem;
        }
        if(giAsync.result.gold != null)
        {
            item = new ItemInfo();
            item.id = "SC";
            item.type = ItemType.Gold;
            item.count = giAsync.result.gold != null ? giAsync.result.gold.Value : -1;
            if(item.count >= 0)
            {
                items.Add(item);
            }
            goldNum = item.count - UserProfile.current.gameInfo.gold;
        }
        // Online energy is applied to the profile but is not counted for the result hints.
        if(giAsync.result.onlineEnergy != null)
        {
            item = new ItemInfo();
            item.id = "OE";
            item.type = ItemType.OnlineEnergy;
            item.count = giAsync.result.onlineEnergy != null ? giAsync.result.onlineEnergy.Value : -1;
            if(item.count >= 0)
            {
                items.Add(item);
            }
        }

        //Update cards's amount
        if(giAsync.result.inventoryItems != null && _shopPackData != null)
        {
            // Runs only when a pack is held, as set by the last BuyProductID or BuyPackerSuccess
            // call.
            List<PackItem> packItemList = _shopPackData.itemList;
            for(int i = 0; i < packItemList.Count; i++)
            {
                PackItem packItem = packItemList[i];
                if(packItem.type == ShopItem.EItemType.DOBBLECARD)
                {
                    Debugger.Log("==========packItem.icon = " + packItem.icon);
                    DobbleCardTemplateInfo info = null;
                    // Card templates are keyed by the pack item's icon. A card the player does not
                    // own yet is added at level 1 and queued for the new-unlock dialog through
                    // OnDobbleUnlocked.
                    if(GamePlayDataManager.instance.dobbleCardInfos.TryGetValue(packItem.icon,out info))
                    {
                        Debugger.Log("==========DobbleCardTemplateInfo");
                        if(!UserProfile.current.gameInfo.dobbleInfos.ContainsKey(info.dobbleId))
                        {
                            var dobbleInfo = new DobbleInfo(String.Empty, 1);
                            dobbleInfo.id = info.dobbleId;
                            dobbleInfo.level = 1;
                            UserProfile.current.gameInfo.dobbleInfos.Add(dobbleInfo.id, dobbleInfo);
                            Debugger.Log("==========OnDobbleUnlocked");
                            OnDobbleUnlocked(new EventBase(String.Empty, info.dobbleId));
                        }
                    }
                    // Assigned rather than added, so when there are several dobble card entries,
                    // the count of the last one is kept.
                    dobbleNum = packItem.count;


                    // Without a shopItem the card came from a real-money purchase; with one, it
                    // came from a pack paid in game currency.
                    AnalyticsLogger.EItemFrom itemFrom = shopItem == null?AnalyticsLogger.EItemFrom.IAP:AnalyticsLogger.EItemFrom.PAYING_PACK;
                    bool isRealCurrency = shopItem == null?true:false;
                    // The time parts are appended as plain numbers without padding, so 9:05:07.042
                    // gives "95742" after the account id.
                    string tx_id_card = "IAP_to_card_" + UserProfile.current.account.id +"_" 
                        + DateTime.Now.Hour +DateTime.Now.Minute +DateTime.Now.Second + DateTime.Now.Millisecond;
                    MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player",
                        true,
                        AnalyticsLogger.EContext.SHOP,
                        itemFrom,
                        AnalyticsLogger.EItemTo.INVENTORY,
                        null,
                        MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
                        ItemTypeUtilty.GetItemUni(info.id),
                        isRealCurrency,
                        ItemTypeUtilty.GetItemUni(info.id),
                        "DobbleCard",
                        dobbleNum,
                        tx_id_card);

                }
                // Power cards follow the same steps as dobble cards, with their own template
                // table, unlock callback and count.
                if(packItem.type == ShopItem.EItemType.POWERCARD)
                {
                    Debugger.Log("==========packItem.icon = " + packItem.icon);
                    PowerCardTemplateInfo info = null;
                    if(GamePlayDataManager.instance.powerCardInfos.TryGetValue(packItem.icon,out info))
                    {
                        Debugger.Log("==========PowerCardTemplateInfo");
                        if(!UserProfile.current.gameInfo.powerInfos.ContainsKey(info.powerId))
                        {
                            var powerInfo = new PowerInfo(String.Empty, 1);
                            powerInfo.id = info.powerId;
                            powerInfo.level = 1;
                            UserProfile.current.gameInfo.powerInfos.Add(powerInfo.id, powerInfo);
                            Debugger.Log("==========OnPowerUnlocked");
                            OnPowerUnlocked(new EventBase(String.Empty, info.powerId));
                        }
                    }
                    powerNum = packItem.count;

                    AnalyticsLogger.EItemFrom itemFrom = shopItem == null?AnalyticsLogger.EItemFrom.IAP:AnalyticsLogger.EItemFrom.PAYING_PACK;
                    bool isRealCurrency = shopItem == null?true:false;
                    string tx_id_card = "IAP_to_card_" + UserProfile.current.account.id +"_" 
                        + DateTime.Now.Hour +DateTime.Now.Minute +DateTime.Now.Second + DateTime.Now.Millisecond;
                    MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player",
                        true,
                        AnalyticsLogger.EContext.SHOP,
                        itemFrom,
                        AnalyticsLogger.EItemTo.INVENTORY,
                        null,
                        MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
                        ItemTypeUtilty.GetItemUni(info.id),
                        isRealCurrency,
                        ItemTypeUtilty.GetItemUni(info.id),
                        "PowerCard",
                        powerNum,
                        tx_id_card);
                }
            }
        }

        // Builds a log line of every currency and its count, such as "HC x 150SC x 900" with no
        // separator between entries.
        StringBuilder sb = new StringBuilder();
        for(int i = 0; i < items.Count; i++)
        {
            sb.AppendFormat("{0} x {1}", items[i].id, items[i].count);
        }
        Debugger.Log(sb.ToString());

        Debugger.Log(String.Format("Before Gem: {0}", UserProfile.current.gameInfo.gem));
        // UpdateItems sets the gem, gold and energy totals from the server values. After this, the
        // deltas computed above can no longer be derived from the profile.
        UserProfileManager.instance.UpdateItems(items);
        // Replaces the local inventory entries with the server list, which the energy and box
        // lookups below then search.
        UserProfileManager.instance.UpdateInventory(giAsync.result.inventoryItems.Values);
        UserProfileManager.instance.Save();
        Debugger.Log(String.Format("After Gem: {0}", UserProfile.current.gameInfo.gem));

        //Unlimited Energy
        // Find all unlimited energyItems
        List<string> energyIds = itemInfo.Bundle.BundledItems.FindAll(o => o.StartsWith("Unlimited_Energy"));
        // Pairs each bundled id starting with "Unlimited_Energy" with the first inventory entry of
        // that id; ids not found in the inventory are skipped.
        List<InventoryItem> energyItems = null;
        if(energyIds != null && energyIds.Count > 0)
        {
            energyItems = new List<InventoryItem>();
            for(int i = 0; i < energyIds.Count; ++i)
            {
                foreach(KeyValuePair<string, InventoryItem> pair in UserProfile.current.gameInfo.inventoryItems)
                {
                    if(pair.Value.id == energyIds[i])
                    {
                        energyItems.Add(pair.Value);
                        break;
                    }
                }
            }
        }

        if(energyItems != null && energyItems.Count > 0)
        {
            for(int i = 0; i < energyItems.Count; ++i)
            {
                var energyItem = energyItems[i];
                // Energy items are looked up in EnergyCatalogItemDic. Their TIME custom field is
                // parsed as a long with Int64.Parse, which throws on non-numeric text, and the
                // value is passed to BuyUnlimitedEnergy before the item is consumed on the server.
                CatalogItem catalogItem = MonoSingleton<ShopDataManager>.instance.EnergyCatalogItemDic[energyItem.id];
                //Get time from custom_data
                var customData = LitJson.JsonMapper.ToObject(catalogItem.CustomData);
                if(customData.Keys.Contains("TIME"))
                {
                    string strTime = (string)customData["TIME"];
                    long time = Int64.Parse(strTime);
                    MonoSingleton<EnergyManager>.instance.BuyUnlimitedEnergy(time);
                }

                //Consume item
                ConsumeItemParameter para = new ConsumeItemParameter();
                para.uid = energyItem.uid;
                para.id = energyItem.id;
                // The full count is consumed, so after this call none of this item remains in the
                // server inventory.
                para.count = energyItem.count;

                AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> asyncEnergyItem = MonoSingleton<NetworkManager>.instance.SendMessage<IConsumeItemAPI, ConsumeItemParameter, ConsumeItemResult>(para);
                yield return StartCoroutine(asyncEnergyItem);

                // A failure here ends the grant before the boxes and the main item are handled,
                // and shows the generic failure hint.
                if(asyncEnergyItem.hasError)
                {
                    MonoSingleton<LoadingManager>.instance.HideLoading();
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
                    AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);
                    Debugger.Log(String.Format("Consume item failed! with error {0}", asyncEnergyItem.error.message));
                    yield break;
                }

                UserProfileManager.instance.UpdateInventory(new List<InventoryItem>(){ asyncEnergyItem.result.item });
                UserProfileManager.instance.Save();
                Debug.Log(String.Format("Consume item success!"));

                MonoSingleton<LoadingManager>.instance.HideLoading();
            }
        }


        // Bundled boxes are the ids starting with "Bx", matched against the inventory in the same
        // way as the energy items.
        List<string> boxIds = itemInfo.Bundle.BundledItems.FindAll(o => o.StartsWith("Bx"));
        List<InventoryItem> boxItems=null;
        if(boxIds!= null && boxIds.Count>0)
        {
            boxItems = new List<InventoryItem>();
            for(int i = 0; i < boxIds.Count; ++i)
            {
                foreach(KeyValuePair<string, InventoryItem> pair in UserProfile.current.gameInfo.inventoryItems)
                {
                    if(pair.Value.id == boxIds[i])
                    {
                        boxItems.Add(pair.Value);
                        break;
                    }
                }
            }
        }

        if(boxItems != null && boxItems.Count > 0)
        {
            for(int i = 0; i < boxItems.Count; ++i)
            {
                InventoryItem boxItem = boxItems[i];
                OpenRewardBoxParameter obParam = new OpenRewardBoxParameter();
                obParam.uid = boxItem.uid;
                obParam.id = boxItem.id;
                Debugger.Log(String.Format("=========boxItem.uid = {0}, boxItem.id = {1}",boxItem.uid,boxItem.id));
                // The box type comes from the id text: "Platinum" maps to Gold, "Silver" to
                // Silver, "Bronze" to Copper, and anything else stays Normal. An id containing
                // "Silver" therefore opens as a Silver box.
                UIControlBox.EBoxType tempBoxType = UIControlBox.EBoxType.Normal;
                if(obParam.id.Contains("Platinum"))
                {
                    tempBoxType = UIControlBox.EBoxType.Gold;
                }else if(obParam.id.Contains("Silver"))
                {
                    tempBoxType = UIControlBox.EBoxType.Silver;

                }else if(obParam.id.Contains("Bronze"))
                {
                    tempBoxType=UIControlBox.EBoxType.Copper;
                }

                // Boxes are opened one after another. A failed open stops the coroutine, so later
                // boxes and the main item stay unconsumed.
                var opAsync = MonoSingleton<NetworkManager>.instance.SendMessage<IOpenRewardBoxAPI, OpenRewardBoxParameter, OpenRewardBoxResult>(obParam);
                yield return StartCoroutine(opAsync);

                if(opAsync.hasError)
                {
                    Debugger.Log(String.Format("Open box failed!"));
                    yield break;
                }
                Debugger.Log(String.Format("Open box success!"));

                InventoryItem it = new InventoryItem();
                it.uid = boxItem.uid;
                it.id = boxItem.id;
                // Lowers the local box count by one to match the box just opened, so 2 becomes 1.
                it.count = boxItem.count-1;
                UserProfileManager.instance.UpdateInventory(new List<InventoryItem>(){it});


                var itemDes2 = new StringBuilder();
                foreach(var info in opAsync.result.rewardItems)
                {
                    var desc = string.Format("=====id = {0}, type = {1}, count = {2} | ", info.id, info.type, info.count);
                    itemDes2.Append(desc);
                }
                Debugger.Log(itemDes2.ToString());

                // The two display lists are filled together, so index i of each list belongs to
                // the same box for OpenBox.
                boxsListForDisplay.Add(opAsync.result.rewardItems);
                boxNameList.Add(tempBoxType);

                boxItemsForDispaly = opAsync.result.items;
                // The gold in the box result is a total. Its difference from the local gold, taken
                // before UpdateItems, is the amount the box added: 1000 locally and 1500 returned
                // give 500.
                int goldNumInBox = 0;
                foreach(ItemInfo tempItemInfo in boxItemsForDispaly)
                {
                    switch(tempItemInfo.type)
                    {
                        case ItemType.Gold:
                            goldNumInBox = tempItemInfo.count - UserProfile.current.gameInfo.gold;
                            break;
                        case ItemType.DobbleCard:
                            break;
                        case ItemType.PowerCard:
                            break;
                    }
                }
                // Registered so that unlocks raised while the box results are applied reach the
                // new-unlock lists.
                EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
                EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);

                UserProfileManager.instance.UpdateItems(opAsync.result.items);
                UserProfileManager.instance.UpdateInventory(opAsync.result.inventoryItems);
                foreach(ItemInfo tempItemInfo in boxItemsForDispaly)
                {
                    switch(tempItemInfo.type)
                    {
                        case ItemType.Gold:
                            // Done after UpdateItems, so the profile keeps the total while
                            // opAsync.result.items afterwards holds the gain, 500 in the example
                            // above.
                            tempItemInfo.count = goldNumInBox;
                            break;
                        case ItemType.DobbleCard:
                            break;
                        case ItemType.PowerCard:
                            break;
                    }
                }

            }
        }

        // 2-2. Find first item that equals storeSpecificId
        InventoryItem targetItem = null;

        // Finds the catalog item itself in the fetched inventory. There is no break, so the last
        // entry with that id is used.
        foreach(KeyValuePair<string, InventoryItem> pair in giAsync.result.inventoryItems)
        {
            if(pair.Value.id == storeSpecificId)
            {
                targetItem = pair.Value;
            }
        }

        // A missing or empty stack stops here, before missions and result hints; a purchase whose
        // item is already gone from the inventory ends at this point.
        if(targetItem == null || targetItem.count == 0)
        {
            Debugger.Log("target item not found");
            yield break;
        }

        // 2-3. Call consume
        Debugger.Log(String.Format("Begin ConsumeItem"));
        IConsumeItemAPI ciApi = NetAPI.GetAPI<IConsumeItemAPI>();
        ConsumeItemParameter ciParam = new ConsumeItemParameter();
        ciParam.uid = targetItem.uid;
        ciParam.id = targetItem.id;
        // The entire stack is consumed in one call.
        ciParam.count = targetItem.count;

        AsyncResult<ConsumeItemParameter, ConsumeItemResult, NetError> ciAsync = MonoSingleton<NetworkManager>.instance.SendMessage<IConsumeItemAPI, ConsumeItemParameter, ConsumeItemResult>(ciParam);
        yield return StartCoroutine(ciAsync);

        if(ciAsync.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);
            Debugger.Log(String.Format("Consume item failed! with error {0}", ciAsync.error.message));
            yield break;
        }

        // The item returned by the server replaces the local entry.
        UserProfileManager.instance.UpdateInventory(new List<InventoryItem>(){ ciAsync.result.item });
        UserProfileManager.instance.Save();
        Debug.Log(String.Format("Consume item success!"));

        MonoSingleton<LoadingManager>.instance.HideLoading();
        Debugger.Log(String.Format("End ConsumeItem"));

		// Collects the mission messages from the UpdateMission calls for the task message panel
		// shown at the end.
		List<string> dailyMissionMessages = new List<string>();
		if (shopItem != null)
		{
			// Pack purchases count toward the gold or gem mission according to their cost type,
			// and other cost types update no mission. Real-money purchases count toward the
			// real-money mission.
			switch(shopItem.costType)
			{
				case ShopItem.ECostType.GOLD:
					MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.make_x_purchase_with_gold,DailyMissonController.ECompareType.None, 0,"-1",1, dailyMissionMessages, true);
					break;

				case ShopItem.ECostType.GEM:
					MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.make_x_purchase_with_gem,DailyMissonController.ECompareType.None, 0,"-1",1, dailyMissionMessages, true);
					break;
			}
		}
		else
		{
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.make_x_purchase_with_real_money,DailyMissonController.ECompareType.None, 0,"-1",1, dailyMissionMessages, true);
		}

        MonoSingleton<LoadingManager>.instance.HideLoading();

        // The block stays up while the hints play in sequence and is lowered at the end.
        MonoSingleton<LoadingManager>.instance.ShowBlock();

        // Retries from RestoreValidateGoogle and completions after a restart stop here, so no
        // hints, box screens or mission panel appear for them.
        if(_displayOrderResult == false)
        {
            yield break;
        }

        
        // Each hint is followed by a 1.5 second wait so the next hint does not replace it
        // immediately.
        if (goldNum > 0)
        {
            string tx_id_iap = "IAP_to_gold_" + UserProfile.current.account.id +"_" 
                + DateTime.Now.Hour +DateTime.Now.Minute +DateTime.Now.Second + DateTime.Now.Millisecond;
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player",
                false,
                AnalyticsLogger.EContext.SHOP,
                AnalyticsLogger.EItemFrom.IAP,
                AnalyticsLogger.EItemTo.GAME,
                null,
                MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
                "gold",true,
                "softcurrency",
                "softcurrency",
                (float)goldNum,
                tx_id_iap);


            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGOLD"), goldNum),1.0f,1,GlobalUIHint.EHintTextPos.CENTER,0.3f,0.5f,false);
            yield return new WaitForSeconds(1.5f);
        }

        if (gemNum > 0)
        {
            string tx_id_iap = "IAP_to_gem_" + UserProfile.current.account.id + "_"
                + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player",
                true,
                AnalyticsLogger.EContext.SHOP,
                AnalyticsLogger.EItemFrom.IAP,
                AnalyticsLogger.EItemTo.GAME,
                null,
                MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
                "gems",true,
                "hardcurrency",
                "hardcurrency",
                (float)gemNum,
                tx_id_iap);

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGEMS"), gemNum),1.0f,1,GlobalUIHint.EHintTextPos.CENTER,0.3f,0.5f,false);
            yield return new WaitForSeconds(1.5f);
        }


        // Cards update the buy-cards mission with dobbleNum + powerNum, so 3 + 2 gives 5.
        if(dobbleNum > 0 || powerNum>0)
        {
            MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.buy_x_cards,DailyMissonController.ECompareType.None,0,"-1",dobbleNum + powerNum,dailyMissionMessages, true);

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_SHOP_GETCARD"), dobbleNum + powerNum),1.0f,1,GlobalUIHint.EHintTextPos.CENTER,0.3f,0.5f,false);
            yield return new WaitForSeconds(1.5f);
        }

        // Box screens take priority; the unlock dialog opens only when no box is waiting.
        if (boxsListForDisplay.Count > 0)
        {
            OpenBox();
        }
        else
        {
            // The unlock lists are filled by OnDobbleUnlocked and OnPowerUnlocked, and the sync
            // sends the new cards to the server.
            if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
            {
                MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked");
                StartCoroutine(SyncdataAfterUnlock());
            }
        }

        // Shows the mission progress collected above in the task panel.
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionMessages);
        MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();


        MonoSingleton<LoadingManager>.instance.HideBlock();
    }

    /// <summary>
    /// Reward lists of opened boxes waiting to be shown. The list runs parallel to boxNameList and
    /// is taken from the front by OpenBox.
    /// </summary>
    public List<List<ItemInfo>> boxsListForDisplay = new List<List<ItemInfo>>(); //for iap open box 
    /// <summary>
    /// Box type for the entry at the same index in boxsListForDisplay.
    /// </summary>
    public List<UIControlBox.EBoxType> boxNameList = new List<UIControlBox.EBoxType>(); //for iap open box 

    /// <summary>
    /// Shows the first waiting box in the open-box screen and logs each of its rewards. Both
    /// display lists must be non-empty, because index 0 is read without a check; ConsumeProduct
    /// calls this only when boxsListForDisplay has entries.
    /// </summary>
    public void OpenBox()
    {
        Debugger.Log("boxsListForDisplay.Count = " + boxsListForDisplay.Count);
        List<ItemInfo> tempItemInfoList = boxsListForDisplay[0];
        UIControlBox.EBoxType eBoxType = boxNameList[0];
        // Removing the front pair keeps the two lists aligned for the next call.
        boxsListForDisplay.Remove(tempItemInfoList);
        boxNameList.Remove(eBoxType);

        var ret = MonoSingleton<UIManager>.instance.Open("UISceneOpenBox") as UISceneOpenBox;
        ret.BoxType = UISceneOpenBox.EBoxType.ShopBox;

        ret.Init(tempItemInfoList,eBoxType);

        //anylazy
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP,AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
            AnalyticsLogger.ENavActionType.NA,AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA, null, false,null,null);


        string tx_id_iap = "IAP_to_box_" + UserProfile.current.account.id +"_" 
            + DateTime.Now.Hour +DateTime.Now.Minute +DateTime.Now.Second + DateTime.Now.Millisecond;
        // Normal boxes keep this bronze context, because the switch has no case for them.
        AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GACHA_SHOP_BRONZE;
        switch (eBoxType)
        {
            case UIControlBox.EBoxType.Copper:
                context = AnalyticsLogger.EContext.GACHA_SHOP_BRONZE;
                break;
            case UIControlBox.EBoxType.Silver:
                context = AnalyticsLogger.EContext.GACHA_SHOP_SILVER;
                break;
            case UIControlBox.EBoxType.Gold:
                context = AnalyticsLogger.EContext.GACHA_SHOP_GOLD;
                break;
        }

        // One analytics record per reward, all sharing the transaction id built above.
        foreach (ItemInfo itemInfo in tempItemInfoList)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player",
                true,
                context,
                AnalyticsLogger.EItemFrom.IAP,
                AnalyticsLogger.EItemTo.INVENTORY,
                null,
                MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,
                ItemTypeUtilty.GetItemUni(itemInfo.id),
                true,
                ItemTypeUtilty.GetItemUni(itemInfo.id),
                ItemTypeUtilty.GetItemType(itemInfo.id).ToString(),
                itemInfo.count,
                tx_id_iap);
        }

    }


    /// <summary>
    /// iOS counterpart of the Google validation. The receipt's Payload is sent to PlayFab's
    /// ValidateIOSReceipt as the receipt data, with the price in minor units. Success and failure
    /// are handled as in ValidateGooglePlayPurchase, including saving the payload for a retry.
    /// </summary>
    private IEnumerator ValidateIOSPurchase(PurchaseEventArgs args)
    {
        Debugger.Log("[Dobble] =========ValidateIOSPurchase begin===========");
        ValidateIOSReceiptRequest validateIOSRequest = new ValidateIOSReceiptRequest();
        Product product = args.purchasedProduct;

        Hashtable receipt = null;
        if(product.hasReceipt && !String.IsNullOrEmpty(product.receipt))
        {
            Debugger.Log(string.Format("hasReceipt {0}", true));
            receipt = JSON.JsonDecode(product.receipt) as Hashtable;
        }

        string payloadjson = String.Empty;
        if(receipt != null)
        {
            if(receipt.ContainsKey("Payload"))
            {
                Debugger.Log("Find key PayLoad");
                payloadjson = (string)receipt["Payload"];
            }

        }
        // The payload is base64; its ASCII text is searched for "Sandbox" to flag test purchases.
        byte[] data = System.Convert.FromBase64String(payloadjson);
        string receiptString = Encoding.ASCII.GetString(data);
        //validate if sandbox purase
        Debugger.Log("****receiptString 64 ="+receiptString);
        // IndexOf returns -1 when the text is absent and 0 when it is at the very start, so only a
        // match after the first character sets the flag.
        if(receiptString.IndexOf("Sandbox")>0)
        {
            _is_sandbox_transaction = true;
        }else
        {
            _is_sandbox_transaction = false;
        }

        Debugger.Log("****payloadjson =" + payloadjson);

        // fill in iOS parameter
        validateIOSRequest.ReceiptData = payloadjson;
        // An int here, where the Google request uses a uint; 2.99 becomes 299.
        validateIOSRequest.PurchasePrice = (int)(args.purchasedProduct.metadata.localizedPrice * 100);
        validateIOSRequest.CurrencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("ReceiptJson: {0}\n", args.purchasedProduct.receipt);
        sb.AppendFormat("PurchasePrice: {0}\n", (int)args.purchasedProduct.metadata.localizedPrice);
        sb.AppendFormat("CurrencyCode: {0}\n", args.purchasedProduct.metadata.isoCurrencyCode);

        Debugger.Log("[Dobble] request para::" + sb.ToString());

        ValidateIOSReceiptResult validateIOSResult = null;

        PlayFabError error = null;

        // As on Google Play, analytics, revenue tracking and the grant all wait for PlayFab's
        // acceptance of the receipt.
        PlayFabClientAPI.ValidateIOSReceipt(validateIOSRequest, (r) => {
            MonoSingleton<AnalyticsLogger>.instance.LogShopItemFocus(MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,_isOutSideShop?"launch_popup":"shop",
                args.purchasedProduct.definition.storeSpecificId,
                (float) args.purchasedProduct.metadata.localizedPrice,
                MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode),
                1,
                args.purchasedProduct.metadata.isoCurrencyCode,
                MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode), 
                false, true, true, true,_isOutSideShop,_is_sandbox_transaction);

            var adjustEvent = new com.adjust.sdk.AdjustEvent("YOUR_ADJUST_EVENT_TOKEN");
            adjustEvent.setRevenue((double)args.purchasedProduct.metadata.localizedPrice,args.purchasedProduct.metadata.isoCurrencyCode);
            com.adjust.sdk.Adjust.trackEvent(adjustEvent);

            Debugger.Log("=========ValidateIOSPurchase success ===========");
            validateIOSResult = r;

            StartCoroutine(ConsumeProduct(product));
            RemovePackFromShop();
            SavePurchaseDataToServer(product);

        }, (e) => {
            Debugger.Log("=========ValidateIOSPurchase error===========");
            error = e;
            Debugger.Log("error.ErrorMessage" + e.ToString());

            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);

            //app exit
            //记录当前状态，用于恢复购买校验
            previousArgs = args;

            var restoreProductInfo = new RestoreProductInfo();
            // The saved record keeps the payload, prices, currency and ids; no signature is stored
            // for iOS.
            restoreProductInfo.receiptjson = payloadjson;
            restoreProductInfo.purchasePrice = (uint)(args.purchasedProduct.metadata.localizedPrice * 100);
            restoreProductInfo.currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;

            restoreProductInfo.storeSpecificId = args.purchasedProduct.definition.storeSpecificId;
            restoreProductInfo.localizedPrice = args.purchasedProduct.metadata.localizedPrice;

            UserProfile.current.gameInfo.restoreProductInfo = restoreProductInfo;
            UserProfileManager.instance.Save();
            Debugger.Log("=========IOS receiptjson = " + UserProfile.current.gameInfo.restoreProductInfo.receiptjson);
        },null);

        yield return null;
    }

    /// <summary>
    /// Same two-source retry as RestoreValidateGoogle, but for ValidateIOSReceipt. The payload
    /// comes from previousArgs' receipt when the failure was in this session, or else from the
    /// saved profile. On success it runs the normal grant and reporting with whatever product is
    /// held, then clears both retry sources.
    /// </summary>
    private void RestoreValidateIOS()
    {
        Debugger.Log("[Dobble] =========RestoreValidateIOS Begin===========");
        ValidateIOSReceiptRequest validateIOSRequest = new ValidateIOSReceiptRequest();
        Product product = null;
        string payloadjson = string.Empty;
        int purchasePrice = 0;
        string currencyCode = String.Empty;

        if(previousArgs != null)
        {
            PurchaseEventArgs args = previousArgs;
            product = args.purchasedProduct;

            Hashtable receipt = null;
            if(product.hasReceipt && !String.IsNullOrEmpty(product.receipt))
            {
                Debugger.Log(string.Format("hasReceipt {0}", true));
                receipt = JSON.JsonDecode(product.receipt) as Hashtable;
            }

            if(receipt != null)
            {
                if(receipt.ContainsKey("Payload"))
                {
                    Debugger.Log("Find key PayLoad");
                    payloadjson = (string)receipt["Payload"];
                }
            }

            byte[] data = System.Convert.FromBase64String(payloadjson);
            string receiptString = Encoding.ASCII.GetString(data);
            //validate if sandbox purase
            Debugger.Log("****receiptString 64 ="+receiptString);
            if(receiptString.IndexOf("Sandbox")>0)
            {
                _is_sandbox_transaction = true;
            }else
            {
                _is_sandbox_transaction = false;
            }

            purchasePrice = (int)(args.purchasedProduct.metadata.localizedPrice * 100);
            currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
        }else
        {
            Debugger.Log("From Restore app");
            // After a restart only the saved payload, price and currency are available, and
            // product stays null.
            RestoreProductInfo op = UserProfile.current.gameInfo.restoreProductInfo;
            payloadjson = op.receiptjson;
            purchasePrice = (int)op.purchasePrice;
            currencyCode = op.currencyCode;

            Debugger.Log(string.Format("restoreProductInfo payloadjson = {0}, currencyCode{1}",payloadjson, currencyCode));
        }

        // fill in iOS parameter
        validateIOSRequest.ReceiptData = payloadjson;
        validateIOSRequest.PurchasePrice = purchasePrice;
        validateIOSRequest.CurrencyCode = currencyCode;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("payloadjson: {0}\n", payloadjson);
        sb.AppendFormat("PurchasePrice: {0}\n", purchasePrice);
        sb.AppendFormat("CurrencyCode: {0}\n", currencyCode);

        Debugger.Log("[Dobble] request para::" + sb.ToString());

        ValidateIOSReceiptResult validateIOSResult = null;
        PlayFabError error = null;

        PlayFabClientAPI.ValidateIOSReceipt(validateIOSRequest, (r) => {
            Debugger.Log("=========ValidateIOSRestore success ===========");
            validateIOSResult = r;

            StartCoroutine(ConsumeProduct(product));
            RemovePackFromShop();
            SavePurchaseDataToServer(product);

            // Clearing both sources keeps OnInitialized from retrying this purchase again.
            previousArgs = null;
            UserProfile.current.gameInfo.restoreProductInfo = new RestoreProductInfo();

        }, (e) => {
            Debugger.Log("=========ValidateIOSRestore error===========");
            error = e;
            Debugger.Log("error.ErrorMessage" + e.ToString());

            MonoSingleton<LoadingManager>.instance.HideLoading();

            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
            AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);

        },null);
    }


    /// <summary>
    /// Called by Unity IAP when a store purchase fails or is cancelled. It logs analytics, marking
    /// a user cancellation differently from other failures, then removes the loading overlay and
    /// shows the generic failure hint.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debugger.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // The flag after the second false is false for UserCancelled and true for any other
        // reason; the sandbox flag reflects the last validation that ran.
        MonoSingleton<AnalyticsLogger>.instance.LogShopItemFocus(MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId,_isOutSideShop?"launch_popup":"shop",product.definition.storeSpecificId,
            (float) product.metadata.localizedPrice,
            MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)product.metadata.localizedPrice,product.metadata.isoCurrencyCode),
            1,
            product.metadata.isoCurrencyCode, MonoSingleton<AnalyticsLogger>.instance.GetUSDPrice((float)product.metadata.localizedPrice,product.metadata.isoCurrencyCode),
            false, false,failureReason == PurchaseFailureReason.UserCancelled?false:true, false,_isOutSideShop,_is_sandbox_transaction);

        MonoSingleton<LoadingManager>.instance.HideLoading();

        MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_PURCHASE_FAIL_GEN"),1,1,GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f,false);
        AudioManager.Instance.PlaySFX("SFX_WrongClick", 1f, false);
    }

    private static System.Action<bool> als;

    /// <summary>
    /// Sends FinishIAPPurchase with revenue in minor units, including the activity id only for
    /// activity purchases. On success it refreshes the shop activities so the shop reflects the
    /// bought pack; a failure is only logged.
    /// </summary>
    private IEnumerator SaveIAPPurchaseData(int revenue,bool isActivity,string activityID = "0")
    {
        FinishIAPPurchaseParameter finishPurchaseParam = new FinishIAPPurchaseParameter();
        finishPurchaseParam.revenue = revenue;
        if(isActivity)
        {
            finishPurchaseParam.activity_id = activityID;
        }

        AsyncResult<FinishIAPPurchaseParameter, FinishIAPPurchaseResult, NetError> purchaseResult = MonoSingleton<NetworkManager>.instance.SendMessage<IFinishIAPPurchaseAPI, FinishIAPPurchaseParameter, FinishIAPPurchaseResult>(finishPurchaseParam);
        yield return StartCoroutine(purchaseResult);

        if(purchaseResult.hasError)
        {
            Debug.Log(String.Format("<color=red>FinishIAPPurchase failed with error: {0}</color>", purchaseResult.error.message));
            yield break;
        }

        Debug.Log(string.Format("<color=yelow>FinishIAPPurchase success</color>"));
        StartCoroutine(MonoSingleton<ShopDataManager>.instance.RetrieveShopActivity());
    }
    /// <summary>
    /// Pushes the whole dobble and power card dictionaries to the server after new cards were
    /// unlocked; a failure is only logged.
    /// </summary>
    IEnumerator SyncdataAfterUnlock()
    {
        ISyncDataAPI sdApi = NetAPI.GetAPI<ISyncDataAPI>();
        SyncDataParameter sdParam = new SyncDataParameter();
        sdParam.dobbles = UserProfile.current.gameInfo.dobbleInfos;
        sdParam.powers = UserProfile.current.gameInfo.powerInfos;

        AsyncResult<SyncDataParameter, SyncDataResult, NetError> sdResult = MonoSingleton<NetworkManager>.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
        yield return StartCoroutine(sdResult);

        if(sdResult.hasError)
        {
            Debug.Log(String.Format("<color=red>sync data failed!</color>"));
            yield break;
        }

        Debug.Log(String.Format("<color=green>sync data success!</color>"));
    }

    /// <summary>
    /// Queues the unlocked card id for UIDialogNewUnlocked, skipping ids already queued so each id
    /// appears once.
    /// </summary>
    void OnDobbleUnlocked(EventBase eb)
    {
        Debugger.Log("OnDobbleUnlocked called");
        if(!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
        {
            Debugger.Log("OnDobbleUnlocked : " + (string)eb.eventValue);
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }

    /// <summary>
    /// Power-card counterpart of OnDobbleUnlocked, with the same duplicate check.
    /// </summary>
    void OnPowerUnlocked(EventBase eb)
    {
        if(!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }
}
