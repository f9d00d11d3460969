// Starts the game and plays as a player does: Continue on the home page, the intro, level 1 chosen
// on the level-select page, its node puzzle solved with clicks, the level won. The save folder
// persists, so a second run continues the progress.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    static TextWriter Out;

    public static int Main(string[] args)
    {
        var saveFolder = Path.GetFullPath(args.Length > 0 ? args[0] : "example-save");
        // The engine's log lines stay quiet; errors and exceptions are still shown.
        Out = Console.Out;
        Console.SetOut(TextWriter.Null);
        Application.logMessageReceived += (condition, stack, type) =>
        {
            if (type == LogType.Error || type == LogType.Exception) Out.WriteLine("  ! " + condition + stack);
        };
        Application.systemLanguage = SystemLanguage.Chinese;
        GameHost.Setup(saveFolder);
        Say("save folder: " + saveFolder);

        SceneManager.LoadScene(0);
        Expect(() => GameObject.Find("HomePage"), "the home page is shown");
        Find<StartSceneManager>().Continue();
        Say("Continue pressed");

        Expect(() => SceneManager.GetActiveScene().buildIndex >= 1, "loading scene started");
        var loading = Find<LoadingSceneManager>();
        if (loading && loading.GetComponent<Animation>().isPlaying)
            Say("the intro plays");
        else
            Say("no intro: it was seen on an earlier run");
        Expect(() => Find<GameSceneManager>() && Find<SelectLevelRootManager>(), "game scene loaded", 1200);
        EngineLoop.Step();

        var page = Find<SelectLevelRootManager>().transform.Find("Mask/root/Page1");
        foreach (Transform level in page)
        {
            bool grey = level.GetComponent<Image>().material != null;
            bool passed = level.Find("imgPass").gameObject.activeSelf;
            Say($"level {level.name}: {(grey ? "grey (locked)" : "open")}{(passed ? ", passed" : "")}");
        }

        Click(page.Find("1").gameObject);
        var loadingPanel = GameHost.Find<GameSceneManager>().transform.parent.Find("Panels/LoadingPanel");
        Expect(() => loadingPanel.gameObject.activeSelf, "the loading panel is shown");
        Say("loading panel: " + loadingPanel.Find("txtDes").GetComponent<Text>().text);
        var sceneRoot = GameObject.Find("SceneRoot").transform;
        Expect(() => sceneRoot.childCount > 0 && !loadingPanel.gameObject.activeSelf, "level 1 loaded", 300);

        var level1 = sceneRoot.GetChild(0);
        foreach (var node in new[] { "Door", "Lamp", "Window", "Door" })
        {
            Click(level1.Find(node).gameObject);
            Say("tapped " + node);
            GameHost.RunUntil(() => false, 10);
        }
        var win = GameObject.Find("UIRoot").transform.Find("WinPanel");
        Expect(() => win.gameObject.activeSelf, "puzzle solved: the win panel is shown");

        Say("progress saved: " + ReadProgress());
        return 0;
    }

    static string ReadProgress()
    {
        var pm = Zenject.ProjectContext.Container.Resolve<PlayerManager>();
        pm.gameData.ReadData();
        return $"passed up to level {pm.gameData.passMaxLevelIndex + 1}, open up to level {pm.gameData.unlockMaxLevelIndex + 1}, endings [{string.Join(", ", pm.gameData.listEndingString)}]";
    }

    static T Find<T>() where T : Component => GameHost.Find<T>();

    static void Click(GameObject node) => node.GetComponent<NodeController>().OnPointerClick(new PointerEventData(null));

    static void Say(string line) => Out.WriteLine("> " + line);

    static void Expect(Func<bool> condition, string what, int maxFrames = 600)
    {
        if (!GameHost.RunUntil(condition, maxFrames))
        {
            Say("FAILED: " + what);
            Environment.Exit(1);
        }
        Say(what);
    }
}
