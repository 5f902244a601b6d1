/*
 * Boots the app. Awake keeps this object across scene loads and sets the sleep, background and
 * frame-rate options. Start begins asynchronous core setup, and Update ticks the core and the task
 * manager. When setup completes, the ad providers are registered, and then either the Lua Main
 * function runs or a Main component is added to drive the game each frame.
 */
using UnityEngine;
using Base;

/// <summary>
/// 启动器
/// </summary>
public class Startup : MonoBehaviour
{
 
    private float _time;

    private TaskManager _taskMgr = null;

    public int FPSLimit = -1;
    /// <summary>
    /// 开启Lua（热更新预留接口） 传true执行Main.lua 传false请手动加载Scripts
    /// </summary>
    public bool ExecuteLua = true;

    void Awake()
    {
        DontDestroyOnLoad(this);
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.runInBackground = true;
        // Zero or a negative value, including the default -1, leaves the platform frame rate
        // unchanged.
        if (FPSLimit > 0)
            Application.targetFrameRate = FPSLimit;
    }
	void Start ()
    {
        Init();
        _taskMgr = new TaskManager();
    }

	void Update () 
    {
        Core.Update();

        if (_taskMgr != null)
            _taskMgr.Update();
    }

    void Init()
    {
        Core.InitAsync(
            new CoreSetting() { RootObject = gameObject, ExecuteLua = ExecuteLua, ScriptMgrImpl = new XluaScriptImpl() },
            () =>{ OnAppInit(); });
    }

    void OnAppInit()
    {
        InitIncome();

        if (ExecuteLua)
        {
            Core.ScriptImpl.DoFile("Main.lua");
            Core.ScriptImpl.CallFunction("Main");
        }
        else
        {
            this.gameObject.AddComponent<Main>();
        }
    }

    private void InitIncome()
    {
        Core.ADSMgr.RegisterADS(new TestADS());
        Core.ADSMgr.RegisterADS(new AdMobADS());
        Core.ADSMgr.RegisterADS(new UnityADS());
    }

}
