using System.Collections;
using VoxelBusters.NativePlugins;

// Local notifications. Members only for now: nothing is scheduled yet.
public static class NotificationManager
{
    public static void RequestPermissions()
    {
    }

    // Returns the id of the scheduled notification (empty: none).
    public static string ScheduleLocalNotification(string id, string title, string message, int seconds, IDictionary userInfo = null, eNotificationRepeatInterval repeatInterval = eNotificationRepeatInterval.NONE)
    {
        return string.Empty;
    }

    public static void CancelAllLocalNotifications()
    {
    }
}
