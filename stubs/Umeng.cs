// 替身：友盟统计 SDK。不重建服务，每个调用打印一行“[Umeng] ...”。
using System;

namespace Umeng
{
    public static class Analytics
    {
        /// <summary>
        /// Only prints; real SDK starts analytics.
        /// </summary>
        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) => Console.WriteLine("[Umeng] StartWithAppKeyAndChannelId " + appKey + " " + channelId);
    }

    public static class GA
    {
        public static void StartLevel(string level) => Console.WriteLine("[Umeng] StartLevel " + level);
    }
}
