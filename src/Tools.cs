/*
 * Reports the device language through Application.systemLanguage.
 */
using UnityEngine;

public class Tools
{
    private static extern string CurIOSLang();

    public Tools()
    {

    }
    
    public static SystemLanguage GetSystemLanguage()
    {
        return Application.systemLanguage;
    }
}
