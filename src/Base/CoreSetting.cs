/*
 * Startup settings; Core.InitAsync takes the root object and script backend from them.
 */
using UnityEngine;

namespace Base
{
    public class CoreSetting
    {
        public GameObject RootObject;
        public bool ExecuteLua;
        public ScriptImpl ScriptMgrImpl;
    }
}
