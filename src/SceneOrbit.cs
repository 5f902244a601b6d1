using UnityEngine;

/// <summary>
/// The garage's orbit: it places the menu camera at one of the garage's camera points.
/// </summary>
public class SceneOrbit : MonoBehaviour
{
    public void SwitchDPCamera(int index)
    {
        Transform point = transform.Find("Pivot/DP_Camera/DP_Camera_" + index);
        Transform menuCamera = transform.Find("MenuCamera");
        if (point == null || menuCamera == null)
        {
            Debug.LogWarning("[SceneOrbit] No camera point " + index);
            return;
        }
        menuCamera.position = point.position;
        menuCamera.rotation = point.rotation;
    }
}
