/// <summary>
/// The default effect sounds SoundManager maps to clips.
/// </summary>
public enum AudioTypeDefault
{
    Audio_Click,
    Audio_GetItem,
    Audio_UseItem,
    Audio_Win,
    Audio_Lose
}
