// The start: does the Unity player's part and no more. It builds the objects the startup scene
// holds, runs frames, feeds the input its arguments name and prints the log and the screen.
//
//   dotnet run --project player -- [--no-lua] [step ...]
//   steps: frames=N   click=PANEL/PATH/TO/BUTTON   axis=NAME:VALUE   key=KEYCODE
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Builds the startup scene once and then runs the steps in the order given, each step acting on
/// the same scene. A "frames" step calls Engine.Frame once per frame and then prints every active
/// UI panel and the player's car. A "click" step invokes a button under the canvas. "axis" and
/// "key" steps feed input. An unknown step, or a click on a missing or inactive button, stops the
/// run with exit code 1 and skips any remaining steps.
/// </summary>
public static class Program
{
    static int Main(string[] args)
    {
        // The flag can appear anywhere among the steps; it is dropped from the step list, so it is
        // never parsed as a step.
        bool lua = !args.Contains("--no-lua");
        var steps = args.Where(a => a != "--no-lua").ToList();
        // With no steps, the run is frames=120 alone.
        if (steps.Count == 0) steps.Add("frames=120");

        Transform canvas = BuildScene(lua);

        foreach (var step in steps)
        {
            int eq = step.IndexOf('=');
            // The split is at the first '='. For example, "axis=H:0.5" gives name "axis" and value
            // "H:0.5". A step with no '=', or one that starts with '=', is all name with an empty
            // value.
            string name = eq > 0 ? step.Substring(0, eq) : step, value = eq > 0 ? step.Substring(eq + 1) : string.Empty;
            Console.WriteLine("> " + step);
            switch (name)
            {
                case "frames":
                    int frames = int.Parse(value);
                    for (int i = 1; i <= frames; i++)
                    {
                        Engine.Frame();
                        // Prints the car every 50 frames but not on the last one, because
                        // PrintScreen prints the car there. For frames=120, the car is printed at
                        // 50, 100 and 120.
                        if (i % 50 == 0 && i < frames) PrintCar();
                    }
                    PrintScreen(canvas);
                    break;
                case "click":
                    // The path is first tried under Panels and then directly under the canvas, so
                    // "click=A/B" finds Panels/A/B before A/B.
                    var button = canvas.Find("Panels/" + value) ?? canvas.Find(value);
                    if (button == null || !button.gameObject.activeInHierarchy) { Console.WriteLine("no active button " + value); return 1; }
                    // Calls the click listeners directly, without any pointer events.
                    button.GetComponent<Button>().onClick.Invoke();
                    break;
                case "axis":
                    var parts = value.Split(':');
                    // The invariant culture makes "0.5" parse the same under any system locale.
                    CrossPlatformInputManager.SetAxis(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
                    break;
                case "key":
                    // The value must name a KeyCode member exactly, because Enum.Parse is
                    // case-sensitive here.
                    UnityEngine.Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), value));
                    break;
                default:
                    Console.WriteLine("unknown step " + step);
                    return 1;
            }
        }
        return 0;
    }

    /// <summary>The objects the startup scene holds; returns the canvas.</summary>
    public static Transform BuildScene(bool lua)
    {
        // Builds Startup with DP_Player and DP_Area/Root/DP_NPC under it, and a separate
        // GUIRoot/Canvas holding Panels and the loading panel. Each SetParent passes false, so the
        // local transforms are kept.
        var startupObj = new GameObject("Startup");
        new GameObject("DP_Player").transform.SetParent(startupObj.transform, false);
        var root = new GameObject("DP_Area").transform;
        root.SetParent(startupObj.transform, false);
        var areaRoot = new GameObject("Root").transform;
        areaRoot.SetParent(root, false);
        new GameObject("DP_NPC").transform.SetParent(areaRoot, false);
        var canvas = new GameObject("Canvas").transform;
        canvas.SetParent(new GameObject("GUIRoot").transform, false);
        new GameObject("Panels").transform.SetParent(canvas, false);
        var loading = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UILoadingPanel"));
        // Renaming drops the "(Clone)" suffix that Instantiate adds, so the panel can be found as
        // "UILoadingPanel".
        loading.name = "UILoadingPanel";
        loading.transform.SetParent(canvas, false);
        var startup = startupObj.AddComponent<Startup>();
        // Startup is added after the whole hierarchy exists, and its ExecuteLua is set to the
        // --no-lua choice.
        startup.ExecuteLua = lua;
        return canvas;
    }

    /// <summary>Each active panel with its texts and fills, and the player's car when it drives.</summary>
    static void PrintScreen(Transform canvas)
    {
        Console.WriteLine("=== screen at frame " + Time.frameCount);
        foreach (var panel in canvas.GetComponentsInChildren<Transform>())
        {
            // Any active transform whose name starts with "UI" counts as a panel, so a UI-named
            // child is printed both inside its parent panel and as a panel of its own.
            if (panel.parent == null || !panel.name.StartsWith("UI") || !panel.gameObject.activeInHierarchy) continue;
            Console.WriteLine("[" + panel.name + "]");
            foreach (var t in panel.GetComponentsInChildren<Transform>())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                // The panel itself is shown as "."; every other transform is shown by its path
                // relative to the panel.
                string path = t == panel ? "." : Path(panel, t);
                var text = t.GetComponent<Text>();
                if (text != null) Console.WriteLine("  " + path + ": \"" + text.text + "\"");
                var tmp = t.GetComponent<TMPro.TextMeshProUGUI>();
                if (tmp != null) Console.WriteLine("  " + path + ": \"" + tmp.text + "\"");
                var image = t.GetComponent<Image>();
                // Fill amounts are printed with two decimals, so 0.5 prints as "0.50".
                if (image != null) Console.WriteLine("  " + path + ": fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
            }
        }
        PrintCar();
    }

    static void PrintCar()
    {
        // Prints only in PlayState, and only when the player's car exists and is on a roadway.
        if (Game.App.CurState is not PlayState) return;
        var car = CarManager.Instance.GetCar(CarManager.Instance.PlayerUID);
        if (car == null || car.CurStatus.Roadway == null) return;
        var npc = Game.App.DP_NPC;
        // Counts the cars under DP_NPC whose IsStart is set.
        int driving = npc.GetComponentsInChildren<Car>().Count(c => c.IsStart);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
            "[car] frame {0} speed {1:0.0} gear {2} rpm {3:0} lane {4} horizontal {5:0.00} roadway {6} mileage {7:0.0} run {8:0.0} | traffic driving {9}",
            Time.frameCount, car.CurStatus.Speed, car.CurStatus.Gear, car.MotorRPM, car.CurStatus.RoadwayLaneIndex, car.CurStatus.RoadwayHorizontal,
            car.CurStatus.Roadway.transform.parent.name, car.CurStatus.RoadwayMileage, car.CurStatus.RunMileage, driving));
    }

    static string Path(Transform root, Transform t)
    {
        string path = t.name;
        // Walks up the parents and stops before root, so t must lie under root. For example, panel
        // P with a child A/B gives "A/B".
        for (var p = t.parent; p != root; p = p.parent) path = p.name + "/" + path;
        return path;
    }
}
