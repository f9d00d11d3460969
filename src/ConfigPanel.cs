/*
 * Settings panel that syncs a language dropdown with the game language and forwards mute, data
 * clearing and level unlocking to shared managers and the injected player's game data. Start sets
 * the dropdown from the current language once, and ChangeLanguage maps a dropdown index back to a
 * language, so both switches must keep the order Chinese, English, Japanese at 0, 1, 2.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class ConfigPanel : MonoBehaviour
{
    [Inject]
    PlayerManager _pm;

    public Dropdown dropdownLanguage;

    void Start()
    {
        int nIndexTmp = 0;
        switch (ReferenceHandler.GameLanguageManager.CurrentLanguage)
        {
            case GameLanguageManager.SupportedLanguage.Chinese:
                nIndexTmp = 0;
                break;
            case GameLanguageManager.SupportedLanguage.English:
                nIndexTmp = 1;
                break;
            case GameLanguageManager.SupportedLanguage.Japanese:
                nIndexTmp = 2;
                break;
            // Any other language leaves index 0, so the dropdown shows Chinese.
            default:
                break;
        }

        dropdownLanguage.value = nIndexTmp;
    }

    public void ChangeLanguage(int value)
    {
        // Indices outside 0 to 2 fall through to this default and switch the game to Chinese.
        GameLanguageManager.SupportedLanguage curlanguage = GameLanguageManager.SupportedLanguage.Chinese;
        switch (value)
        {
            case 0:
                curlanguage = GameLanguageManager.SupportedLanguage.Chinese;
                break;
            case 1:
                curlanguage = GameLanguageManager.SupportedLanguage.English;
                break;
            case 2:
                curlanguage = GameLanguageManager.SupportedLanguage.Japanese;
                break;
            default:
                break;
        }
        MultiLanguageDataMgr.Instance.ChangeLanguage(curlanguage);
    }

    public void Mute()
    {
        SoundManager.Instance.Mute();
    }

    public void ClearData()
    {
        _pm.gameData.ClearData();
    }

    public void UnlockAllLevel()
    {
        _pm.gameData.UnlockAllLevel();
    }
}
