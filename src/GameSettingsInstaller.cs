/*
 * A Zenject asset installer whose Inspector-set fields are passed as constructor arguments to game
 * services. Each service is bound as a single instance per container. NonLazy bindings are created
 * during install rather than on first request, while MessageManager is created only when something
 * requests it.
 */
using UnityEngine;
using Zenject;
using System.Collections.Generic;
using System;

[CreateAssetMenu(fileName = "GameSettingsInstaller", menuName = "Installers/GameSettingsInstaller")]
public class GameSettingsInstaller : ScriptableObjectInstaller<GameSettingsInstaller>
{
    public SQLSettings SQLSetting;
    public SaveHandler.SystemSQLTitles SystemSQLTitle;
    public PlayerManager.Settings PlayerSettings;
    public AssetBundleDownloadHandler.Settings ABManagerSettings;
    public List<ItemInfo> Items;


    [Serializable]
    public class SQLSettings
    {
        public SaveHandler.Settings SQLHandlerSettings;

    }


    public override void InstallBindings()
    {

        // BindInterfacesAndSelfTo also binds every interface the class implements, so it can be
        // resolved by those interfaces as well as by its own type.
        Container.BindInterfacesAndSelfTo<GameLanguageManager>().AsSingle().NonLazy();

        Container.Bind<CommandHandler>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<MessageManager>().AsSingle();

        Container.Bind<InventoryController>().AsSingle().WithArguments(Items).NonLazy();

        // The SQL handler settings are taken from the nested SQLSettings wrapper rather than from
        // a top-level field.
        Container.BindInterfacesAndSelfTo<SaveHandler>().AsSingle().WithArguments(SQLSetting.SQLHandlerSettings, SystemSQLTitle).NonLazy();
        Container.BindInterfacesAndSelfTo<AssetBundleDownloadHandler>().AsSingle().WithArguments(ABManagerSettings).NonLazy();
        Container.BindInterfacesAndSelfTo<PlayerManager>().AsSingle().WithArguments(PlayerSettings).NonLazy();

        Container.Bind<CollectionManager>().AsSingle().NonLazy();

        Container.Bind<TalkingDataController>().AsSingle().NonLazy();
    }
}
