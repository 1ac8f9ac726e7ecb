/*
 * Copies the resource groups listed in copyGroups into local storage through the resource manager,
 * then calls FileCopyFinshFunc. BeginLoadRes builds the list, and DownLoadfiles issues each
 * entry's download. Each successful callback removes its entry, and the last removal saves the
 * local version record before Finish runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections;
using UnityEngine;

public class InitFileInfoTool
{
    private static InitFileInfoTool instance = null;
    public static InitFileInfoTool GetInstance()
    {
        if (instance == null)
        {
            instance = new InitFileInfoTool();
        }
        return instance;
    }
    private const string FirstEnterGame = "FirstEnterGame";
    /// <summary>
    /// Reading this has a side effect: the first read for a given VERSION stores a marker and
    /// returns true, and every later read returns false.
    /// </summary>
    public bool isFirstCopy
    {
        get
        {
            if (PlayerPrefs.HasKey(FirstEnterGame + Driver.VERSION))
            {
                return false;
            }
            else
            {
                PlayerPrefs.SetString(FirstEnterGame + Driver.VERSION, "true");
                return true;
            }
            
        }
    }
    //选择完全和部分拷贝的目录
    public string [] copyGroups = new string[] {"common"};
    //完全拷贝完成回调，用于环境重置
    public static Action FileCopyFinshFunc;
    IList<LocalVersion.ResInfo> downLoadList;
	private float total;
    public void BeginLoadRes()
    {
		downLoadList= ResmgrNative.Instance.GetLocaloadRes(copyGroups);
		total = downLoadList.Count;
        if(downLoadList.Count > 0) { 
            DownLoadfiles();
        }
        else {
			Finish();		
        }
    }

	private void DownLoadfiles()
    {
		ResmgrNative.Instance.taskState.Clear();
        foreach (var res in downLoadList) { 
			res.Download((resinfo,err)=>DownLoadCallBack(resinfo,err),true, true);
        }
        // Entries still in the list are issued again when the resource manager calls this method
        // back after its tasks finish.
        if (downLoadList.Count > 0)
        {
            ResmgrNative.Instance.WaitForTaskFinish(DownLoadfiles);
        }
    }

    private void DownLoadCallBack(LocalVersion.ResInfo resinfo, Exception err)
    {
		if (err == null)
		{
			// Locked because the callbacks share the list. The count reaching zero is what
			// triggers the save, so failed entries keep it above zero.
			lock(downLoadList) {                
				downLoadList.Remove(resinfo);
				LoadingUIManager.instance.loadingState.text = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "解压资源..." : "Decompression resource...";

				if(downLoadList.Count==0) {
					onDownLoadFinish();
				}
			}
		}
		else {
			Debug.LogError(err.Message);
		}
    }

	/// <summary>
	/// 下完所有数据
	/// </summary>
	private void onDownLoadFinish()
	{
		ResmgrNative.Instance.verLocal.Save(copyGroups);
		Finish();
	}

	/// <summary>
	/// 资源拷贝完成，清楚上层引用
	/// </summary>
	private void Finish()
	{
		ResmgrNative.Instance.taskState.Clear();
		if (FileCopyFinshFunc != null)
		{
			FileCopyFinshFunc();
		}

	}
}
