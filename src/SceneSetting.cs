using UnityEngine;

/// <summary>
/// The look of a block's scene; blocks with the same Name share it.
/// </summary>
public class SceneSetting : MonoBehaviour
{
    public string Name;
}
