using UnityEngine;

// The device's local notifications ("lives are full"): scheduled through the platform's
// notification service and taken back once the game runs again.
public static class Notifications
{
    private const string JavaClass = "com.game.notifications.LocalNotifications";
    private static bool scheduled;

    public static void Schedule(string text, float seconds)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass(JavaClass))
        {
            jc.CallStatic("schedule", text, (long)(seconds * 1000));
        }
        scheduled = true;
    }

    public static void RemoveAllLocalNotifications()
    {
        if (!scheduled)
        {
            return;
        }
        using (AndroidJavaClass jc = new AndroidJavaClass(JavaClass))
        {
            jc.CallStatic("cancelAll");
        }
        scheduled = false;
    }
}
