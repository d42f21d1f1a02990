/*
 * Handles in-app purchases through Unity IAP as a scene-persistent singleton that registers five
 * non-consumable unlock products and keeps store callbacks. A level counts as unlocked if any one
 * of four sources says so: a store receipt, a PlayerPrefs key, the ads controller, or a JSON file
 * in persistentDataPath. Callers set a one-shot success or fail action before BuyProductID. Each
 * action is cleared after it fires, so it must be set again for the next purchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.IO;

public class IAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Stores flags as 0/1 ints so JsonUtility can write them to playerInfo.dat. SetUnlocked
    /// ignores unknown ids, and IsUnlocked returns false for them.
    /// </summary>
    [Serializable]
    class PurchaseInfo
    {
        public int unlock_all;
        public int unlock_toilet;
        public int unlock_dress;
        public int unlock_iron;
        public int unlock_bath;

        public void SetUnlocked(string id)
        {
            switch(id)
            {
                case "unlock_all": unlock_all = 1; break;
                case "unlock_toilet": unlock_toilet = 1; break;
                case "unlock_dress": unlock_dress = 1; break;
                case "unlock_iron": unlock_iron = 1; break;
                case "unlock_bath": unlock_bath = 1; break;
            }
        }
        public bool IsUnlocked(string id)
        {
            switch (id)
            {
                case "unlock_all": return unlock_all == 1;
                case "unlock_toilet": return unlock_toilet == 1;
                case "unlock_dress": return unlock_dress == 1;
                case "unlock_iron": return unlock_iron == 1;
                case "unlock_bath": return unlock_bath == 1;

                default: return false;
            }
        }
    }

    /// <summary>
    /// Static, so the store is initialized at most once, even if the object is destroyed and
    /// created again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;
    private PurchaseInfo m_PurchaseInfo;
    private bool m_Loaded;
    private IAPAction m_PurchaseSuccess;
    private IAPAction m_PurchaseFail;

    public static IAP m_Instance;

    /// <summary>
    /// A duplicate destroys itself, but m_Instance keeps the first object. The static controller
    /// check stops a second initialization.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        if (m_Instance == null)
        {
            m_Instance = this;
        }
        else if (m_Instance != this)
        {
            Destroy(this.gameObject);
        }

        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    /// <summary>
    /// Initialization is asynchronous. Products are usable only after OnInitialized stores the
    /// controller and extensions.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct("unlock_all", ProductType.NonConsumable);
        builder.AddProduct("unlock_toilet", ProductType.NonConsumable);
        builder.AddProduct("unlock_dress", ProductType.NonConsumable);
        builder.AddProduct("unlock_iron", ProductType.NonConsumable);
        builder.AddProduct("unlock_bath", ProductType.NonConsumable);

        UnityPurchasing.Initialize(this, builder);

    }

    /// <summary>
    /// Replaces any action set earlier rather than adding to it.
    /// </summary>
    public void AddSuccessEvent(IAPAction ad)
    {
        Debug.Log("added event");
        m_PurchaseSuccess = ad;
        if(m_PurchaseSuccess == null)
        {
            Debug.Log("null event");
        }
    }
    public void AddFailEvent(IAPAction ad)
    {
        m_PurchaseFail = ad;
    }

    /// <summary>
    /// Does nothing if the store is not ready or the product is unknown or unavailable, and in that
    /// case no callback fires.
    /// </summary>
    public void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
        }
    }

    /// <summary>
    /// Load first, so m_PurchaseInfo is not null. The checks short-circuit left to right, and the
    /// level is locked only when all four say no.
    /// </summary>
    public bool IsLevelLocked(string key)
    {
        Load();
        return ! ( IsBought(key) || HasSavedKey(key) || AdsController.m_Instance.IsUnlockedWithAds() ||
          m_PurchaseInfo.IsUnlocked(key) );
    }
    /// <summary>
    /// Returns "$" before initialization. After that it returns the store's ISO currency code.
    /// </summary>
    public string GetCurrency(string id)
    {
        if (m_StoreController == null)
        {
            return "$";
        }


        Product p = m_StoreController.products.WithID(id);
        return p.metadata.isoCurrencyCode;
    }

    public string GetCurrency()
    {
        return GetCurrency("unlock_all");
    }
    /// <summary>
    /// Returns 0 if the store, its product list or the product is missing.
    /// </summary>
    public decimal GetPriceDecimal(string id)
    {
        if (m_StoreController == null)
        {
            return new decimal(0);
        }
        if(m_StoreController.products == null)
        {
            return new decimal(0);
        }
        if(m_StoreController.products.WithID(id) == null)
        {
            return new decimal(0);
        }
        return m_StoreController.products.WithID(id).metadata.localizedPrice;
    }

    /// <summary>
    /// Before initialization it returns the fixed strings "2.99" for unlock_all and "0.99" for any
    /// other id.
    /// </summary>
    public string GetPrice(string id)
    {
        if(m_StoreController == null)
        {
            if( id == "unlock_all")
            {
                return "2.99";
            }
            return "0.99";
        }
        return m_StoreController.products.WithID(id).metadata.localizedPriceString;
    }

    private bool IsBought(string id)
    {
        if (m_StoreController == null)
        {
            return false;
        }
        return m_StoreController.products.WithID(id).hasReceipt;
    }

    /// <summary>
    /// Both references are set together in OnInitialized.
    /// </summary>
    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public bool HasInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Runs the success action without inspecting args, then clears it. Complete tells the store
    /// the purchase needs no further processing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("purchase success");
        if (m_PurchaseSuccess != null)
        {
            m_PurchaseSuccess.Invoke();
            m_PurchaseSuccess = null;
        }
        else
        {
            Debug.Log("NO EVENT");
        }
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("purchase failed");
        if (m_PurchaseFail != null)
        {
            m_PurchaseFail.Invoke();
            m_PurchaseFail = null;
        }
    }

    void SubscribeRuntimePermision()
    {
        RuntimePermisions.PermissionRequestCallback += delegate (bool acces)
        {
            if (acces)
            {
                Save();
            }
        };
    }

    /// <summary>
    /// Overwrites playerInfo.dat with the current flags as JSON.
    /// </summary>
    public void Save()
    {
        string json = JsonUtility.ToJson(m_PurchaseInfo);
        File.WriteAllText(Application.persistentDataPath + "/playerInfo.dat", json);
    }

    /// <summary>
    /// Reads the file only on the first call. Later calls keep the in-memory flags. A missing file,
    /// or malformed JSON that raises ArgumentException, gives a fresh object with every flag at 0.
    /// </summary>
    public void Load()
    {
        if(m_Loaded)
        {
            return;
        }
        m_Loaded = true;
        if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
        {
            try
            {
                m_PurchaseInfo = JsonUtility.FromJson<PurchaseInfo>(File.ReadAllText(Application.persistentDataPath + "/playerInfo.dat"));
            }
            catch (ArgumentException)
            {
                m_PurchaseInfo = null;
            }
            if (m_PurchaseInfo == null)
            {
                m_PurchaseInfo = new PurchaseInfo();
            }
        }
        else
        {
            m_PurchaseInfo = new PurchaseInfo();
        }
    }
    /// <summary>
    /// Records the unlock in PlayerPrefs immediately and in the in-memory flags. The file is
    /// written now if permission is held, or otherwise once the permission callback reports access.
    /// </summary>
    public void SaveKey(string key)
    {
        PlayerPrefs.SetInt(key, 1); 
        Load();
        m_PurchaseInfo.SetUnlocked(key);
        if (RuntimePermisions.HasPermision())
        {
            Save();
        }
        else
        {
            RuntimePermisions.PermissionRequestCallback += delegate (bool acces)
            {
                if (acces)
                {
                    Save();
                }
            };
        }
    }

    private bool HasSavedKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }
}
