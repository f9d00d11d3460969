/*
 * Sets the game's display language from the device's system language when Zenject initializes this
 * class, and registers the instance on ReferenceHandler.
 */
using UnityEngine;
using Zenject;

public class GameLanguageManager : IInitializable
{
    public enum SupportedLanguage
    {
        Chinese, English, Japanese
    }

    [Inject]
    PlayerManager _pm;

    public SupportedLanguage CurrentLanguage;

    public void Initialize()
    {
        ReferenceHandler.GameLanguageManager = this;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
                CurrentLanguage = SupportedLanguage.Chinese;
                break;
            case SystemLanguage.English:
                CurrentLanguage = SupportedLanguage.English;
                break;
            case SystemLanguage.Japanese:
                CurrentLanguage = SupportedLanguage.Japanese;
                break;
            // Any system language other than the three supported ones falls back to Chinese, not
            // English.
            default:
                CurrentLanguage = SupportedLanguage.Chinese;
                break;
        }
    }
}
