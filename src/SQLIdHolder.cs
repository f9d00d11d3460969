using UnityEngine;

/// <summary>
/// Names one saved value. Temp values live in the table of their save slot, so a level can clear
/// them without touching the player's progress.
/// </summary>
public class SQLIdHolder : ScriptableObject
{
    public string ID;
    public bool IsTemp;
    public int SaveSlotId;
}
