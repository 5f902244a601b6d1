/*
 * Looks up localized strings by id in a CSV whose column 0 holds the id and whose later columns
 * follow the Key order, one per language. ChangeLanguage sets the static current language and
 * passes it on to LocalData.
 */
using Base;
using System.Collections.Generic;
using UnityEngine;

public static class LocalizationCfg
{
    public enum Key
    {
        ID = 0,
        English,
        Simplified_Chinese,
        Traditional_Chinese,
    };

    static string ConfigFile = "Config/Localization.csv";

    public static LocalizationCfg.Key CurrentLanguage = LocalizationCfg.Key.English;

    static List<List<string>> _content;

    public static void Init()
	{
        _content = CSVHelper.ReadCSVFile(Utility.AppDataScriptUrl + ConfigFile);
    }

    public static string GetContent(int id)
    {
        string content = string.Empty;
        // Scans from row 0 and returns an empty string when no id matches.
        for (int i = 0; i < _content.Count; i++)
        {
            var curId = 0;
            int.TryParse(_content[i][(int)Key.ID], out curId);
            if (id == curId)
            {
                // The enum value doubles as the column, so Simplified_Chinese (2) reads column 2.
                content = _content[i][(int)CurrentLanguage];
                break;
            }
        }
        return content;
    }

    public static void ChangeLanguage(LocalizationCfg.Key language)
    {
        CurrentLanguage = language;
        LocalData localData = Framework.Model.GetData(LocalData.ID) as LocalData;
        localData.RefleshLanguage(CurrentLanguage);
    }
}
