using UnityEngine;

/// <summary>
/// A state asset that node checks and ads settings can ask for completion.
/// </summary>
public abstract class Condition : ScriptableObject
{
    public abstract bool IsComplete { get; }
}
