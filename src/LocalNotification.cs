using UnityEngine;

class LocalNotification
{
    public enum NotificationExecuteMode
    {
        /// <summary>
        /// Приблизительное время выполнения
        /// </summary>
        Inexact,
        /// <summary>
        /// Строгое время выполнения
        /// </summary>
        Exact,
        ExactAndAllowWhileIdle
    }

    /// <summary>
    /// Java plugin class reached over JNI; these calls work only on Android.
    /// </summary>
    static string fullClassName = "com.vit.android.notifications.UnityNotificationManager";
    static string mainActivityClassName = "org.dordevel.dordevelsdkunity.DordevelUnitySDKActivity";

    /// <summary>
    /// Отправить уведомление
    /// </summary>
    /// <param name="id">status bar notification id</param>
    /// <param name="delay">Delay second</param>
    /// <param name="title">Title notification</param>
    /// <param name="message">Message notification</param>
    public static void SendNotification(int id, System.TimeSpan delay, string title, string message)
    {
        // Defaults: white background, sound, vibration and lights on, inexact timing.
        SendNotification(id, (int)delay.TotalSeconds, title, message, Color.white, true, true, true, NotificationExecuteMode.Inexact);
    }
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, NotificationExecuteMode executeMode = NotificationExecuteMode.Inexact)
    {
        // Delay is sent in milliseconds; the colour is packed as 0xRRGGBB, e.g. white gives
        // 16777215. The message is passed twice.
        using (AndroidJavaClass jc = new AndroidJavaClass(fullClassName))
            jc.CallStatic("SetNotification", id, delay * 1000, title, message, message, sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, (bgColor.r * 65536) + (bgColor.g * 256) + bgColor.b, (int)executeMode, mainActivityClassName); // вызываем метод для передачи данных из Unity в Android и задаем их
        Debug.Log("send notification " + id);
    }

    /// <summary>
    /// Отменить все отложенные уведомления
    /// </summary>
    public static void CancelAllNotifications()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(fullClassName))
            if (jc != null) jc.CallStatic("CancelAll");
        Debug.Log("Cancel all");
    }
}
