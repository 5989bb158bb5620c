using System;
using System.Collections;
using VoxelBusters.NativePlugins;

// Local notifications, through the native plug-in's notification service.
public static class NotificationManager
{
    public static void RequestPermissions()
    {
        NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
    }

    // Returns the id of the scheduled notification.
    public static string ScheduleLocalNotification(string id, string title, string message, int seconds, IDictionary userInfo = null, eNotificationRepeatInterval repeatInterval = eNotificationRepeatInterval.NONE)
    {
        CrossPlatformNotification notification = new CrossPlatformNotification();
        notification.AlertBody = message;
        notification.FireDate = DateTime.Now.AddSeconds(seconds);
        notification.RepeatInterval = repeatInterval;
        notification.UserInfo = userInfo;
        notification.AndroidProperties = new CrossPlatformNotification.AndroidSpecificProperties();
        notification.AndroidProperties.ContentTitle = title;
        notification.AndroidProperties.Tag = id;
        return NPBinding.NotificationService.ScheduleLocalNotification(notification);
    }

    public static void CancelAllLocalNotifications()
    {
        NPBinding.NotificationService.CancelAllLocalNotification();
    }
}
