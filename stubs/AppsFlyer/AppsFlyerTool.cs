// Stand-in for the AppsFlyer analytics SDK: each tracked event becomes a log line with its values.
using System.Collections.Generic;

public class AppsFlyerTool
{
    public static AppsFlyerTool Instance { get; } = new AppsFlyerTool();

    public void TrackRichEvent(string name, Dictionary<string, string> values)
    {
        UnityEngine.Debug.Log("AppsFlyer: " + name + " " + string.Join(", ", values));
    }
}
