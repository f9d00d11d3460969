/*
 * Loads asset bundles by comparing each bundle's installed version with a remote version list,
 * then picks a cached download, a prompted update or the copy in streaming assets. Initialize
 * starts the version fetch, which runs as a CommandHandler command titled InitAbVersionInfoTitle
 * and stores the parsed list in VersionInfo. Once that command and the save system's init have
 * both completed, the saved version record is read and InitTitle is published. LoadAssetBundle
 * reads both VersionInfo and the record, so it belongs after that message. Every load is queued on
 * CommandHandler queue -5 and reports its bundle through a LoadBundleCallback message.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Async;
using System.Runtime.InteropServices;
using UniRx.Async.Triggers;
using System;
using System.Linq;
using DG.Tweening;

public partial class AssetBundleDownloadHandler : Zenject.IInitializable
{
    /// <summary>
    /// Injected through the constructor; supplies the address of the version list and the save key
    /// of the version record.
    /// </summary>
    private Settings _settings;

    /// <summary>
    /// Parsed remote version list, written by each successful fetch in GetVersionInfo and read
    /// through VersionList in LoadAssetBundle.
    /// </summary>
    private AssetBundleVersionInfo VersionInfo;

    /// <summary>
    /// Runs every fetch and every load as a command.
    /// </summary>
    [Zenject.Inject] private CommandHandler _ch;

    /// <summary>
    /// Stores and returns the persisted map of downloaded bundle versions.
    /// </summary>
    [Zenject.Inject] private SaveHandler _sh;

    [System.Serializable]
    public class Settings
    {
        /// <summary>
        /// Address of the JSON version list; when it is empty, Initialize starts no fetch.
        /// </summary>
        public string VersionUrl;
        /// <summary>
        /// Save key under which the name-to-version map is written and read back.
        /// </summary>
        public SQLIdHolder LoacalAbVersionRecorderTitle;
    }

    public AssetBundleDownloadHandler(Settings settings)
    {
        _settings = settings;
    }

    /// <summary>
    /// Title of the version fetch command; its completion message is one half of the zip in
    /// Initialize.
    /// </summary>
    private static readonly string InitAbVersionInfoTitle = "AbMInitVersionInfo";
    /// <summary>
    /// Published once the version list is loaded and the saved record is read, as the signal that
    /// loads may begin.
    /// </summary>
    public static readonly string InitTitle = "AbMamagerInit";

    public void Initialize()
    {
        if (_settings.VersionUrl != string.Empty)
        {
            this.GetVersionInfo();
        }
        
        // Zip pairs the first completion of the save init with the first completion of the version
        // fetch, in either order. Take(1) limits the record load and the InitTitle publish to a
        // single run.
        Observable.Zip(MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>()
            .Where(n => n.CommandTitle == SaveHandler.InitTitle)
            , MessageBroker.Default.Receive<CommandHandler.CommandCompleteMessage>().Where(n =>
                n.CommandTitle == InitAbVersionInfoTitle)).Take(1).Subscribe(_ =>
        {
            // Falls back to an empty map when nothing is saved, so every bundle first counts as
            // never downloaded.
            LocalAbVersionoDic = _sh.GetValue(_settings.LoacalAbVersionRecorderTitle,
                new Dictionary<string, int>());
            MessageBroker.Default.Publish(new CommandHandler.CommandCompleteMessage()
            {
                CommandTitle = InitTitle
            });
        });
    }

    [System.Serializable]
    public class AssetBundleInfo
    {
        public string AssetBundleName;
        /// <summary>
        /// Version of the copy shipped in streaming assets: remote versions must exceed it to
        /// count, and it is the cache version used when that copy is loaded.
        /// </summary>
        public int AssetBundleLocalVersion;
    }

    /// <summary>
    /// Published on the MessageBroker for each bundle that loads, pairing the bundle with the
    /// request that asked for it.
    /// </summary>
    public class LoadBundleCallback
    {
        public AssetBundleInfo bundleInfo;
        public AssetBundle bundle;
    }

    /// <summary>
    /// Bundle name to the remote version last downloaded successfully; filled in Initialize and
    /// written back to the save after each update.
    /// </summary>
    private Dictionary<string, int> LocalAbVersionoDic;

    /// <summary>
    /// Requires InitTitle to have been published, since it reads VersionInfo and the saved map.
    /// Example: local version 5 with remote entries 3 and 5 gives an empty list, so the streaming
    /// assets copy loads.
    /// </summary>
    public void LoadAssetBundle(AssetBundleInfo info)
    {
        Debug.Log("load " + info.AssetBundleName);

        // Only remote entries with the same name and a strictly higher version than the installed
        // one count, newest first. Equal or lower versions fall through to the streaming assets copy.
        var templist = VersionInfo.VersionList.Where(n => n.AssetBundleName == info.AssetBundleName
                                                          && n.AssetBundleVersion > info.AssetBundleLocalVersion)
            .OrderByDescending(n => n.AssetBundleVersion).ToList();
        if (templist.Count > 0)
        {
            // The cache is trusted only when the recorded version equals the newest entry. With
            // remote versions 3 and 4 listed, a record of 4 loads silently, while a record of 3
            // still prompts.
            if (LocalAbVersionoDic.ContainsKey(info.AssetBundleName)
                && LocalAbVersionoDic[info.AssetBundleName] == (templist.First().AssetBundleVersion))
            {
                Debug.Log("load from cache. Version: " + templist.First().AssetBundleVersion);
                // LoadFromCacheOrDownload keys the Unity cache by URL and version, so the recorded
                // version finds the earlier download. Queue -5 is shared by every load, so loads
                // run one after another.
                _ch.ExecuteCommand(ObservableWWW
                        .LoadFromCacheOrDownload(templist.First().DownloadUrl, templist.First().AssetBundleVersion)
                        .Do(n =>
                        {
                            MessageBroker.Default.Publish(new LoadBundleCallback()
                            {
                                bundleInfo = info,
                                bundle = n
                            });
                        }).DoOnError(e =>
                        {
                            // A failed load offers only a choice that quits the application.
                            MessageBroker.Default.Publish((MessageManager.IMessage) new MessageManager.OneChoiceMessage()


                            {
                                ChoiceAction = () =>

                                {
                                    Application.Quit();
                                    return true;
                                },
                                ExecuteType = CommandHandler.ExecuteType.AddToQueue,
                                Message = "加载资源时出错。",
                                ChoiceTitle = "确定",
                            });
                        }).AsUnitObservable(),
                    CommandHandler.ExecuteType.AddToQueue,
                    "LoadAB" + info.AssetBundleName,
                    -5);
            }
            else
            {
                // The prompt shows the size of the newest version only. The first choice quits,
                // and the download is queued only when the second choice is picked.
                MessageBroker.Default.Publish((MessageManager.IMessage) new MessageManager.TwoChoiceMessage()
                {
                    Message = "检测到更新，更新包大小" + templist.First().FileSize + "。",
                    ChoiceAAction = () =>
                    {
                        Application.Quit();
                        return true;
                    },
                    ChoiceATitle = "退出",
                    ChoiceBTitle = "更新",
                    ChoiceBAction = () =>
                    {
                        _ch.ExecuteCommand(ObservableWWW
                                .LoadFromCacheOrDownload(
                                    templist.First().DownloadUrl, templist.First().AssetBundleVersion)
                                .Do(n =>
                                {
                                    MessageBroker.Default.Publish(new LoadBundleCallback()
                                    {
                                        bundleInfo = info,
                                        bundle = n
                                    });

                                    // The record is written only after the bundle arrives, so a
                                    // failed or declined update brings the prompt back on the next
                                    // load.
                                    if (LocalAbVersionoDic.ContainsKey(info.AssetBundleName))
                                    {
                                        LocalAbVersionoDic[info.AssetBundleName] = templist.First().AssetBundleVersion;
                                    }
                                    else
                                    {
                                        LocalAbVersionoDic.Add(info.AssetBundleName, templist.First().AssetBundleVersion);
                                    }
                                    // Saves the whole map under the settings key, so the next
                                    // session takes the cache branch for this version.
                                    _sh.SetValue(_settings.LoacalAbVersionRecorderTitle,LocalAbVersionoDic );
                                }).DoOnError(e =>
                                {
                                    MessageBroker.Default.Publish(
                                        (MessageManager.IMessage) new MessageManager.OneChoiceMessage()


                                        {
                                            ChoiceAction = () =>

                                            {
                                                Application.Quit();
                                                return true;
                                            },
                                            ExecuteType = CommandHandler.ExecuteType.AddToQueue,
                                            Message = "更新时出错。",
                                            ChoiceTitle = "确定",
                                        });
                                }).AsUnitObservable(),
                            CommandHandler.ExecuteType.AddToQueue,
                            "LoadAB" + info.AssetBundleName,
                            -5);
                        return true;
                    },
                    ExecuteType = CommandHandler.ExecuteType.AddToQueue
                });
            }
        }
        else
        {
            Debug.Log("load from local file");
            // No newer remote version, so the bundle is read from the install folder using its
            // local version as the cache key. A plain file path gets the file scheme the loader needs.
            var localPath = System.IO.Path.Combine(Application.streamingAssetsPath, info.AssetBundleName);
            _ch.ExecuteCommand(ObservableWWW
                    .LoadFromCacheOrDownload(localPath.Contains("://") ? localPath : new Uri(localPath).AbsoluteUri,
                        info.AssetBundleLocalVersion)
                    .Do(n =>
                    {
                        MessageBroker.Default.Publish(new LoadBundleCallback()
                        {
                            bundleInfo = info,
                            bundle = n
                        });
                    }).DoOnError(e =>
                    {
                        MessageBroker.Default.Publish((MessageManager.IMessage) new MessageManager.OneChoiceMessage()
                        {
                            ChoiceAction = () =>
                            {
                                Application.Quit();
                                return true;
                            },
                            ExecuteType = CommandHandler.ExecuteType.AddToQueue,
                            Message = "加载资源时出错。",
                            ChoiceTitle = "确定",
                        });
                    }).AsUnitObservable(),
                CommandHandler.ExecuteType.AddToQueue,
                "LoadAB" + info.AssetBundleName,
                -5);
        }
    }
}

public partial class AssetBundleDownloadHandler
{
    /// <summary>
    /// Fetches and parses the version list as a command in a free queue under
    /// InitAbVersionInfoTitle; its completion message feeds the zip in Initialize. On failure the
    /// player can retry, which queues a fresh fetch through this same method, or quit.
    /// </summary>
    private void GetVersionInfo()
    {
        
        
        _ch.ExecuteCommandInFreeQueue(
             ObservableWWW.Get(_settings.VersionUrl).Do(n =>
             {
                 // Runs before completion, so VersionInfo is already set when the completion
                 // message reaches Initialize.
                 this.VersionInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<AssetBundleVersionInfo>(n);
                 Debug.Log(VersionInfo.name);
             }).Timeout(TimeSpan.FromSeconds(10)).DoOnError(e =>
             {
                 // The 10 second timeout wraps the whole request, so a stalled connection also
                 // ends up here as an error.
                 MessageBroker.Default.Publish((MessageManager.IMessage)new MessageManager.TwoChoiceMessage()
                 {
                     Message = "连接服务器失败,是否重试?",
                     ChoiceAAction = () =>
                     {
                         Application.Quit();
                         return true;
                     },
                     ChoiceATitle = "否",
                     ChoiceBAction = () =>
                     {
                         // Each retry is a new command, so it may land in a different free queue.
                         GetVersionInfo();
                         return true;
                     },
                     ChoiceBTitle = "是",
                     ExecuteType = CommandHandler.ExecuteType.AddToQueueAsFirst,
                 });
             }).AsUnitObservable(),CommandHandler.ExecuteType.AddToQueue,InitAbVersionInfoTitle
            );
    }
}
