/*
 * Static relay that lets any code raise OnAndroidThemeChangeNeeded with an integer theme id,
 * skipping the call when no handler is subscribed.
 */
using System;

namespace IntegralScan
{
    public class GlobalEvents
    {
        public static event EventHandler<int> OnAndroidThemeChangeNeeded;

        public static void OnAndroidThemeChangeNeeded_Event(Object sender, int themeid)
        {
            if (OnAndroidThemeChangeNeeded != null)
            {
                OnAndroidThemeChangeNeeded(sender, themeid);
            }
        }
    }
}
