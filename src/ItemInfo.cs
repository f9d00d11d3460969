using UnityEngine;

/// <summary>
/// An inventory item; its asset name is also its text key and its "GetItem" message suffix.
/// </summary>
public class ItemInfo : ScriptableObject
{
    public Sprite ItemSprite;
}
