/// <summary>
/// Static fields that expose one SaveHandler and one GameLanguageManager to any code.
/// </summary>
public class ReferenceHandler
{
    public static SaveHandler SaveHandler;
    public static GameLanguageManager GameLanguageManager;
}
