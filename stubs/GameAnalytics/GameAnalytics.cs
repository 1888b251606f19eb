// Stand-in for the GameAnalytics SDK: receives design, progression and resource events, prints one line per call.
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink
    }

    public static class GameAnalytics
    {
        public static void Initialize()
        {
            Console.WriteLine("[analytics] initialize");
        }

        public static void NewDesignEvent(string eventName)
        {
            Console.WriteLine($"[analytics] design {eventName}");
        }

        public static void NewDesignEvent(string eventName, float value)
        {
            Console.WriteLine($"[analytics] design {eventName} {value.ToString(CultureInfo.InvariantCulture)}");
        }

        public static void NewProgressionEvent(GAProgressionStatus status, string progression01)
        {
            Console.WriteLine($"[analytics] progression {status} {progression01}");
        }

        /// <summary>
        /// Here any currency and item type is accepted, whereas the real SDK drops resource events
        /// whose currency or item type is not set up in its settings.
        /// </summary>
        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
        {
            Console.WriteLine($"[analytics] resource {flowType} {currency} {amount.ToString(CultureInfo.InvariantCulture)} {itemType} {itemId}");
        }
    }
}
