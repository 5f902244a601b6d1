/*
 * Reads cross-platform input every frame into static fields that any code can read: the Fire1
 * button as a drag flag, and the mouse X and Y axes clamped to -1..1. Gas, Brake, Turn and
 * HandBrake are not written in this class.
 */
using UnityEngine;

public class RigInput : MonoBehaviour
{
    public static float Gas = 0;
    public static float Brake = 0;
    public static float Turn = 0;
    public static float HandBrake = 0;
    public static bool IsDragging = false;
    public static float Mouse_X = 0;
    public static float Mouse_Y = 0;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // GetButton stays true for every frame the button is held, not only the first.
        IsDragging = UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetButton("Fire1");
        // A fast mouse move reading 3.2 on the axis is stored as 1.
        Mouse_X = Mathf.Clamp(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse X"), -1f, 1f);
        Mouse_Y = Mathf.Clamp(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Mouse Y"), -1f, 1f);
    }
}
