/*
 * Keeps three version lists (server, cache and package) and moves files into the cache. BeginInit
 * reads the cache and package lists from disk and starts fetching one server .ver per group; the
 * Get methods diff the lists into work, Download queues files and WaitForTaskFinish registers
 * callbacks for when the queue drains. Callbacks only fire from Update, which must be called every
 * frame. A downloaded file is written to the cache and recorded in verLocal only when its md5
 * matches its entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;

//资源管理：服务器、缓存（persistentDataPath）、包内（streamingAssetsPath）三份版本列表；下载和回调都在 Update 里；md5 和列表不符的文件不进缓存
public class ResmgrNative
{
    /// <summary>
    /// Progress counters: taskcount counts queued files since the last Clear, downloadcount the
    /// ones stored, currProcess the progress of the oldest running download.
    /// </summary>
    public class TaskState
    {
        public int taskcount;
        public int downloadcount;
        public float currProcess;

        public void Clear()
        {
            taskcount = 0;
            downloadcount = 0;
            currProcess = 0;
        }
    }

    class Task
    {
        public LocalVersion.ResInfo res;
        public Action<LocalVersion.ResInfo, Exception> onDown;
        public string url;
        public WWW www;
    }

    public static ResmgrNative Instance = new ResmgrNative();
    public TaskState taskState = new TaskState();
    public LocalVersion verLocal = new LocalVersion();
    LocalVersion verPackage = new LocalVersion();
    LocalVersion verServer = new LocalVersion();
    string url;
    int maxTask = 1;
    /// <summary>
    /// Non-null while the server lists are still awaited.
    /// </summary>
    Action<Exception> onInit;
    List<WWW> initList = new List<WWW>();
    Queue<Task> queued = new Queue<Task>();
    List<Task> running = new List<Task>();
    List<Action> waits = new List<Action>();

    /// <summary>
    /// url must end with '/', as names are appended directly: base + "common.ver". verServer is not
    /// reset here, only by Clear.
    /// </summary>
    public void BeginInit(string url, Action<Exception> onInit, string[] groups, int maxTask, bool unused)
    {
        this.url = url;
        this.onInit = onInit;
        this.maxTask = maxTask;
        verLocal = new LocalVersion();
        verLocal.Read(Application.persistentDataPath, groups);
        verPackage = new LocalVersion();
        verPackage.Read(Application.streamingAssetsPath, groups);
        initList = groups.Select(g => new WWW(url + g + ".ver")).ToList();
    }

    public IList<LocalVersion.ResInfo> GetNeedDownloadRes(string[] groups)
    {
        // A server entry is needed when its group is asked for and the cache lacks it or holds a
        // different md5 string; cached x against server y lists it.
        return verServer.entries.Values.Where(r => groups.Contains(LocalVersion.Group(r.path)) && (!verLocal.entries.ContainsKey(r.path) || verLocal.entries[r.path].md5 != r.md5)).ToList();
    }

    public IList<LocalVersion.ResInfo> GetLocaloadRes(string[] groups)
    {
        // Only files missing from the cache count, so a cached file is never replaced by the
        // package copy, even with another md5.
        return verPackage.entries.Values.Where(r => groups.Contains(LocalVersion.Group(r.path)) && !verLocal.entries.ContainsKey(r.path)).ToList();
    }

    public void Download(LocalVersion.ResInfo res, Action<LocalVersion.ResInfo, Exception> onDown, bool fromPackage)
    {
        string from = fromPackage ? new Uri(Path.Combine(Application.streamingAssetsPath, res.path)).AbsoluteUri : url + res.path;
        queued.Enqueue(new Task { res = res, onDown = onDown, url = from });
        taskState.taskcount++;
    }

    public void WaitForTaskFinish(Action onFinish)
    {
        // Fires on the first Update with nothing queued or running, even if nothing was ever
        // queued.
        waits.Add(onFinish);
    }

    /// <summary>
    /// Pending and running tasks are dropped without calling their onDown; verLocal and verPackage
    /// are kept.
    /// </summary>
    public void Clear()
    {
        queued.Clear();
        running.Clear();
        waits.Clear();
        initList.Clear();
        onInit = null;
        verServer = new LocalVersion();
        taskState.Clear();
    }

    public void LoadBytesFromCache(string path, string tag, Action<byte[], string> onLoad)
    {
        string file = Path.Combine(Application.persistentDataPath, path);
        // A missing file is logged and onLoad is never called.
        if (!File.Exists(file))
        {
            Debug.LogError("缓存里没有 " + file);
            return;
        }
        onLoad(File.ReadAllBytes(file), tag);
    }

    public void Update()
    {
        if (onInit != null && initList.All(w => w.isDone))
        {
            // Cleared before the call, so init reports only once and a callback that calls
            // BeginInit again keeps its new onInit.
            Action<Exception> callback = onInit;
            onInit = null;
            // If any group fails, no list is parsed and one exception names the first failed URL.
            WWW failed = initList.FirstOrDefault(w => w.error != null);
            if (failed == null)
            {
                initList.ForEach(w => verServer.Parse(w.text));
            }
            callback(failed == null ? null : new Exception(failed.url + ": " + failed.error));
        }
        foreach (Task task in running.ToArray())
        {
            // Iterates a copy; Remove returning false skips tasks an earlier onDown in this loop
            // dropped with Clear.
            if (task.www.isDone && running.Remove(task))
            {
                Finish(task);
            }
        }
        // Fills up to maxTask, in queue order; with maxTask 1 files load one at a time, and with 0
        // none ever start.
        while (running.Count < maxTask && queued.Count > 0)
        {
            Task task = queued.Dequeue();
            task.www = new WWW(task.url);
            running.Add(task);
        }
        taskState.currProcess = running.Count > 0 ? running[0].www.progress : 0;
        if (running.Count == 0 && queued.Count == 0 && waits.Count > 0)
        {
            // Copied and cleared first, so a callback can add waits for the next drain.
            Action[] finished = waits.ToArray();
            waits.Clear();
            foreach (Action action in finished)
            {
                action();
            }
        }
    }

    void Finish(Task task)
    {
        Exception err = task.www.error == null ? null : new Exception(task.url + ": " + task.www.error);
        // The hash is compared as lowercase hex, so an uppercase md5 in the list still matches.
        if (err == null && Convert.ToHexStringLower(MD5.HashData(task.www.bytes)) != task.res.md5.ToLower())
        {
            err = new Exception(task.url + ": md5 与版本列表不符");
        }
        if (err == null)
        {
            string file = Path.Combine(Application.persistentDataPath, task.res.path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, task.www.bytes);
            // Recorded in memory only; it reaches a .ver file only through LocalVersion.Save.
            verLocal.entries[task.res.path] = task.res;
            taskState.downloadcount++;
        }
        // Called on success and failure alike; on failure nothing is written and verLocal is
        // unchanged.
        task.onDown(task.res, err);
    }
}
