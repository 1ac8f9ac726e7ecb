// 宿主：替 Unity 搭好场景里的物体，然后一帧帧地跑，直到被停下。
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Example
{
    public static void Main(string[] args)
    {
        // With no arguments one local server is used; otherwise each argument becomes one entry of
        // the resource URL list, in the order given.
        Driver.RES_URL_List = new List<string>(args.Length > 0 ? args : new[] { "http://127.0.0.1:8000/" });
        Build();
        while (true)
        {
            Application.RunFrame();
            // Milliseconds to sleep per frame: at 60 fps this is 1000 / 60 = 16 ms. While
            // targetFrameRate is still 0, Max avoids a division by zero and gives a 1000 ms wait.
            Thread.Sleep(1000 / Math.Max(Application.targetFrameRate, 1));
        }
    }

    //UI Root/Camera/loading、DebugPopItem 预制体、挂着 Driver 的物体
    public static GameObject[] Build()
    {
        GameObject root = new GameObject("UI Root");
        GameObject loading = Child(Child(root, "Camera"), "loading");
        Child(loading, "loadingTxt").AddComponent<UILabel>();
        Child(loading, "loadingState").AddComponent<UILabel>();
        Child(loading, "DefaultLogo");
        Child(loading, "MaskLogoBG");
        Child(Child(Child(Child(loading, "GameLogo"), "Logo"), "GameTip"), "GameTip").AddComponent<UILabel>();
        Child(loading, "UploadProgressUI").AddComponent<UISlider>();
        GameObject popItem = new GameObject("DebugPopItem");
        Child(popItem, "Label").AddComponent<UILabel>();
        // Register takes the prefab tree out of the scene, so this object is only ever used as a
        // template.
        Resources.Register("DebugPopItem", popItem);
        GameObject driver = new GameObject("Driver");
        driver.AddComponent<Driver>();
        driver.AddComponent<BaseGameLogTool>();
        driver.AddComponent<BuglyScripts>();
        // Callers destroy exactly these two roots. The prefab is left out because it is not in the
        // scene.
        return new[] { root, driver };
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }
}
