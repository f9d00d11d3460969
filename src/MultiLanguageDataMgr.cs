using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

/// <summary>
/// Looks up texts in the current language from a JSON table: rows with a "Key" and one column per
/// GameLanguageManager.SupportedLanguage name.
/// </summary>
public class MultiLanguageDataMgr : MonoBehaviour
{
    public static MultiLanguageDataMgr Instance { get; private set; }

    [SerializeField] private TextAsset txtLanguage;

    [Inject] private PlayerManager _pm;

    private Dictionary<string, Dictionary<string, string>> _rows = new Dictionary<string, Dictionary<string, string>>();

    void Awake()
    {
        Instance = this;
        foreach (var row in JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(txtLanguage.text))
        {
            if (row.TryGetValue("Key", out var key) && key != null)
            {
                _rows[key] = row;
            }
        }
    }

    /// <summary>
    /// A key with no text in the current language comes back as itself.
    /// </summary>
    public string GetString(string key)
    {
        var language = ReferenceHandler.GameLanguageManager.CurrentLanguage;
        if (key != null && _rows.TryGetValue(key, out var row)
            && row.TryGetValue(language.ToString(), out var text) && !string.IsNullOrEmpty(text))
        {
            return text;
        }
        return key;
    }

    public void ChangeLanguage(GameLanguageManager.SupportedLanguage lang)
    {
        ReferenceHandler.GameLanguageManager.CurrentLanguage = lang;
        // Saved with the player's progress, so ReadData restores it on the next start.
        _pm.gameData.curLanguage = lang;
        _pm.gameData.SaveData();
    }
}
