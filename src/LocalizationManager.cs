/*
 * Singleton component that loads a JSON table of key/value strings from Resources in Start and
 * answers text lookups. Awake keeps the first instance across scene loads and destroys later
 * copies. Keys are lowercased both when loaded and when looked up, so lookups ignore case. isReady
 * turns true only after loading finishes, and LocalizedText polls it before asking for text.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    private Dictionary<string, string> localizedText;

    private bool isReady;

    private string missingTextString = "Localized text not found";

    public string fileName = "enUS";

    // Init
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }

    public string GetLocalizedValue(string key, string[] vars = null)
    {
        key = key.ToLower();
        // Before the table is loaded, the lowercased key itself is returned instead of the
        // missing-text message.
        if (localizedText == null) return key;

        var result = missingTextString;
        if (localizedText.ContainsKey(key))
        {
            result = localizedText[key];
            if (vars != null)
            {
                for (var i = 0; i < vars.Length; i++)
                {
                    // Fills numbered placeholders in order. For example, "Level {0}" with vars
                    // ["3"] becomes "Level 3".
                    result = result.Replace("{" + i + "}", vars[i]);
                }
            }
        }

        return result;
    }

    public bool IsReady() => isReady;

    public void LoadLocalizedText(string fileName)
    {
        localizedText = new Dictionary<string, string>();
        // Loads the asset at Resources/Localization/<fileName>; ToString on a TextAsset gives its
        // text content.
        var loadedData = JsonUtility.FromJson<LocalizationData>(Resources.Load("Localization/" + fileName).ToString());

        for (var i = 0; i < loadedData.items.Length; i++)
        {
            // Dictionary.Add throws if two keys are equal after lowercasing, such as "Play" and
            // "play".
            localizedText.Add(loadedData.items[i].key.ToLower(), loadedData.items[i].value);
        }

        Debug.Log("Data loaded, dictionary contains : " + localizedText.Count + " entries");

        isReady = true;
    }

    private void Start()
    {
        LoadLocalizedText(fileName);
    }
}
