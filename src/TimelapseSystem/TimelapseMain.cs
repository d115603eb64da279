/*
 * Two shared UTC timestamps, both starting at the moment the class is first used.
 */
using UnityEngine;
using System;

namespace TimelapseSystem
{
    public class TimelapseMain
    {
        public static DateTime LastActiveApp = DateTime.UtcNow;
        public static DateTime LastEventOccured = DateTime.UtcNow;
    }
}
