using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 스토어 구매: DoubleGold를 영구히 사는 상품 하나
/// </summary>
public class IAPManager : IStoreListener
{
    public const string DoubleGoldProductID = "doublegold";

    static IStoreController storecontroller;

    public static void InitializePurchasing()
    {
        if (storecontroller != null) return;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(DoubleGoldProductID, ProductType.NonConsumable);
        UnityPurchasing.Initialize(new IAPManager(), builder);
    }

    public static void BuyProductID(string productId)
    {
        // Nothing can be bought before the store has answered InitializePurchasing.
        if (storecontroller == null)
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            return;
        }
        storecontroller.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storecontroller = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    /// <summary>
    /// The bought DoubleGold is kept in the save, so it stays after a restart.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.id == DoubleGoldProductID)
        {
            DataSaveClass.dataclass.DoubleGold = true;
            DataSaveClass.SaveData();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.id + ", " + failureReason);
    }
}
