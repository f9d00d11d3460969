/*
 * Forwards the remove-ads purchase and restore buttons to the in-app purchase singleton. Start
 * registers a callback, replacing any earlier one, that checks the remove-ads checkpoint with 1
 * and shows the success panel.
 */
using UnityEngine;
using DoozyUI;

public class TopPanel : MonoBehaviour
{
    public Checkpoint cpRemoveAd;
    public GameObject goSuccessPanel;
    // Use this for initialization
    void Start ()
    {
        InAppPurchseController.Instance().removeAdCallBack = CheckRemovaAdCheckPoint;
	}

    public void RemoveAd()
    {
        InAppPurchseController.Instance().BuyRemoveAds();
    }



    public void RestoreBuy()
    {
        InAppPurchseController.Instance().RestorePurchases();
    }

    /// <summary>
    /// 调用购买成功的回调
    /// </summary>
    void CheckRemovaAdCheckPoint()
    {
        if (this.cpRemoveAd != null)
            this.cpRemoveAd.Check(1);
        goSuccessPanel.SetActive(true);
    }
}
