/*
 * Connects the game to Unity IAP. It registers the consumable and non-consumable products set in
 * the inspector, starts purchases, and records completed purchases in a list saved encrypted to a
 * file. One instance survives scene loads, and the static Buy, RestorePurchases and IsBoughtIAP
 * calls forward to it. Start begins store initialization and loads the saved list. OnInitialized
 * stores the controller and extension provider that purchasing and restoring need.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPHelper : MonoBehaviour, IStoreListener {
    public string                       IAPFileName = "IAPStore.txt";
    public string                       IAPFilePassword = "CHANGE_ME_IAP_FILE_PASSWORD";

    /// <summary>
    /// IsBoughtIAP uses this without a null check, while Buy and RestorePurchases check it.
    /// </summary>
    public static IAPHelper             _mInstance;

    /// <summary>
    /// Static, so the connection is kept by the class rather than by any one object; IsInitialized
    /// requires both of these to be set.
    /// </summary>
    private static IStoreController     mStoreController;          // The Unity Purchasing system.
    private static IExtensionProvider   mStoreExtensionProvider;   // The store-specific Purchasing subsystems.

    public IAPInfo[]                    mNonConsumableIPs;
    public IAPInfo[]                    mConsumableIPs;

    /// <summary>
    /// Awake gives it an empty list; LoadIAPFromFile replaces the whole value with the decrypted
    /// file contents when that succeeds.
    /// </summary>
    private IcIAPSBought                mIAPSBought;


    // ================= Methods =========================
    private void Awake() {
        // The first instance is kept across scenes; any later one destroys its GameObject and
        // skips the list setup.
        if (_mInstance == null) { 
            _mInstance = this; 
            DontDestroyOnLoad(this.gameObject); 
        } 
        else {                      
            Destroy(this.gameObject);
            return; 
        }

        mIAPSBought.mIAPs = new List<IcIAPData>();
    }

    void Start() {
        // If we haven't set up the Unity Purchasing reference
        if (mStoreController == null) {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
        // Loading runs right away and does not wait for store initialization, which finishes later
        // through a callback.
        LoadIAPFromFile();
    }

    // Initialize plugin
    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }
        
        // UnityPurchasing.Initialize is asynchronous; the result arrives in OnInitialized or
        // OnInitializeFailed.
        var _vBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        if (mNonConsumableIPs != null && mNonConsumableIPs.Length > 0) {
            for (int _vI = 0; _vI < mNonConsumableIPs.Length; _vI++) {
                AddProductToBuilder(_vBuilder, mNonConsumableIPs[_vI], ProductType.NonConsumable);
            }
        }

        if (mConsumableIPs != null && mConsumableIPs.Length > 0) {
            for (int _vI = 0; _vI < mConsumableIPs.Length; _vI++) {
                AddProductToBuilder(_vBuilder, mConsumableIPs[_vI], ProductType.Consumable);
            }            
        }
        UnityPurchasing.Initialize(this, _vBuilder);
    }

    private void AddProductToBuilder(ConfigurationBuilder pBuilder, IAPInfo pInfo, ProductType pProductType) {
        // Store-specific IDs are used only when a Google, iOS or Mac ID differs, ignoring case,
        // from mID; otherwise the product is registered under mID alone. Only the running
        // platform's ID is added. On Android, mID "x" with mIDGoogle "y" registers product "x"
        // with "y" for GooglePlay, plus a payout of "unlock" with quantity 1.
        if ((!string.IsNullOrEmpty(pInfo.mIDGoogle) && !string.Equals(pInfo.mIDGoogle, pInfo.mID, System.StringComparison.OrdinalIgnoreCase)) ||
            (!string.IsNullOrEmpty(pInfo.mIDiOS) && !string.Equals(pInfo.mIDiOS, pInfo.mID, System.StringComparison.OrdinalIgnoreCase)) ||
            (!string.IsNullOrEmpty(pInfo.mIDMac) && !string.Equals(pInfo.mIDMac, pInfo.mID, System.StringComparison.OrdinalIgnoreCase))) {
            IDs _vIds = new IDs();
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                if (!string.IsNullOrEmpty(pInfo.mIDiOS)) {
                    _vIds.Add(pInfo.mIDiOS, AppleAppStore.Name);
                }
            }
            else if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
                if (!string.IsNullOrEmpty(pInfo.mIDMac)) {
                    _vIds.Add(pInfo.mIDMac, MacAppStore.Name);
                }
            }
            else if (Application.platform == RuntimePlatform.Android) {
                if (!string.IsNullOrEmpty(pInfo.mIDGoogle)) {
                    _vIds.Add(pInfo.mIDGoogle, GooglePlay.Name);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor) {
                if (!string.IsNullOrEmpty(pInfo.mIDWindows)) {
                    _vIds.Add(pInfo.mIDWindows, WinRT.Name);
                }
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer && !string.IsNullOrEmpty(pInfo.mIDSteam)) {
                _vIds.Add(pInfo.mIDSteam, WinRT.Name);
            }

            pBuilder.AddProduct(pInfo.mID, pProductType, _vIds, new PayoutDefinition("unlock", 1.0));
        }
        else {
            pBuilder.AddProduct(pInfo.mID, pProductType);
        }
    }

    public bool IsInitialized() {
        return mStoreController != null && mStoreExtensionProvider != null;
    }

    /// <summary>
    /// Does nothing when the store is not ready, the ID is unknown, or the product is not
    /// purchasable; the outcome arrives in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId) {
        if (IsInitialized()) {
            Product product = mStoreController.products.WithID(productId);
            
            if (product != null && product.availableToPurchase) {
                mStoreController.InitiatePurchase(product);
            }
        }
    }

    /// <summary>
    /// Only iPhone and macOS players restore; on Apple stores, restored purchases are delivered
    /// again through ProcessPurchase.
    /// </summary>
    public void RestorePurchasesI() {
        if (!IsInitialized()) {
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            mStoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            });
        }
    }

    /// <summary>
    /// Formats a product definition as one readable line, e.g. for logging.
    /// </summary>
    private string ProdToString(ProductDefinition pPd) {
        return string.Format("ID {0}, Type {1}, Store ID {2}, Enabled {3}, Payout {4}", pPd.id, pPd.type, pPd.storeSpecificId, pPd.enabled, pPd.payout.type);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        // Purchasing has succeeded initializing.
        mStoreController        = controller;
        mStoreExtensionProvider = extensions;

        foreach (var _vKvp in mStoreController.products.all) {
        }
    }
         
    public void OnInitializeFailed(InitializationFailureReason error) {
    }

    /// <summary>
    /// Consumables are checked first, so an ID listed in both arrays is recorded as Consumable. IDs
    /// in neither array are completed without a record. Every matching call appends a new entry,
    /// even for an ID already in the list.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        bool        _vPurchaseSuccess   = false;
        ProductType _vProductType       = ProductType.Consumable;
        foreach (var _vIapInfo in mConsumableIPs) {
            if (string.Equals(args.purchasedProduct.definition.id, _vIapInfo.mID, System.StringComparison.OrdinalIgnoreCase)) {
                _vPurchaseSuccess   = true;
                _vProductType       = ProductType.Consumable;
            }
        }

        if (!_vPurchaseSuccess) {
            foreach (var _vIapInfo in mNonConsumableIPs) {
                if (string.Equals(args.purchasedProduct.definition.id, _vIapInfo.mID, System.StringComparison.OrdinalIgnoreCase)) {
                    _vPurchaseSuccess   = true;
                    _vProductType       = ProductType.NonConsumable;
                }
            }
        }
        if (!_vPurchaseSuccess) {
            // Returning Complete tells the store the transaction is finished, so it is not
            // delivered again.
            return PurchaseProcessingResult.Complete;            
        }

        // A product has been purchased by this user.
        mIAPSBought.mIAPs.Add(new IcIAPData() { mType = (int)(_vProductType), mID = args.purchasedProduct.definition.id,
                                        mPayOut = 1, 
                                        mPayoutType = 0 });

        // The whole list is encrypted and written after every recorded purchase.
        SaveIAPToFile();

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
    }

    private void LoadIAPFromFile() {
        string      _vSavedText;
        string      _vDecText;

        // An empty file or a failed decryption returns early and leaves the current list
        // unchanged.
        _vSavedText = SaveLoadHelper.LoadText(this.IAPFileName);
        if (string.IsNullOrEmpty(_vSavedText)) {
            return;
        }

        _vDecText = IcCryptoUtils.DecryptString(_vSavedText, this.IAPFilePassword);
        if (string.IsNullOrEmpty(_vDecText)) {
            return;
        }

        mIAPSBought = JsonUtility.FromJson<IcIAPSBought>(_vDecText);
    }

    private void SaveIAPToFile() {
        string      _vSaveText;
        string      _vEncText;

        // The list is serialized to JSON, encrypted with IAPFilePassword, and passed to
        // SaveLoadHelper.SaveText.
        _vSaveText = JsonUtility.ToJson(mIAPSBought);
        _vEncText  = IcCryptoUtils.EncryptString(_vSaveText, this.IAPFilePassword);

        SaveLoadHelper.SaveText(this.IAPFileName, _vEncText);
    }

    /// <summary>
    /// Returns the index of the first record whose ID matches exactly, case included, or -1.
    /// ProcessPurchase matches IDs ignoring case, but stores the store's own definition ID, so
    /// callers must use that spelling here.
    /// </summary>
    private int IsBoughtIAPI(string pIAPID) {
        if (mIAPSBought.mIAPs == null || mIAPSBought.mIAPs.Count <= 0) {
            return -1;
        }
        for (int _vI = 0; _vI < mIAPSBought.mIAPs.Count; _vI++) {
            if (mIAPSBought.mIAPs[_vI].mID == pIAPID)
            {
                return _vI;
            }
        };
        return -1;       
    }

    /// <summary>
    /// True when IsBoughtIAPI found an index of 0 or more.
    /// </summary>
    public static bool IsBoughtIAP(string pIAPID) {
        if (_mInstance.IsBoughtIAPI(pIAPID) > -1) { return true; }

        return false;
    }

    public static void Buy(string pProdID) {
        if (_mInstance != null) {
            _mInstance.BuyProductID(pProdID);
        }
    }

    public static void RestorePurchases() {
        if (_mInstance != null) {
            _mInstance.RestorePurchasesI();
        }
    }
}
