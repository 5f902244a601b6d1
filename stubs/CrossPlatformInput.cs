// Stand-in for the standard assets' CrossPlatformInputManager: axes and buttons hold what the
// start's arguments or a test set.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        static readonly HashSet<string> _buttons = new HashSet<string>();

        public static float GetAxis(string name) { return _axes.TryGetValue(name, out var v) ? v : 0f; }
        public static void SetAxis(string name, float value) { _axes[name] = value; }
        public static bool GetButton(string name) { return _buttons.Contains(name); }
        public static void SetButtonDown(string name) { _buttons.Add(name); }
        public static void SetButtonUp(string name) { _buttons.Remove(name); }
    }
}
