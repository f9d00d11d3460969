using UnityEngine;

/// <summary>
/// One level: the asset's name is its one-based level number, ID is saved as the current scene.
/// </summary>
public class SceneInfo : ScriptableObject
{
    public string ID;
    public GameObject Prefab;
}
