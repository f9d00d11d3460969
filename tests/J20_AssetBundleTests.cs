/*
 * Runs the startup asset bundle update against a local HTTP server. The client fetches a version
 * list and offers a download when a newer version is listed. It records and caches what it
 * downloaded, otherwise loading the bundle from streaming assets. Errors raise dialogs whose
 * answers retry or quit. Each test gets its own server, temp folder and counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class J20_AssetBundleTests : IDisposable
{
    const string Bundle = "{\"NumericalSettings\":{\"$type\":\"NumericalSettings\"}}";
    readonly HttpListener http = new HttpListener();
    /// <summary>
    /// Gate that Serve awaits. RunContinuationsAsynchronously keeps the server loop from resuming
    /// inside Boot's TrySetResult call.
    /// </summary>
    readonly TaskCompletionSource open = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
    readonly string url, assets = Application.streamingAssetsPath;
    string versions;
    int downloads;

    public J20_AssetBundleTests()
    {
        // Binding port 0 lets the OS pick a free loopback port, which is then released and reused
        // for the HttpListener prefix.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        http.Prefixes.Add(url);
        http.Start();
        Task.Run(Serve);
        // Streaming assets points at a new temp folder holding the local numerical bundle.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "numerical"), Bundle);
    }

    public void Dispose()
    {
        http.Close();
        Application.streamingAssetsPath = assets;
    }

    async Task Serve()
    {
        while (http.IsListening)
        {
            var c = await http.GetContextAsync();
            // Answers only once the start scene's dialogs are up.
            await open.Task.WaitAsync(TimeSpan.FromSeconds(5));
            var path = c.Request.Url.AbsolutePath;
            if (path == "/b") Interlocked.Increment(ref downloads);
            // /v serves the current version list, and /b serves the bundle and counts the
            // download. Any other path gets 404, as does /v before versions is set.
            var body = path == "/v" ? versions : path == "/b" ? Bundle : null;
            c.Response.StatusCode = body == null ? 404 : 200;
            if (body != null) c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
            c.Response.Close();
        }
    }

    /// <summary>
    /// Builds a version list with one numerical entry per version, each downloading from url plus
    /// file. List("b", 2, 3) lists versions 2 and 3, both at /b.
    /// </summary>
    string List(string file, params int[] listed) =>
        "{\"name\":\"v\",\"VersionList\":[" + string.Join(",", listed.Select(version => "{\"AssetBundleName\":\"numerical\",\"AssetBundleVersion\":" + version +
        ",\"DownloadUrl\":\"" + url + file + "\",\"FileSize\":\"1KB\"}")) + "]}";

    /// <summary>
    /// Starts with the server's /v as the version list address and loads scene 0. After one frame
    /// it lets the server answer.
    /// </summary>
    void Boot(string folder = null)
    {
        World.Start(folder, url + "v");
        SceneManager.LoadScene(0);
        World.Frames(1);
        open.TrySetResult();
    }

    /// <summary>
    /// Steps a frame every 10 ms until the condition holds or 5 s pass.
    /// </summary>
    static void Wait(Func<bool> done)
    {
        for (var end = DateTime.Now.AddSeconds(5); !done() && DateTime.Now < end; Thread.Sleep(10))
            World.Frames(1);
        Assert.True(done());
    }

    static bool TwoShown => World.Find<TwoChoiceMessageController>().gameObject.activeSelf;

    /// <summary>
    /// Checks the open dialog's text, then clicks the one-choice button or the two-choice second
    /// button. The second button accepts or retries.
    /// </summary>
    static void Answer(string message)
    {
        var one = World.Find<OneChoiceMessageController>();
        var two = World.Find<TwoChoiceMessageController>();
        Wait(() => one.gameObject.activeSelf || TwoShown);
        Assert.Equal(message, (TwoShown ? two.MessageText : one.MessageText).text);
        (TwoShown ? two.Button2 : one.Button).OnPointerClick(null);
    }

    static object Numerical() => typeof(PlayerManager).GetField("_numSettings", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetValue(World.Resolve<PlayerManager>());

    static Dictionary<string, int> Recorded() =>
        World.Resolve<SaveHandler>().GetValue(GameHost.Settings.ABManagerSettings.LoacalAbVersionRecorderTitle, new Dictionary<string, int>());

    [Fact]
    public void J20_AssetBundles()
    {
        // The newest listed version is the one downloaded and recorded.
        versions = List("b", 2, 3);
        Boot();
        Answer("检测到更新，更新包大小1KB。");
        Wait(() => Numerical() != null && GameObject.Find("HomePage"));
        Assert.Equal(3, Recorded()["numerical"]);
        Assert.Equal(1, downloads);
        // The next start finds version 3 recorded and loads the cached download without asking.
        World.Resolve<SaveHandler>().ApplyChangesToDatabase();
        Boot(Application.persistentDataPath);
        Wait(() => Numerical() != null);
        Assert.False(TwoShown);
        Assert.Equal(1, downloads);
    }

    [Fact]
    public void NoNewerVersionLoadsTheLocalBundleAndAMissingOneOffersOnlyQuit()
    {
        // Listing only version 1 downloads and records nothing, and the local bundle is loaded.
        versions = List("b", 1);
        Boot();
        Wait(() => Numerical() != null);
        Assert.Equal(0, downloads);
        Assert.Empty(Recorded());

        File.Delete(Path.Combine(Application.streamingAssetsPath, "numerical"));
        Boot();
        Answer("加载资源时出错。");
        Assert.True(Application.isQuitting);
        Assert.Null(Numerical());
    }

    [Fact]
    public void FailedVersionListOffersRetryAndAFailedUpdateRecordsNothing()
    {
        // versions is still null, so the list request gets 404 and a retry is offered. The retried
        // list points at a missing file, so the update fails.
        Boot();
        Wait(() => TwoShown);
        versions = List("missing", 2);
        Answer("连接服务器失败,是否重试?");
        Answer("检测到更新，更新包大小1KB。");
        Answer("更新时出错。");
        Assert.True(Application.isQuitting);
        Assert.Empty(Recorded());
        Assert.Null(Numerical());
    }
}
