using UnityEngine;

/// <summary>
/// Names a NodeController; the ID is its command title.
/// </summary>
public class NCIdHolder : ScriptableObject
{
    public string ID;
}
