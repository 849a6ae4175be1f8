// Stand-in for the MoPub ad SDK: the configuration types that ADManager hands to
// MoPubAndroid.InitializeSdk. They hold values only.

public class MoPubBase
{
    public enum LogLevel
    {
        MPLogLevelInfo
    }

    public enum AdPosition
    {
        BottomCenter
    }

    public class MediatedNetwork
    {
    }

    public static class SupportedNetwork
    {
        public class AdMob : MediatedNetwork { }
        public class AppLovin : MediatedNetwork { }
        public class Facebook : MediatedNetwork { }
        public class IronSource : MediatedNetwork { }
        public class Unity : MediatedNetwork { }
        public class Vungle : MediatedNetwork { }
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public LogLevel LogLevel;
        public MediatedNetwork[] MediatedNetworks;
    }
}
