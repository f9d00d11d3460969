using Ads;
using Zenject;

/// <summary>
/// The game scene's installer: the scene's GameSceneManager and talk manager, and the ad
/// services with their inspector settings.
/// </summary>
public class GameSceneInstaller : MonoInstaller
{
    public ToutiaoAdSettings ToutiaoAdSettings;
    public AdsSettings AdsSettings;

    public override void InstallBindings()
    {
        Container.Bind<GameSceneManager>().FromComponentInHierarchy().AsSingle().NonLazy();
        Container.Bind<ITalkManager>().FromComponentInHierarchy().AsSingle().NonLazy();

        // The network listens for InitAdsMessage in its constructor, so it is built before the
        // manager that publishes it.
        Container.Bind<ToutiaoAdvertisementManager>().AsSingle().WithArguments(ToutiaoAdSettings).NonLazy();
        Container.BindInterfacesAndSelfTo<AdvertisementManager>().AsSingle().WithArguments(AdsSettings).NonLazy();
    }
}
