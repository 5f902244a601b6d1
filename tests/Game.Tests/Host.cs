/*
 * Shares setup among the test classes: Fresh resets the engine, clears four manager singletons,
 * installs a new App and UIPanelManager and points persistentDataPath at a fresh temporary folder.
 * Boot builds the scene on top of that and runs ten frames. The rest read UI text, click buttons
 * under Panels and fetch model data. Parallel runs are disabled because every test shares these
 * statics.
 */
using System;
using System.IO;
using System.Reflection;
using Base;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, on a fresh scene and a save folder of the test's own.
/// </summary>
public static class Host
{
    public static string SaveDir;

    public static void Fresh(string saveDir = null)
    {
        Engine.Reset();
        // Clears each manager's private static _instance so that the next access builds a new one
        // for this test.
        foreach (var type in new[] { typeof(CarManager), typeof(NPCManager), typeof(AreaManager), typeof(ImpactManager) })
            type.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Game.App = new App();
        Game.UIPanelMgr = new UIPanelManager();
        // Each call gets a new folder unless one is passed, so saves never carry over between
        // tests.
        SaveDir = saveDir ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = SaveDir;
    }

    /// <summary>A fresh start run until the main menu shows.</summary>
    public static Transform Boot(bool lua = false, string saveDir = null)
    {
        Fresh(saveDir);
        Transform canvas = Program.BuildScene(lua);
        Frames(10);
        return canvas;
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    public static string Text(Transform canvas, string path)
    {
        Transform t = canvas.Find("Panels/" + path);
        var text = t.GetComponent<Text>();
        // Falls back to TextMeshPro when the element has no UI Text.
        return text != null ? text.text : t.GetComponent<TMPro.TextMeshProUGUI>().text;
    }

    public static void Click(Transform canvas, string path)
    {
        canvas.Find("Panels/" + path).GetComponent<Button>().onClick.Invoke();
    }

    public static T Data<T>(int id) where T : Data { return (T)Framework.Model.GetData(id); }
}
