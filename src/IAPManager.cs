/*
 * Sells three coin packs and a no-ads unlock through Unity IAP. Start registers the four product
 * ids and initializes purchasing with this component as the listener, and the store hands a
 * controller back to OnInitialized. The public Buy methods all go through Buy, which starts
 * purchases on that controller. Finished purchases come back through ProcessPurchase, which
 * credits the pack's coin amount through PlayerScript or sets and saves the no-ads flag; failures
 * are only logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The in-app purchases: three gold packs and no-ads, bought through Unity IAP.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set by the first instance to wake; later copies remove themselves in Awake.
    /// </summary>
    public static IAPManager instance;

    public string gold1Id = "gold_pack_1";
    public string gold2Id = "gold_pack_2";
    public string gold3Id = "gold_pack_3";
    public string noAdsId = "no_ads";
    public int gold1Amount;
    public int gold2Amount;
    public int gold3Amount;

    /// <summary>
    /// Stays null until OnInitialized runs, so Buy refuses any purchase made before then.
    /// </summary>
    private IStoreController controller;

    void Awake()
    {
        if (instance == null) instance = this;
        else
        {
            Debug.Log("Found another IAP Manager, destroying the one on : " + gameObject.name);
            // Destroy(this) removes only this component, not its GameObject.
            Destroy(this);
        }
    }

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(gold1Id, ProductType.Consumable);
        builder.AddProduct(gold2Id, ProductType.Consumable);
        builder.AddProduct(gold3Id, ProductType.Consumable);
        builder.AddProduct(noAdsId, ProductType.NonConsumable);
        // In Unity IAP initialization finishes later; OnInitialized or OnInitializeFailed reports
        // the outcome.
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyGold1()
    {
        Buy(gold1Id);
    }

    public void BuyGold2()
    {
        Buy(gold2Id);
    }

    public void BuyGold3()
    {
        Buy(gold3Id);
    }

    public void BuyNoAds()
    {
        Buy(noAdsId);
    }

    private void Buy(string productId)
    {
        if (controller == null)
        {
            Debug.Log("Purchase of " + productId + " failed: the store is not initialized");
            return;
        }
        controller.InitiatePurchase(controller.products.WithID(productId));
    }

    public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
    {
        controller = storeController;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("The store failed to initialize: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string id = e.purchasedProduct.definition.id;
        // An id that matches none of the four grants nothing, but it is still logged and returned
        // as complete.
        if (id == gold1Id)
        {
            PlayerScript.instance.AddCoins(gold1Amount);
        }
        else if (id == gold2Id)
        {
            PlayerScript.instance.AddCoins(gold2Amount);
        }
        else if (id == gold3Id)
        {
            PlayerScript.instance.AddCoins(gold3Amount);
        }
        else if (id == noAdsId)
        {
            PlayerScript.instance.playerData.noAds = true;
            // Saved at once so the unlock survives a restart; the coin branches save inside
            // AddCoins.
            PlayerScript.instance.SaveLocalGameData();
        }
        Debug.Log("Purchase of " + id + " complete");
        // Complete tells the store the purchase is done, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + reason);
    }
}
