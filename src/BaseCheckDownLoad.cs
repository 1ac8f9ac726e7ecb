/*
 * Runs the AllFinsh callback once resources are ready: at once when no first-run copy is pending,
 * otherwise as the copy-finished callback of InitFileInfoTool.
 */
using System;

public class BaseCheckDownLoad
{
    public static Action AllFinsh;

    //本版本第一次启动时先拷贝包内资源
    public static void CheckDownLoadRes()
    {
        if (InitFileInfoTool.GetInstance().isFirstCopy)
        {
            // Set before BeginLoadRes so the callback is in place before the copy starts; a null
            // AllFinsh means nothing is called at the end.
            InitFileInfoTool.FileCopyFinshFunc = AllFinsh;
            InitFileInfoTool.GetInstance().BeginLoadRes();
        }
        else if (AllFinsh != null)
        {
            AllFinsh();
        }
    }
}
