/*
 * Reports the device language, folding simplified and traditional Chinese into the single Chinese
 * value so callers only test one case.
 */
using UnityEngine;

public class AppLanguage
{
    //简体、繁体都当作中文
    public static SystemLanguage SystemLanguage
    {
        get
        {
            SystemLanguage language = Application.systemLanguage;
            if (language == SystemLanguage.ChineseSimplified || language == SystemLanguage.ChineseTraditional)
            {
                return SystemLanguage.Chinese;
            }
            return language;
        }
    }
}
