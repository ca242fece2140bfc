// Stand-in for the Adjust SDK (com.adjust.sdk.Adjust): tracking keeps every event it is given,
// in order, in Adjust.trackedEvents for tests to read (and clear); nothing is sent anywhere.
// AdjustEnvironment is the game's own file in src/com/adjust/sdk/.
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public static class Adjust
    {
        /// <summary>The events trackEvent was given, oldest first. Tests may clear it.</summary>
        public static readonly List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (adjustEvent == null) return;
            trackedEvents.Add(adjustEvent);
        }
    }
}
