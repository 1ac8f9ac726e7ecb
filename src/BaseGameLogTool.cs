/*
 * Shows each logged error or exception as an on-screen popup under the UI root, keeping at most
 * one popup alive and removing it after four seconds. Start hooks the log callback, HandleLog
 * filters by log type, ShowDebugItem replaces the current popup, and Update counts its lifetime
 * down.
 */
using UnityEngine;

public class BaseGameLogTool : MonoBehaviour
{
    private GameObject popItem;
    private float disposeTime = 4f;
	void Start ()
    {
        Debuger.EnableLog = true;
        Application.RegisterLogCallback(HandleLog);
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        string format = "{0}:{1}";
        if (type == LogType.Error || type == LogType.Exception)
        {
            // The text reads as the type, a colon and the message, then the stack trace on the
            // next line; other log types show nothing.
            format = string.Format(format, type, logString + '\n' + stackTrace);
            ShowDebugItem(format);
        }
    }

    private void ShowDebugItem(string str)
    {
        DestroyItem();

        disposeTime = 4f;
        Object obj = Resources.Load("DebugPopItem");
        popItem = Object.Instantiate(obj) as GameObject;
        popItem.transform.parent = Driver.Instance.UIRoot.transform;
        popItem.transform.localPosition = Vector3.zero - new Vector3(0, 300, 0);
        popItem.transform.localScale = Vector3.one;
        UILabel label = popItem.transform.Find("Label").GetComponent<UILabel>();
        label.text = str;
    }

    private void DestroyItem()
    {
        if (popItem != null)
        {
            Destroy(popItem);
            popItem = null;
        }
    }
	
	void Update ()
    {
        if (popItem != null)
        {
            disposeTime -= Time.deltaTime;
            if (disposeTime<0)
            {
                DestroyItem();
            }
        }
	}
}
