// The game started for a test the way the example host starts it: assets, the project container,
// the build scenes and the frame loop, on a save folder of its own.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class World
{
    public static DiContainer Start(string saveFolder = null, string versionUrl = "")
    {
        EngineLoop.Reset();
        Store.StoreService.Reset();
        Application.systemLanguage = SystemLanguage.Chinese;
        return GameHost.Setup(saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), versionUrl);
    }

    /// <summary>
    /// From build scene 0 to the game scene as a player gets there: Continue, then the intro.
    /// </summary>
    public static GameSceneManager GameScene()
    {
        SceneManager.LoadScene(0);
        Assert.True(GameHost.RunUntil(() => GameObject.Find("HomePage")));
        GameHost.Find<StartSceneManager>().Continue();
        Assert.True(GameHost.RunUntil(() => GameHost.Find<GameSceneManager>(), 1200));
        Frames(2);
        return GameHost.Find<GameSceneManager>();
    }

    /// <summary>
    /// A level built as a prefab, then instantiated and injected under SceneRoot as
    /// GameSceneManager does with a level's prefab.
    /// </summary>
    public static GameObject Level(Action<GameObject> build)
    {
        var prefab = EngineLoop.MakePrefab(new GameObject("Level"));
        build(prefab);
        var level = GameHost.SceneContainer.InstantiatePrefab(prefab, GameObject.Find("SceneRoot").transform);
        GameHost.SceneContainer.Inject(level);
        return level;
    }

    public static T Resolve<T>() => GameHost.SceneContainer.Resolve<T>();

    public static T Find<T>() where T : Component => GameHost.Find<T>();

    public static void Click(GameObject node) => node.GetComponent<NodeController>().OnPointerClick(new PointerEventData(null));

    public static void Frames(int count) => GameHost.RunUntil(() => false, count);
}
