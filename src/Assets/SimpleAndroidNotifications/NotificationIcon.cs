/*
 * Icon choices that a notification can be displayed with.
 */
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon { Bell, Clock, Event, Heart, Message, Star}
}
