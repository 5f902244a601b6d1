using System;
using UnityEngine;

namespace Base
{
    /// <summary>
    /// The framework's core: the root object, the asset and ad managers and the script backend.
    /// </summary>
    public static class Core
    {
        public static GameObject RootObject;
        public static AssetManager AssetMgr;
        public static ADSManager ADSMgr;
        public static ScriptImpl ScriptImpl;

        /// <summary>
        /// onCompleted runs once the script backend's Init has finished.
        /// </summary>
        public static void InitAsync(CoreSetting setting, Action onCompleted)
        {
            RootObject = setting.RootObject;
            AssetMgr = new AssetManager();
            ADSMgr = new ADSManager();
            ScriptImpl = setting.ScriptMgrImpl;
            ScriptImpl.Init(onCompleted);
        }

        /// <summary>
        /// Once a frame: pending loads, the ad providers and the frame waits.
        /// </summary>
        public static void Update()
        {
            if (AssetMgr != null) AssetMgr.Update();
            if (ADSMgr != null) ADSMgr.Update();
            Utility.UpdateWaits();
        }
    }
}
