using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

//测试把本程序集当作 Assembly-CSharp.bytes，这个 GameData 就是里面的游戏逻辑
public class GameData : MonoBehaviour
{
    /// <summary>
    /// The package test waits for the loading object to vanish, which this Awake brings about by
    /// disposing the loading UI.
    /// </summary>
    void Awake()
    {
        Debug.Log("GameData 已加载");
        LoadingUIManager.instance.Dispose();
    }
}

public class LoadingTests : IDisposable
{
    /// <summary>
    /// A new Guid per instance; xUnit builds one instance per test, so tests never share folders.
    /// </summary>
    string dir = Path.Combine(Path.GetTempPath(), "loading-" + Guid.NewGuid());
    string server, package, cache;
    GameObject[] scene;

    public LoadingTests()
    {
        server = Path.Combine(dir, "server");
        package = Application.streamingAssetsPath = Path.Combine(dir, "StreamingAssets");
        cache = Application.persistentDataPath = Path.Combine(dir, "PersistentData");
        // English culture gives English loading texts; the Chinese test overrides it.
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(dir, true);
    }

    void Start(params string[] urls)
    {
        Driver.RES_URL_List = new List<string>(urls);
        scene = Example.Build();
    }

    void Stop()
    {
        Array.ForEach(scene, UnityEngine.Object.Destroy);
        // This frame removes the dead objects from the scene list and drops their coroutines.
        Application.RunFrame();
    }

    /// <summary>
    /// Runs frames with 2 ms pauses until done or the timeout; the final assert fails the test on
    /// timeout.
    /// </summary>
    static void RunUntil(Func<bool> done, float seconds = 20)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!done() && Time.realtimeSinceStartup < end)
        {
            Application.RunFrame();
            Thread.Sleep(2);
        }
        Assert.True(done());
    }

    static void Put(string root, string path, object content)
    {
        byte[] bytes = content as byte[] ?? Encoding.UTF8.GetBytes((string)content);
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, path)));
        File.WriteAllBytes(Path.Combine(root, path), bytes);
        // Putting a path again adds a second line, and Parse keeps the later md5: b.txt put as b1
        // then b2 ends listed with b2's hash.
        File.AppendAllText(Path.Combine(root, "common.ver"), Convert.ToHexStringLower(MD5.HashData(bytes)) + "  " + path + "\n");
    }

    static string Url(string root) => new Uri(root).AbsoluteUri + "/";
    static string State() => LoadingUIManager.instance.loadingState.text;
    static UILabel PopLabel() => Driver.Instance.UIRoot.transform.Find("DebugPopItem(Clone)/Label")?.GetComponent<UILabel>();

    [Fact]
    public void StartShowsLoadingScreen()
    {
        Start(Url(server));
        // Reset first, so the assert below shows startup turned logging on.
        Debuger.EnableLog = false;
        Application.RunFrame();
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(0, LoadingUIManager.instance.UploadProgressUI.value);
        Assert.True(Debuger.EnableLog);
        Assert.Equal("others", platform.platformString);
    }

    [Fact]
    public void FirstStartDownloadsAllThenOnlyChangedFiles()
    {
        Put(server, "common/a.txt", "a1");
        Put(server, "common/b.txt", "b1");
        Put(server, "common/data/c.txt", "c1");
        Start(Url(server));
        RunUntil(() => State() == "Checking local resources...");
        Assert.Equal("c1", File.ReadAllText(Path.Combine(cache, "common/data/c.txt")));
        // One line per downloaded file.
        Assert.Equal(3, File.ReadAllLines(Path.Combine(cache, "common.ver")).Length);
        Stop();

        Put(server, "common/b.txt", "b2");
        // Changing only the file, not the cache list, keeps a.txt's listed md5 equal to the
        // server's, so the test expects it to be left alone.
        File.WriteAllText(Path.Combine(cache, "common/a.txt"), "kept");
        Start(Url(server));
        RunUntil(() => State() == "Checking local resources...");
        Assert.Equal("b2", File.ReadAllText(Path.Combine(cache, "common/b.txt")));
        Assert.Equal("kept", File.ReadAllText(Path.Combine(cache, "common/a.txt")));
    }

    [Fact]
    public void NextUrlTakenAfterFailingOne()
    {
        Put(server, "common/a.txt", "a1");
        //这个镜像的两个文件和它的列表对不上：只换一次地址
        string bad = Path.Combine(dir, "bad");
        Put(bad, "common/a.txt", "old");
        Put(bad, "common/b.txt", "old");
        File.WriteAllText(Path.Combine(bad, "common.ver"), "1  common/a.txt\n1  common/b.txt\n");
        // Expected order: the missing folder fails its list, the bad mirror fails md5 on its files
        // and the real server succeeds.
        Start(Url(Path.Combine(dir, "none")), Url(bad), Url(server));
        RunUntil(() => State() == "Checking local resources...");
        Assert.Equal("a1", File.ReadAllText(Path.Combine(cache, "common/a.txt")));
    }

    [Fact]
    public void PackageCopiedOncePerVersionWithoutOverwritingAndGameDataAdded()
    {
        Put(server, "common/a.txt", "server");
        Put(package, "common/a.txt", "package");
        // The package carries this test assembly under Driver.AC_DLL, so GameData is in it.
        Put(package, Driver.AC_DLL, File.ReadAllBytes(typeof(GameData).Assembly.Location));
        Start(Url(server));
        RunUntil(() => GameObject.Find("loading") == null);
        // The server copy, not the package one, is expected in the cache.
        Assert.Equal("server", File.ReadAllText(Path.Combine(cache, "common/a.txt")));
        Stop();

        //同一版本再启动：不再拷贝，缓存里没有逻辑程序集就弹错
        File.Delete(Path.Combine(cache, "common.ver"));
        File.Delete(Path.Combine(cache, Driver.AC_DLL));
        // A missing server, so no download can put the assembly back.
        Start(Url(Path.Combine(dir, "none")));
        RunUntil(() => PopLabel() != null);
        Assert.False(File.Exists(Path.Combine(cache, Driver.AC_DLL)));
        Assert.NotNull(GameObject.Find("loading"));
    }

    [Fact]
    public void ErrorLogShowsPopUpForFourSeconds()
    {
        Start(Url(server));
        Application.RunFrame();
        Debug.LogError("boom");
        // The pop-up shows as soon as the error is logged, before another frame runs.
        Assert.StartsWith("Error:boom\n", PopLabel().text);
        RunUntil(() => PopLabel() == null, 5);
    }

    [Fact]
    public void GameStepReportedOncePerInstall()
    {
        Start(Url(server));
        Application.RunFrame();
        List<string> logs = new List<string>();
        Application.RegisterLogCallback((message, stack, type) => logs.Add(message));
        ReportTool.SendGameStep(5);
        ReportTool.SendGameStep(5);
        // Reporting the same step twice is expected to log one report line.
        Assert.Single(logs.FindAll(m => m.StartsWith("[report反馈]http://report.game-server.example/report?type=5&params=5,")));
        RunUntil(() => logs.Count == 2);
    }

    [Fact]
    public void LoadingTextsInChineseUnderChineseCulture()
    {
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        Start(Url(server));
        RunUntil(() => State() == "正在检查版本...(6)");
    }

    [Fact]
    public void ProgressBarNeverGoesBack()
    {
        Start(Url(server));
        LoadingUIManager.instance.SetProgressValue(0.5f);
        LoadingUIManager.instance.SetProgressValue(0.2f);
        // The lower value is ignored, so the bar keeps 0.5.
        Assert.Equal(0.5f, LoadingUIManager.instance.UploadProgressUI.value);
    }
}
