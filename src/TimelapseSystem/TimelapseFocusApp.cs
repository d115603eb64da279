/*
 * Stores the current UTC time in TimelapseMain.LastActiveApp each time the app gains focus (Unity
 * passes true); losing focus records nothing.
 */
using UnityEngine;
using System;

namespace TimelapseSystem
{
    public class TimelapseFocusApp : MonoBehaviour
    {
        #region Unity function

        private void OnApplicationFocus(bool pauseStatus)
        {
            if (pauseStatus)
            {
                TimelapseMain.LastActiveApp = DateTime.UtcNow;
            }
            else
            {

            }
        }

        #endregion
    }
}
