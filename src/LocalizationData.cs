/// <summary>
/// Root object that JsonUtility fills from a localization file: an array of key/value items.
/// </summary>
[System.Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
