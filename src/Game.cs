/*
 * Static entry point: Init prepares panels, cars and impacts in that order before the callback,
 * and OnIdle ticks the panel manager.
 */
using Base;

public class Game
{
    public static App App = new App();
    public static UIPanelManager UIPanelMgr = new UIPanelManager();

    public Game()
    {
    }

    public static void Init(System.Action onCompleted)
    {
        UIPanelMgr.Init();

        CarManager.Instance.Init();

        ImpactManager.Instance.Init();

        if (onCompleted != null) onCompleted();
    }

    public static void OnIdle()
    {
        UIPanelMgr.OnIdle();
    }
}
