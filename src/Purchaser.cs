using UnityEngine;
using System;
using UnityEngine.Purchasing;

  // Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Start, so the last Purchaser to start is the one referenced.
    /// </summary>
    public static Purchaser purchaserObject = null;
    /// <summary>
    /// These general ids are what the rest of the game and ProcessPurchase use. ProcessPurchase
    /// compares them ordinally, so case must match exactly.
    /// </summary>
    public static string
        kProductSmallPackBombs   = "small_pack_bombs",
        kProductBigPackBombs     = "big_pack_bombs",
        kProductUnlimitedBombs   = "unlimited_bombs",
        kProductAdsRemoving = "ads_removing";

    // Store-specific product identifiers for the consumable and non-consumable products.
    private static string kProductSmallPackBombsAppleConsumable = "RolyPolyMonsters_SmallPackofBombs"; 
    /// <summary>
    /// Apple ids must match the App Store records character for character.
    /// </summary>
    private static string kProductBigPackBombsAppleConsumable = "RolyPolyMonsters_BigPackofBombs";

    private static string kProductUnlimitedBombsAppleNonConsumable = "RolyPolyMonsters_UnlimitedBombs";
    private static string kProductAdsRemovingAppleNonConsumable = "RolyPolyMonsters_RemoveAds";

    /// <summary>
    /// Google Play ids are lower case and must match the Play Console records exactly.
    /// </summary>
    private static string kProductSmallPackBombsGooglePlayConsumable = "rolypolymonsters_smallpackofbombs"; 
    private static string kProductBigPackBombsGooglePlayConsumable = "rolypolymonsters_bigpackofbombs";

    private static string kProductUnlimitedBombsGooglePlayNonConsumable = "rolypolymonsters_unlimitedbombs";
    private static string kProductAdsRemovingGooglePlayNonConsumable = "rolypolymonsters_removeads";

    /// <summary>
    /// These are static, so a Purchaser created after a successful initialization skips
    /// InitializePurchasing in Start.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private void Start()
    {
        purchaserObject = this;
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }
    /// <summary>
    /// This flag is per instance and blocks a second Initialize while one is pending. It is cleared
    /// only in OnInitialized or OnInitializeFailed.
    /// </summary>
    private bool initializing = false;
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized() || initializing)
        {
            Debug.Log("Already initialized IAP");
            // ... we are done here.
            return;
        }
        // Create a builder, first passing in a suite of Unity provided stores.

        initializing = true;

        Debug.Log("Trying init IAP");
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        
        builder.AddProduct(kProductSmallPackBombs, ProductType.Consumable, new IDs(){
                { kProductSmallPackBombsAppleConsumable, AppleAppStore.Name },
                { kProductSmallPackBombsGooglePlayConsumable, GooglePlay.Name },
            });
        builder.AddProduct(kProductBigPackBombs, ProductType.Consumable, new IDs(){
                { kProductBigPackBombsAppleConsumable, AppleAppStore.Name },
                { kProductBigPackBombsGooglePlayConsumable, GooglePlay.Name },
            });
        builder.AddProduct(kProductUnlimitedBombs, ProductType.NonConsumable, new IDs(){
                { kProductUnlimitedBombsAppleNonConsumable, AppleAppStore.Name },
                { kProductUnlimitedBombsGooglePlayNonConsumable, GooglePlay.Name },
            });
        builder.AddProduct(kProductAdsRemoving, ProductType.NonConsumable, new IDs(){
                { kProductAdsRemovingAppleNonConsumable, AppleAppStore.Name },
                { kProductAdsRemovingGooglePlayNonConsumable, GooglePlay.Name },
            });

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// True only after OnInitialized has run at least once.
    /// </summary>
    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// Only starts the purchase. The outcome arrives later in ProcessPurchase or OnPurchaseFailed,
    /// and nothing is returned here.
    /// </summary>
    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        try
        {
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                 Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise ...
                else
                {
                    // ... report the product look-up failure situation  
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            // Otherwise ...
            else
            {
                // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
                // retrying initiailization.
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        // Complete the unexceptional paths...
        catch (Exception e)
        {
            // ... by reporting any unexpected exception for later diagnostic.
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }
    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || 
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    //  
    // --- IStoreListener
    //
    public string smallPackPrice=string.Empty,bigPackPrice=string.Empty,unlimitedBombsPrice=string.Empty,adsRemovingPrice=string.Empty;
    public string currencySTR = string.Empty;


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;


        // The currency code is read from the small pack only and used for every price.
        currencySTR = controller.products.WithID(kProductSmallPackBombs).metadata.isoCurrencyCode;

        // These lookups assume every product registered in InitializePurchasing is present, since
        // WithID's result is dereferenced directly.
        smallPackPrice = controller.products.WithID(kProductSmallPackBombs).metadata.localizedPriceString.ToString();
        bigPackPrice = controller.products.WithID(kProductBigPackBombs).metadata.localizedPriceString.ToString();
        
        unlimitedBombsPrice = controller.products.WithID(kProductUnlimitedBombs).metadata.localizedPriceString.ToString();

        adsRemovingPrice = controller.products.WithID(kProductAdsRemoving).metadata.localizedPriceString.ToString(); 
        
        
        // The stored flag mirrors whether a receipt exists: 1 if it does, 0 if not. If the product
        // is missing, the previously saved value is left unchanged.
        Product unlimitedBombs = controller.products.WithID(kProductUnlimitedBombs);
        if(unlimitedBombs!=null&&unlimitedBombs.hasReceipt){
            PlayerPrefs.SetInt("HAS_ERROR_BUG_KEY", 1);
        }else if(unlimitedBombs!=null&&!unlimitedBombs.hasReceipt){
            PlayerPrefs.SetInt("HAS_ERROR_BUG_KEY", 0);
        }
        
        Product adsRemoving = controller.products.WithID(kProductAdsRemoving);
        if(adsRemoving!=null&&adsRemoving.hasReceipt){
            PlayerPrefs.SetInt("HAS_ERROR_REMOVING_KEY", 1);
        }else if(adsRemoving!=null&&!adsRemoving.hasReceipt){
            PlayerPrefs.SetInt("HAS_ERROR_REMOVING_KEY", 0);
        }
        
        // pricesGotten is static and is set only here and in OnInitializeFailed. A failed retry
        // clears it again.
        pricesGotten = true;

        initializing = false;

        // PlayerPrefs.Save writes the receipt flags to disk now rather than waiting for a normal
        // quit.
        PlayerPrefs.Save();
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        pricesGotten = false;
        initializing = false;
    }
    public static bool pricesGotten = false;


    /// <summary>
    /// Each known product only posts a notification. The content must be granted by whatever
    /// listens, because the purchase is reported Complete straight away.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductSmallPackBombs, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            
            NotificationCenter.getI.postNotification("SMALL_PACK_BOUGHT_NOTIFY",this.gameObject);
            
        }else if(String.Equals(args.purchasedProduct.definition.id, kProductBigPackBombs, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            
            NotificationCenter.getI.postNotification("BIG_PACK_BOUGHT_NOTIFY",this.gameObject);
        }
        // Or ... a non-consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductUnlimitedBombs, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            NotificationCenter.getI.postNotification("UNLIMITED_BOMBS_BOUGHT_NOTIFY",this.gameObject);
            
        }
        else if(String.Equals(args.purchasedProduct.definition.id, kProductAdsRemoving, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            NotificationCenter.getI.postNotification("ADS_REMOVING_BOUGHT_NOTIFY",this.gameObject);
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));

        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. 
        ShopPanelController.isBuying = false;
        // Complete is returned on every path, including unrecognized products, so the store will
        // not deliver the same purchase again at next launch.
        return PurchaseProcessingResult.Complete;
        

    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // isBuying is reset on both success and failure, so the shop can accept a new purchase
        // either way.
        ShopPanelController.isBuying = false;
    }
}
