/// <summary>
/// One localized key/value pair, filled in by JsonUtility from the localization JSON.
/// </summary>
[System.Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
