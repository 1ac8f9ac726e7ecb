// 替身：Bugly 崩溃上报 SDK。不重建服务，每个调用打印一行“[Bugly] <调用> <参数>”。
using System;

namespace com.tencent.bugly.unity3d
{
    public enum LogSeverity { LogError }

    public static class Bugly
    {
        static void Print(string call, object argument) => Console.WriteLine("[Bugly] " + call + " " + argument);
        public static void EnableLog(bool enable) => Print("EnableLog", enable);
        public static void RegisterHandler(LogSeverity level) => Print("RegisterHandler", level);
        public static void SetAppVersion(string version) => Print("SetAppVersion", version);
        public static void SetChannel(string channel) => Print("SetChannel", channel);
        public static void SetReportDelayTime(string delay) => Print("SetReportDelayTime", delay);
        /// <summary>
        /// Sends nothing; the real SDK starts crash reporting with this id.
        /// </summary>
        public static void InitSDK(string appId) => Print("InitSDK", appId);
        public static void EnableExceptionHandler() => Print("EnableExceptionHandler", "");
    }
}
