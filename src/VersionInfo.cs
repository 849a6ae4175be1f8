/*
 * Editor-created asset holding build count, date, device and time as plain strings.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "ElmeRo/VersionInfo")]
public class VersionInfo : ScriptableObject
{
    public string buildCount;
    public string buildDate;
    public string buildDevice;
    public string buildTime;
}
