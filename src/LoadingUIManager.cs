/*
 * Drives the loading screen's version check and update download. Start waits half a second, then
 * StartLoading asks the resource manager to initialise against one server address, choosing the
 * next one on each retry. OnInitResFinish fetches the list of changed resources and downloads
 * them; each success removes its entry, and once the list is empty the local version is saved and
 * loading finishes. Update shows progress and restarts the attempt when the connection times out
 * or download progress stalls. Finish runs once and invokes AllFinsh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class LoadingUIManager : MonoBehaviour
{
    public UILabel loadingText;
	public UILabel loadingState;

    void Awake()
    {
        instance = this;
        loadingText = transform.Find("loadingTxt").gameObject.GetComponent<UILabel>();
        loadingState = transform.Find("loadingState").gameObject.GetComponent<UILabel>();
        DefaultLogo = transform.Find("DefaultLogo").gameObject;
        MaskLogoBG = transform.Find("MaskLogoBG").gameObject;
        GameLogo = transform.Find("GameLogo").gameObject;
        UploadProgressUI = transform.Find("UploadProgressUI").GetComponent<UISlider>();
        SetProgressValue(0);
        //loading提示文字
        GameObject messageObject = GameLogo.transform.Find("Logo/GameTip/GameTip").gameObject;
        UILabel gameTipUILabel = messageObject.GetComponent<UILabel>();
        if (gameTipUILabel != null)
        {
            gameTipUILabel.text = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防上当受骗。适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。" : "";
        }
        ReportTool.SendGameStep(1);
    }
    public void Dispose()
    {
        Destroy(gameObject);
    }
    public static LoadingUIManager instance
    {
        get;
        private set;
    }

    public static Action AllFinsh = null;
    private bool isLoadTimeout;
    private float loadTimeout = 10f;
    private float upLoadTimeout = 20f;
    private string strState = string.Empty;
    public UISlider UploadProgressUI;
    private float progressLastValue;
    //设置 图标加载的百分比 
    public void SetProgressValue(float _value)
    {
        // Progress never moves backwards, so a retry that restarts counting leaves the bar where
        // it was.
        if (_value < progressLastValue)
        {
            return;
        }
        progressLastValue = _value;
        if (UploadProgressUI != null)
        {
            UploadProgressUI.value = _value;
        }
    }

    int maxCount = 6;
    string[] groupsWant;
    IList<LocalVersion.ResInfo> downLoadList;
    private bool isFinshIntoGame = false;
	private float total;
    IEnumerator Start()
    {
        if (GameLogo != null && !GameLogo.activeInHierarchy)
        {
            GameLogo.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        StartLoading();
    }
    int index = 0;
    #region 更新
    
    private bool beginLoad = false;
    private GameObject DefaultLogo;
    private GameObject MaskLogoBG;
    private GameObject GameLogo;
    private void StartLoading()
    {
        // index counts the attempts made; once seven have been made (index 0 to 6), loading stops
        // trying the server and finishes with what is local.
        if (index > maxCount)
        {
            LoadIntoMemory();
            return;
        }
        else
        {
            beginLoad = false;
            ResmgrNative.Instance.Clear();
            strState =  AppLanguage.SystemLanguage == SystemLanguage.Chinese ?"正在检查版本..." : "Checking version...";             
            // Shows the remaining tries, e.g. (6) on the first attempt down to (0) on the last.
            strState += "(" +(maxCount - index).ToString() + ")";
            loadingState.text = strState;
        }

		if (Application.isEditor)
        {
			groupsWant = new string[] { "common" };
        }
        else
        {
			groupsWant = new string[] { "common" };
        }
        
        // With six addresses, attempts 0 to 5 use each in turn and attempt 6 reuses the first.
        ResmgrNative.Instance.BeginInit(Driver.RES_URL_List[index % Driver.RES_URL_List.Count], OnInitResFinish, groupsWant, 2, true);
        index++;
        isLoadTimeout = true;

        // index was just incremented, so the first attempt gets 30 seconds to connect, the second
        // gets 3 and later ones get 5.
        if (index < 3)
        {
            if (index == 1)
            {
                loadTimeout = 30f;
            }
            else
            {
                loadTimeout = 3f;
            }
        }
        else
        {
            loadTimeout = 5f;
        }

        upLoadTimeout = 20f;
        Debuger.Log("尝试次数:" + index);
    }


    private void OnInitResFinish(Exception err)
    {
        if (err != null)
        {
			strState = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "连接服务器失败！" : "Connect to the server failed!";             
			StartCoroutine(delayStart());
            return;
        }
		// The connection succeeded, so the connect timeout stops and the stall check in Update
		// takes over.
		isLoadTimeout = false;
		beginLoad = true;
        Debuger.Log("OnInitResFinish:" + index);
		downLoadList= ResmgrNative.Instance.GetNeedDownloadRes(groupsWant);
		total = downLoadList.Count;
		strState = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "下载新版本" : "Download the new version";             
		if(downLoadList.Count>0) { 
            DownLoadfiles();
        }
        else {
            LoadIntoMemory();
        }
        // ReportTool sends each step only once per device, so this reports the first successful
        // version check.
        ReportTool.SendGameStep(4);
    }

    private void DownLoadfiles()
    {
		foreach (var res in downLoadList) { 
			res.Download((resInfo,err)=>DownLoadCallBack(resInfo,err),true, false);
        }
    }

    private void DownLoadCallBack(LocalVersion.ResInfo resinfo, Exception err)
    {
        if (err == null)
        {
            lock(downLoadList) {                
				downLoadList.Remove(resinfo);
				strState = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "更新中..." : "Updating...";     

				if(downLoadList.Count==0) {
					onDownLoadFinish();
				}
			}
        }
        else if (beginLoad)
        {
            beginLoad = false;
			if(this!=null) 
				StartCoroutine(delayStart());
        }
    }
    IEnumerator delayStart()
    {
        yield return new WaitForEndOfFrame();
        StartLoading();
    }
    private void onDownLoadFinish()
    {
        ResmgrNative.Instance.verLocal.Save(groupsWant);
        strState = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "下载完成" : "The download is complete";     

        LoadIntoMemory();
    }
    #endregion
    private void LoadIntoMemory()
    {
        Finish();
    }

    void Finish()
    {
        if (isFinshIntoGame)
        {
            return;
        }
        isFinshIntoGame = true;
        // Stops a pending delayed restart so no new attempt begins after loading is done.
        StopAllCoroutines();
        beginLoad = false;
        strState = AppLanguage.SystemLanguage == SystemLanguage.Chinese ? "资源载入完成！" : "Resource loading finished!";         
        loadingState.text = strState;
        ResmgrNative.Instance.taskState.Clear();
        if (AllFinsh != null)
        {
            AllFinsh();
        }
    }
    int progressValue = 0;
    int lastProgressValue = 0;
    void Update()
    {
        if (beginLoad)
        {
            // Progress is kept in tenths of a percent. For example, with 3 files done, 0.5 of the
            // current one and 7 tasks, (3.5 * 10 / 7) * 100 = 500, which shows as 50% and sets the
            // slider to 0.5.
            progressValue = (int)(((ResmgrNative.Instance.taskState.downloadcount + ResmgrNative.Instance.taskState.currProcess) * 10f / ResmgrNative.Instance.taskState.taskcount) * 100f);
            string strProgress = (progressValue * 0.1f).ToString() + "%";
            loadingState.text = strState + strProgress;
            SetProgressValue(progressValue * 0.001f);
        }
        if (isLoadTimeout)
        {
            if (loadTimeout > 0)
            {
                loadTimeout -= Time.deltaTime;
            }
            else
            {
				// The connect timeout has expired, so the next address is tried.
				if(this!=null) 
					StartCoroutine(delayStart());
            }
        }
        else
        {
            if (beginLoad)
            {
                // Every 20 seconds the progress is compared with its value at the previous check;
                // if it has not moved, the attempt restarts.
                if (upLoadTimeout < 0)
                {
                    upLoadTimeout = 20f;
                    if (lastProgressValue != progressValue)
                    {
                        lastProgressValue = progressValue;
                    }
                    else
                    {
						if(this!=null) 
							StartCoroutine(delayStart());
                    }
                }
                upLoadTimeout -= Time.deltaTime;
            }
        }
    }





}
