// Stand-in for the Simple Android Notifications plug-in: keeps the scheduled notifications in
// NotificationManager.Scheduled instead of handing them to the device.
using System;
using System.Collections.Generic;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public bool Vibrate = true;
        public bool Sound = true;
        /// <summary>A NotificationIcon: that enum sits in the game's own assembly (src/Assets), out of sight here.</summary>
        public Enum SmallIcon;
    }

    public static class NotificationManager
    {
        public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();
        static int lastId;

        /// <summary>Schedules the notification after its Delay; returns its id.</summary>
        public static int SendCustom(NotificationParams p)
        {
            p.Id = ++lastId;
            Scheduled.Add(p);
            return p.Id;
        }

        public static void Cancel(int id)
        {
            Scheduled.RemoveAll(p => p.Id == id);
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
