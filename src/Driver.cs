/*
 * Boots the app: Awake makes this the persistent singleton, shows the loading screen and hands it
 * a completion callback. When loading finishes, AllFinshComplete starts a local resource check,
 * and once that reports done, InitDLL loads the game logic assembly from cached bytes and attaches
 * its GameData component. Update forwards every frame to the resource manager, which drives its
 * per-frame work.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using UnityEngine;

public class Driver : MonoBehaviour
{ 
	public static string AC_DLL = "common/data/Assembly-CSharp.bytes";
    
    public static string SERVER_URL = "http://www.game-server.example";   
    public static string VERSION_URL = SERVER_URL + "/ver.html";

    public static string RES_URL1 = "http://cdn1.game-server.example/";
    public static string RES_URL2 = "http://res.game-server.example/";
    public static string RES_URL3 = "http://www.game-server.example/";
    public static string RES_URL4 = "http://203.0.113.10/";
    public static string RES_URL5 = "http://203.0.113.11/";
    public static string RES_URL6 = "http://203.0.113.12/";

    /// <summary>
    /// The loading screen tries these in order, one per connection attempt, wrapping back to the
    /// first after the sixth.
    /// </summary>
    public static List<string> RES_URL_List = new List<string>(){RES_URL1, RES_URL2, RES_URL3,RES_URL4,RES_URL5,RES_URL6};
    public static string SoureceVersion
    {
        get
        {
            return "14";
        }
    }
    public static string VERSION = "0.1.4";
	public static string UMENG_IOS_KEY = "YOUR_UMENG_IOS_KEY";
	public static string UMENG_ANDROID_KEY = "YOUR_UMENG_ANDROID_KEY";
    public static Driver Instance;
	void Awake()
	{
		Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DontDestroyOnLoad(transform.gameObject);
        Application.targetFrameRate = 60;
        UIRoot = GameObject.Find("UI Root");
        loading = GameObject.Find("UI Root").transform.Find("Camera/loading").gameObject;
        loading.SetActive(true);
        // Assigned before the component is added, so the callback is already in place by the time
        // the loading screen finishes.
        LoadingUIManager.AllFinsh = AllFinshComplete;
        loading.AddComponent<LoadingUIManager>();
	}

	void Start()
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId(UMENG_ANDROID_KEY,"haoyoukuaibao");
		Umeng.GA.StartLevel("your level name");
	}
		
    public string traceStr = string.Empty;
    public GameObject loading;
    public bool isUpdataVersion = false;
    public GameObject UIRoot;
    private void AllFinshComplete()
    {
        //加载核心逻辑
        LoadingUIManager.instance.loadingState.text = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "检查本地资源..." : "Checking local resources...";		
        BaseCheckDownLoad.AllFinsh = InitDLL;
        BaseCheckDownLoad.CheckDownLoadRes();

    }
    private void InitDLL()
    {
		ResmgrNative.Instance.LoadBytesFromCache(AC_DLL,"Assembly-CSharp.bytes",(bytes,txt)=>{
			Assembly assembly= Assembly.Load(bytes);	
			// Only a type named GameData is attached; if the assembly lacks it, nothing further
			// starts.
			if (assembly.GetType("GameData") != null )
			{
				gameObject.AddComponent(assembly.GetType("GameData"));
			}
		});
		
		
    }

	void Update()
	{
		ResmgrNative.Instance.Update();
	}
        
}
