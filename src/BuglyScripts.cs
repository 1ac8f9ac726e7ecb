using UnityEngine;
using com.tencent.bugly.unity3d;
public class BuglyScripts : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    Bugly.EnableLog(true);
        // 注册收集应用运行时的严重级别（抛弃低级别足够严重的堆栈日志）
        Bugly.RegisterHandler(LogSeverity.LogError);
        Bugly.SetAppVersion(Driver.VERSION);
        Bugly.SetChannel("bugly_test");
        Bugly.SetReportDelayTime("0");
        Bugly.InitSDK("YOUR_BUGLY_APP_ID");
        Bugly.EnableExceptionHandler();	
	}

	// Update is called once per frame
	void Update () {
		
	}
}
