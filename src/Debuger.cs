/*
 * Forwards messages to Debug.Log only while EnableLog is set, which is off by default.
 */
using UnityEngine;

public class Debuger
{
    public static bool EnableLog = false;

    public static void Log(object message)
    {
        if (EnableLog)
        {
            Debug.Log(message);
        }
    }
}
