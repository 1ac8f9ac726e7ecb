/*
 * Sends one-time startup step reports to a reporting server as a comma-separated list in a GET
 * query. SendGameStep checks a per-step flag kept in PlayerPrefs, picks the fields by step number
 * and runs HttpBugRequest as a coroutine on the Driver instance, which only logs the reply.
 */
using UnityEngine;
using System.Collections;

public class ReportTool
{
    public static ulong LocalDataManagerID = 0;
    public static string LocalDataManagerPlayerAccount = string.Empty;
    public static bool isFirstSendStep(int step)
    {
        // The flag is written on the first check, before any request is made, so a step passes
        // here once per device regardless of version.
        if (PlayerPrefs.HasKey("FirstSendGameStep_" + step.ToString()))
        {
            return false;
        }
        else
        {
            PlayerPrefs.SetString("FirstSendGameStep_" + step.ToString(), "true");
            return true;
        }
    }

    public static void SendGameStep(int step)
    {
        if (!isFirstSendStep(step))
        {
            return;
        }
        // Steps from 8 on also carry the player ID and the escaped account name ahead of the
        // device fields.
        if (step < 8)
        {
            if (Driver.Instance != null)
            {
                Driver.Instance.StartCoroutine(HttpBugRequest(step, Time.realtimeSinceStartup, System.Uri.EscapeDataString(SystemInfo.deviceModel).Trim(','), Application.platform, System.Uri.EscapeDataString(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? "WiFi" : "2G/3G/4G")));
            }
        }
        else
        {
            if (Driver.Instance != null)
            {
                Driver.Instance.StartCoroutine(HttpBugRequest(step, Time.realtimeSinceStartup, LocalDataManagerID, System.Uri.EscapeDataString(LocalDataManagerPlayerAccount), System.Uri.EscapeDataString(SystemInfo.deviceModel).Trim(','), Application.platform, System.Uri.EscapeDataString(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork ? "WiFi" : "2G/3G/4G")));
            }
        }
    }

    static IEnumerator HttpBugRequest(params object[] args)
    {
        string url = "http://report.game-server.example/report?type=5" + "&params=";
        // Joins every argument with commas. For example, 1, 2.5, model M, Android and WiFi give
        // params=1,2.5,M,Android,WiFi.
        for (int i = 0; i < args.Length - 1; i++)
        {
            url += args[i] + ",";
        }
        url += args[args.Length - 1];
        WWW www = new WWW(url);
        Debuger.Log("[report反馈]" + www.url);
        yield return www;
        if (www.text != null)
        {
            Debuger.Log("[report反馈]" + www.text);
        }
        if (www.error != null)
        {
            Debuger.Log("[report反馈]" + www.error);
        }
    }
}
