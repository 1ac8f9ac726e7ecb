// 替身：Unity 引擎（UnityEngine）。不重建引擎，只有脚本调用的成员；Unity 没有的只有 Application.RunFrame()（跑一帧）和 Resources.Register（宿主登记预制体）。
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum LogType { Error, Log, Exception }
    public enum RuntimePlatform { LinuxPlayer }
    public enum NetworkReachability { ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Chinese, ChineseSimplified, ChineseTraditional, English }
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public class Object
    {
        public string name;
        internal bool dead;
        /// <summary>
        /// Only GameObjects can be copied here. Unlike Unity, clones get no Awake call, their
        /// Transform values are not copied, and component fields still point at the original
        /// objects instead of their clones.
        /// </summary>
        public static Object Instantiate(Object original) => ((GameObject)original).Clone(original.name + "(Clone)");
        public static void DontDestroyOnLoad(Object target) { }
        /// <summary>
        /// Takes effect at once and calls no OnDestroy, unlike Unity, which destroys after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g)
            {
                foreach (var t in g.Tree())
                {
                    t.dead = true;
                    t.components.ForEach(c => c.dead = true);
                }
                g.transform.parent = null;
            }
            else if (obj is Component c)
            {
                c.dead = c.gameObject.components.Remove(c);
            }
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform;
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            scene.Add(this);
        }
        /// <summary>
        /// Matches the exact name only; Unity also accepts a '/' path here.
        /// </summary>
        public static GameObject Find(string name) => scene.FirstOrDefault(g => !g.dead && g.name == name && g.activeInHierarchy);
        public void SetActive(bool value) => active = value;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            (c as MonoBehaviour)?.Call("Awake");
            return c;
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(t => t.gameObject.Tree()).Prepend(this);
        internal GameObject Clone(string cloneName)
        {
            var g = new GameObject(cloneName) { active = active };
            foreach (var c in components.Skip(1))
            {
                var k = (Component)c.MemberwiseClone();
                k.gameObject = g;
                g.components.Add(k);
            }
            foreach (var t in transform.children)
            {
                t.gameObject.Clone(t.gameObject.name).transform.parent = g.transform;
            }
            return g;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal new object MemberwiseClone() => base.MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform p;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent
        {
            get => p;
            set
            {
                p?.children.Remove(this);
                p = value;
                p?.children.Add(this);
            }
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var n in path.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == n);
            }
            return t;
        }
    }

    public class MonoBehaviour : Component
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator e;
            public int frame;
        }
        static List<Routine> routines = new List<Routine>();
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { owner = this, e = routine };
            routines.Add(r);
            Step(r);
        }
        public void StopAllCoroutines() => routines.RemoveAll(r => r.owner == this);

        static void Step(Routine r)
        {
            r.frame = Time.frameCount;
            try
            {
                if (!r.e.MoveNext())
                {
                    routines.Remove(r);
                }
            }
            catch (Exception e)
            {
                routines.Remove(r);
                Debug.LogException(e);
            }
        }

        internal void Call(string method)
        {
            try
            {
                var r = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
                if (r is IEnumerator e)
                {
                    StartCoroutine(e);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Frame()
        {
            foreach (var g in GameObject.scene.ToArray())
            {
                foreach (var b in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.dead || !g.activeInHierarchy)
                    {
                        continue;
                    }
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                }
            }
            GameObject.scene.RemoveAll(g => g.dead);
            routines.RemoveAll(r => r.owner.dead);
            foreach (var r in routines.ToArray())
            {
                var y = r.e.Current;
                // WaitForSeconds is timed in real time, where Unity uses scaled time; any other
                // yielded value, including a nested IEnumerator that Unity would wait for, resumes
                // on the next frame.
                if (r.frame < Time.frameCount && !(y is WaitForEndOfFrame) && !(y is WaitForSeconds w && Time.realtimeSinceStartup < w.until) && !(y is WWW www && !www.isDone))
                {
                    Step(r);
                }
            }
            foreach (var r in routines.Where(r => r.e.Current is WaitForEndOfFrame).ToArray())
            {
                Step(r);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float until;
        public WaitForSeconds(float seconds) => until = Time.realtimeSinceStartup + seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static class Application
    {
        static LogCallback onLog;
        public static int targetFrameRate;
        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Only a "zh" UI culture gives Chinese (always simplified), and every other culture gives
        /// English, unlike Unity's real device language.
        /// </summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
        public static string persistentDataPath = Path.GetFullPath("PersistentData");
        public static string streamingAssetsPath = Path.GetFullPath("StreamingAssets");
        public static void RegisterLogCallback(LogCallback handler) => onLog = handler;
        internal static void Log(string message, string stackTrace, LogType type)
        {
            Console.WriteLine(message);
            onLog?.Invoke(message, stackTrace, type);
        }

        // 跑一帧：各组件的 Start、Update，然后协程
        public static void RunFrame()
        {
            float now = Time.realtimeSinceStartup;
            Time.deltaTime = now - Time.last;
            Time.last = now;
            Time.frameCount++;
            MonoBehaviour.Frame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(message + "", new StackTrace(1).ToString(), LogType.Log);
        public static void LogError(object message) => Application.Log(message + "", new StackTrace(1).ToString(), LogType.Error);
        public static void LogException(Exception exception) => Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
    }

    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();
        internal static float last;
        internal static int frameCount;
        public static float deltaTime;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceModel => Environment.MachineName;
    }

    public static class PlayerPrefs
    {
        static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        /// <summary>
        /// Each SetString appends a tab-separated line, so a key set twice has two lines; Unity
        /// overwrites the value and keeps prefs in per-platform storage.
        /// </summary>
        public static bool HasKey(string key) => File.Exists(file) && File.ReadLines(file).Any(l => l.Split('\t')[0] == key);
        public static void SetString(string key, string value)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.AppendAllText(file, key + "\t" + value + "\n");
        }
    }

    public static class Resources
    {
        static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        // 宿主登记预制体；它不在场景里运行
        public static void Register(string name, GameObject prefab)
        {
            GameObject.scene.RemoveAll(prefab.Tree().Contains);
            prefabs[name] = prefab;
        }
        public static Object Load(string path) => prefabs.GetValueOrDefault(path);
    }

    public class WWW
    {
        static HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false });
        volatile bool done;
        public string url;
        public byte[] bytes;
        public string error;
        public float progress;
        public bool isDone => done;
        public string text => bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes);

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://"))
                    {
                        bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    }
                    else
                    {
                        var r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                        if (!r.IsSuccessStatusCode)
                        {
                            throw new Exception((int)r.StatusCode + " " + r.ReasonPhrase);
                        }
                        var s = await r.Content.ReadAsStreamAsync();
                        var m = new MemoryStream();
                        var b = new byte[65536];
                        int n;
                        while ((n = await s.ReadAsync(b)) > 0)
                        {
                            m.Write(b, 0, n);
                            progress = (float)m.Length / (r.Content.Headers.ContentLength ?? m.Length);
                        }
                        bytes = m.ToArray();
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
                progress = 1;
                done = true;
            });
        }
    }
}
