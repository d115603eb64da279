using UnityEngine;

namespace HelpersScript
{
    public static class CorroutineHelper
    {
        /// <summary>
        /// Frames to yield for about Seconds of game time: measured by the last frame's
        /// Time.deltaTime, or at a fixed 30 fps when FixedRate is set (loops that need no
        /// precision) or no frame has run yet. At least one frame.
        /// </summary>
        public static int Skiper(float Seconds, bool FixedRate = false)
        {
            float Frame = FixedRate || Time.deltaTime <= 0f ? 1f / 30f : Time.deltaTime;
            return System.Math.Max(1, (int)System.Math.Round(Seconds / Frame));
        }
    }
}
