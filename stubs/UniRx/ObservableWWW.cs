// Stand-in for UniRx (ObservableWWW), written for this build: HTTP through HttpClient, asset
// bundles from a file or from an http download cached on disk; results on the loop thread.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Disposable = System.Reactive.Disposables.Disposable;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class ObservableWWW
    {
        private static readonly HttpClient Http = new HttpClient();

        /// <summary>The body of a GET request as text.</summary>
        public static IObservable<string> Get(string url) => FromTask(token => Http.GetStringAsync(url, token), s => s);

        /// <summary>Loads an asset bundle from a file path, a file:// URL or an http(s) URL; http
        /// downloads are kept under Application.persistentDataPath per URL and version.</summary>
        public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, int version) =>
            FromTask(token => LocalPathAsync(url, version, token), path =>
            {
                var bundle = AssetBundle.LoadFromFile(path);
                if (bundle == null)
                {
                    throw new IOException("Could not load the asset bundle at " + url);
                }
                return bundle;
            });

        private static async Task<string> LocalPathAsync(string url, int version, CancellationToken token)
        {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                return url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            }
            var root = string.IsNullOrEmpty(Application.persistentDataPath) ? Path.GetTempPath() : Application.persistentDataPath;
            var dir = Path.Combine(root, "AssetBundleCache");
            var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url)));
            var path = Path.Combine(dir, key + "_" + version);
            if (!File.Exists(path))
            {
                var bytes = await Http.GetByteArrayAsync(url, token);
                Directory.CreateDirectory(dir);
                var part = path + "." + Guid.NewGuid().ToString("N") + ".part";
                await File.WriteAllBytesAsync(part, bytes, token);
                File.Move(part, path, true);
            }
            return path;
        }

        // Runs the work off the loop, then delivers the result (made by finish) or the error
        // through EngineLoop.Post. Disposing cancels the work and drops the delivery.
        private static IObservable<R> FromTask<T, R>(Func<CancellationToken, Task<T>> work, Func<T, R> finish) =>
            Rx.Create<R>(o =>
            {
                var cancel = new CancellationTokenSource();
                Task.Run(() => work(cancel.Token)).ContinueWith(t => EngineLoop.Post(() =>
                {
                    if (cancel.IsCancellationRequested)
                    {
                        return;
                    }
                    R result;
                    try
                    {
                        result = finish(t.GetAwaiter().GetResult());
                    }
                    catch (Exception e)
                    {
                        o.OnError(e);
                        return;
                    }
                    o.OnNext(result);
                    o.OnCompleted();
                }), TaskScheduler.Default);
                return Disposable.Create(cancel.Cancel);
            });
    }
}
