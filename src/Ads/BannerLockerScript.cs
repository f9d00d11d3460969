/*
 * Holds a banner lock on the injected AdvertisementManager while this component is enabled, keyed
 * by its instance ID.
 */
using UnityEngine;
using Zenject;

namespace Ads {
    public class BannerLockerScript : MonoBehaviour {

        [Inject]
        AdvertisementManager _adm;

        private void OnEnable() {
            _adm.AddBannerLock(GetInstanceID());
        }

        private void OnDisable() {
            _adm.RemoveBannerLock(GetInstanceID());
        }
    }

}
