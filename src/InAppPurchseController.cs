using System;
using System.Linq;

/// <summary>
/// Buys and restores the remove-ads product through the store. removeAdCallBack runs only when
/// the store reports the product paid or owned; any other answer changes nothing.
/// </summary>
public class InAppPurchseController
{
    public const string RemoveAdsProductId = "remove_ad";

    private static InAppPurchseController _instance;

    // Set by TopPanel; replaced, not added to, by each panel that registers.
    public Action removeAdCallBack;

    private InAppPurchseController()
    {
    }

    public static InAppPurchseController Instance()
    {
        if (_instance == null)
        {
            _instance = new InAppPurchseController();
        }
        return _instance;
    }

    public void BuyRemoveAds()
    {
        Store.StoreService.Purchase(RemoveAdsProductId, paid =>
        {
            if (paid)
            {
                removeAdCallBack?.Invoke();
            }
        });
    }

    public void RestorePurchases()
    {
        Store.StoreService.Restore(owned =>
        {
            if (owned != null && owned.Contains(RemoveAdsProductId))
            {
                removeAdCallBack?.Invoke();
            }
        });
    }
}
