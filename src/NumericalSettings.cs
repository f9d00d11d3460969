using UnityEngine;

/// <summary>
/// Tuning values loaded from the "NumericalSettings" asset bundle; none are read yet.
/// </summary>
public class NumericalSettings : ScriptableObject
{
}
